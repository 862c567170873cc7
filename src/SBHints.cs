/*
 * Owns every hint of a level plus four arrow sprites that frame an on-demand hint's element. The
 * constructor builds hints from the children of the SVG "hints" group and keeps the on-demand
 * ones, in document order, in a separate list that showNextHint walks with usedHintsCount as a
 * cursor. step advances all hints and animates the arrows: a decaying pulse for a few seconds
 * after showNextHint places them, then a fade-out. The remaining methods forward frame, input and
 * retry events to the hints or count on-demand hints.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace lanritor
{
    public class SBHints
    {

        private const float HINT_ARROW_FLICK_TIME = 3.0f;
        private const float HINT_ARROW_FLICK_SIZE = 0.2f / 1.5f;

        public List<SBHint> allHints;
        public List<SBHint> onDemandHints;
        /// <summary>
        /// Time since showNextHint last placed the arrows; it starts at 0, so the first pulse
        /// period also runs at load while the arrows are hidden.
        /// </summary>
        private float _onDemandHintDt = 0.0f;

        private CCSprite _arrowTR;
        private CCSprite _arrowBR;
        private CCSprite _arrowTL;
        private CCSprite _arrowBL;

        public ISBHintsContainer scene;
        public int usedHintsCount;

        /// <summary>
        /// container is assigned only after each hint's constructor returns, so that constructor
        /// must not use it. A missing "hints" group leaves both lists empty.
        /// </summary>
        public SBHints(FXSvgDoc doc, SBScene screen, ISBHintsContainer sceneV)
        {
            allHints = new List<SBHint>(1);
            onDemandHints = new List<SBHint>(5);
            scene = sceneV;

            var group = doc.childById("hints");
            if (group != null)
            {
                foreach (FXSvgNode node in group.children)
                {
                    var hint = new SBHint(node, screen);
                    allHints.Add(hint);
                    if (hint.onDemand)
                        onDemandHints.Add(hint);
                    hint.container = this;
                }
            }

            _arrowTR = FXSpriteHelper.spriteFromName("hint_arrow", SBShared.Shared().atlas, SETTINGS.HINTS_Z);
            _arrowTL = FXSpriteHelper.spriteFromName("hint_arrow", SBShared.Shared().atlas, SETTINGS.HINTS_Z);
            _arrowBR = FXSpriteHelper.spriteFromName("hint_arrow", SBShared.Shared().atlas, SETTINGS.HINTS_Z);
            _arrowBL = FXSpriteHelper.spriteFromName("hint_arrow", SBShared.Shared().atlas, SETTINGS.HINTS_Z);

            _arrowTR.visible = _arrowTL.visible = _arrowBR.visible = _arrowBL.visible = false;
            // Bottom-centre anchor puts each arrow's base on its placed corner, so its rotation
            // turns it about that corner.
            _arrowTR.anchorPoint = _arrowTL.anchorPoint = _arrowBR.anchorPoint = _arrowBL.anchorPoint = new Vector2(0.5f, 0.0f); 

			usedHintsCount = 0;
        }
        
		/// <summary>
		/// Fires every hint's on_start first, then counts on-demand hints that are already visible,
		/// so hints shown by those callbacks count as used.
		/// </summary>
		public void OnLevelLoaded(int usedHints) {
			foreach (var hint in allHints) {
                hint.onCompleteLoading();
        	}
            foreach (var onDemandHint in onDemandHints)
            {
                if (onDemandHint.visible) usedHintsCount++;
            }
        }

		public void step(float dt, SBSceneObjects objects) {
            _onDemandHintDt += dt;

			foreach (var hint in allHints) {
                hint.step (dt, objects);
        	}

            // For HINT_ARROW_FLICK_TIME after placement the arrows pulse with cos(20t) and an
            // amplitude that shrinks with the time left: at t = 0 the scale is (1 + 0.1333 × 3) =
            // 1.4 × spriteScale, and with under 0.1 left it is exactly 1.
            if (_onDemandHintDt < HINT_ARROW_FLICK_TIME) {

                float t = HINT_ARROW_FLICK_TIME - _onDemandHintDt;
                if (t < 0.1) t = 0;
                _arrowTR.scale = _arrowTL.scale = _arrowBR.scale = _arrowBL.scale = (1.0f + (float)Math.Cos(20.0f * _onDemandHintDt) * HINT_ARROW_FLICK_SIZE * t) * SETTINGS.spriteScale;
            }
            else {
                // After the pulse, opacity drops by 255 per unit of dt, read back from _arrowBL,
                // and all four arrows are hidden once it reaches 0.
                float opacity = _arrowBL.opacity - 255.0f*dt;

                _arrowTR.opacity = _arrowTL.opacity = _arrowBR.opacity = _arrowBL.opacity = (byte)opacity;

                if (opacity <= 0) 
                     _arrowTR.visible = _arrowTL.visible = _arrowBR.visible = _arrowBL.visible = false;
            }
        }

		public void draw() {
			foreach (var hint in allHints) {
                hint.draw();
        	}
        }
        
        public void actionStart() {
			foreach (var hint in allHints) {
                hint.actionStart ();
        	}
        }
        
        public void actionStop() {
			foreach (var hint in allHints) {
                hint.actionStop ();
        	}
        }
        
        /// <summary>
        /// Tutorial hints are disabled and hidden without on_hide; on-demand hints keep their
        /// state.
        /// </summary>
        public void onLevelRetry() {
			foreach (var hint in allHints) {
                if (!hint.onDemand) {
                    hint.disabled = true;
                    hint.hideWithoutEvent();
                }
        	}        
        }

        /// <summary>
        /// Shows the on-demand hint at the cursor and advances the cursor; if that hint is already
        /// visible nothing happens and the cursor stays. Arrows are only placed for hints with an
        /// element sprite.
        /// </summary>
        public void showNextHint()
        {
            if (usedHintsCount < onDemandHints.Count)
            {
                var hint = onDemandHints[usedHintsCount];

                if (!hint.visible)
                {
                    hint.show();
                    usedHintsCount++;

                    var el = hint.elementSprite;

                    if (el != null)
                    {
                        _onDemandHintDt = 0.0f;

                        ImageRect size = new ImageRect();
                        size.Width = (int)(el.width * SETTINGS.spriteScale);
                        size.Height = (int)(el.height * SETTINGS.spriteScale);

                        // Static elements get a frame 10 larger than the scaled sprite, spinning
                        // ones 10 smaller: a 60×40 static sprite at scale 1 gives 70×50, so TR
                        // sits at (+35, +25) from the element's position.
                        if (hint.rotationSpeed == 0)
                        {
                            size.Width += 10;
                            size.Height += 10;
                        }
                        else
                        {
                            size.Width -= 10;
                            size.Height -= 10;
                        }

                        _arrowTR.opacity = _arrowTL.opacity = _arrowBR.opacity = _arrowBL.opacity = 255;

                        _arrowTR.visible = _arrowTL.visible = _arrowBR.visible = _arrowBL.visible = true;

                        _arrowTR.position = Vector2.Add(el.position, new Vector2(size.Width * 0.5f, size.Height * 0.5f));
                        _arrowTR.rotation = 45;

                        _arrowTL.position = Vector2.Add(el.position, new Vector2(-size.Width * 0.5f, size.Height * 0.5f));
                        _arrowTL.rotation = -45;
                        _arrowBR.position = Vector2.Add(el.position, new Vector2(size.Width * 0.5f, -size.Height * 0.5f));
                        _arrowBR.rotation = 135;
                        _arrowBL.position = Vector2.Add(el.position, new Vector2(-size.Width * 0.5f, -size.Height * 0.5f));
                        _arrowBL.rotation = -135;

                        // Corners are built unrotated, then turned about the element's position by
                        // its rotation negated and in radians; each arrow's own angle then gets
                        // the element's rotation added, so the frame follows the element's
                        // orientation.
                        float angle = CCMath.DegreesToRadians(-el.rotation);

                        _arrowTR.position = FXGeometry.fxRotatePoint(_arrowTR.position, el.position, angle);
                        _arrowTL.position = FXGeometry.fxRotatePoint(_arrowTL.position, el.position, angle);
                        _arrowBL.position = FXGeometry.fxRotatePoint(_arrowBL.position, el.position, angle);
                        _arrowBR.position = FXGeometry.fxRotatePoint(_arrowBR.position, el.position, angle);

                        _arrowTR.rotation += el.rotation;
                        _arrowTL.rotation += el.rotation;
                        _arrowBR.rotation += el.rotation;
                        _arrowBL.rotation += el.rotation;
                    }
                }
            }
        }

        public int totalAvailable()
        {
            return onDemandHints.Count;
        }

        /// <summary>
        /// Counts hints from the cursor onward that aren't shown; hints before the cursor count as
        /// used.
        /// </summary>
        public int availableNow()
        {
            int count = 0;
            for (int i = usedHintsCount; i < onDemandHints.Count; ++i) {
                if (!onDemandHints[i].visible) count++;
            }
            return count;
        }

        /// <summary>
        /// True when at least two on-demand hint targets are unmet; with one or none unmet it
        /// returns false.
        /// </summary>
        public Boolean notHintsSolution(SBSceneObjects objects)
        {
            int count = 0;
            foreach (var hint in onDemandHints)
            {
                if (!hint.isComplete(objects)) count++;
            }

            return count >= 2;
        }
    }
}
