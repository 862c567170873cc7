/*
 * Drives one in-level hint built from an SVG node: the constructor turns the node's text and image
 * parts into labels and sprites, reads timing and completion attributes, and binds named
 * callbacks. The owning SBHints calls step each frame, which runs the fade, counts down a pending
 * delayed show, animates a shown hint and, for interactive hints, checks the scene objects against
 * a target type, position and rotation. show and hide flip the logical visible flag and start
 * fades, and callbacks fire on start, show, hide, completion and reverted completion. container
 * must be set before show runs on an on-demand hint or before any of the ID lookup helpers is
 * used.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Imaging;
using System.Globalization;

using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core.Graphics;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;

namespace lanritor
{
    public class SBHint
    {
        /// <summary>
        /// Copied from the SVG node ID; showHint, hideHint and showHintWithDelay compare against it
        /// with ordinal string equality, and the first match wins.
        /// </summary>
        public string hintID;
        public SBHints container;
        /// <summary>
        /// Accepts a group, whose direct text and image children are collected, or a single text or
        /// image node; any other node kind leaves both lists empty.
        /// </summary>
        public SBHint(FXSvgNode node, SBScene screen) {
            _sprites = new List<CCSprite>(2);
            _labels = new List<CCBMFontLabel>(2);
            onDemand = true;
            disabled = false;
            _active = false;
            // SB_SCENE_OBJECTS_NUM serves as "no target type yet": checkElementSprite may replace
            // it while images are read, and attributes fill it in afterwards only if no image
            // matched.
            _completeObjType = sbSceneObjectType.SB_SCENE_OBJECTS_NUM;
            hintID = string.Copy(node.nodeID);
                        
            rotationSpeed = 0;
            _rotationDirection = 1;
            
            var group = node as FXSvgGroup;
            if (group != null) {
                foreach (var child in node.children) {
                    var textNode = child as FXSvgText;
                    if (textNode != null) {
                        var label = FXSpriteHelper.labelFromNode(textNode, "res/fonts/earth_black_24_2.fnt", screen, SETTINGS.HINTS_Z);
                        _labels.Add(label);
                    }
                                    
                    var imageNode = child as FXSvgImage;
                    if (imageNode != null) {
                        var sprite = FXSpriteHelper.spriteFromTransformedImageNode(imageNode, SBShared.Shared().atlas, SETTINGS.HINTS_Z);
                        _sprites.Add(sprite);
                        
                        // Only the first image whose path matches a known prefix becomes the
                        // element sprite; later images keep the type already chosen.
                        checkElementSprite (imageNode, sprite);
                    }
                }
            }
            
            var textNode2 = node as FXSvgText;
            if (textNode2 != null) {
                var label = FXSpriteHelper.labelFromNode(textNode2, "res/fonts/earth_black_24_2.fnt", screen, SETTINGS.HINTS_Z);
                _labels.Add(label);
            }
            
            var imageNode2 = node as FXSvgImage;
            if (imageNode2 != null) {
                var sprite = FXSpriteHelper.spriteFromTransformedImageNode(imageNode2, SBShared.Shared().atlas, SETTINGS.HINTS_Z);
                _sprites.Add(sprite);
                
                checkElementSprite (imageNode2, sprite);
            }
            
            // Logical visibility and each part's own visible flag start out false together; show
            // sets both.
            visible = false;
            foreach (var sprite in _sprites) {
                sprite.visible = false;
            }
            foreach (var label in _labels) {
                label.visible = false;
            }
            
            // duration defaults to 20 in the units of step's dt; a missing or zero "tutorial"
            // attribute makes the hint on-demand, any other value makes it a tutorial hint.
            _duration = node.floatAttributeValue("duration", 20);
            onDemand = node.floatAttributeValue("tutorial", 0) == 0;
            _visibleWithOil = node.floatAttributeValue("visible_with_oil", 0) > 0;

            // A negative duration fails the "_duration > 0" test in step, so on-demand hints never
            // time out.
            if (onDemand) {
                _duration = -1.0f;
            }
            
            // _onComplete and _onRevertComplete are only used when valid; the other delegates are
            // invoked unconditionally.
            _onStartOil = new FXDelegate<SBHint>(node.selectorValue("on_start_oil"), node.selectorArgumentValue("on_start_oil"));
            _onStart = new FXDelegate<SBHint>(node.selectorValue("on_start"), node.selectorArgumentValue("on_start"));
            
            _onShow = new FXDelegate<SBHint>(node.selectorValue("on_show"), node.selectorArgumentValue("on_show"));
            _onHide = new FXDelegate<SBHint>(node.selectorValue("on_hide"), node.selectorArgumentValue("on_hide"));
            _onComplete = new FXDelegate<SBHint>(node.selectorValue("on_complete"), node.selectorArgumentValue("on_complete"));
            _onRevertComplete = new FXDelegate<SBHint>(node.selectorValue("on_revert_complete"), node.selectorArgumentValue("on_revert_complete"));
            
            _completeDist = node.floatAttributeValue("completeDist", 20.0f);
            // When no image set the target, completeRotation, completePos and completeObjType come
            // from attributes; completeObjType is read as a float and cast through int to the
            // enum.
            if (_completeObjType == sbSceneObjectType.SB_SCENE_OBJECTS_NUM) {
                _completeRotation = node.floatAttributeValue("completeRotation", 0);
                _completePos = node.pointValue("completePos");
                _completeObjType = (sbSceneObjectType)(int)node.floatAttributeValue("completeObjType", 8f);
            }
            
            // A hint is interactive only when it ended up with a real target type; step then
            // checks completion for it instead of the timeout.
            _interactive = !(_completeObjType == sbSceneObjectType.SB_SCENE_OBJECTS_NUM);
            
            setupOnDemandFlicker();
        }
        
        /// <summary>
        /// Restarts the endless opacity pulse that step applies to the element sprite; show calls
        /// this on every on-demand hint so their pulses restart together.
        /// </summary>
        private void setupOnDemandFlicker() {
            _onDemandFlick.init(50, 255, 400);
        }
        
        /// <summary>
        /// Picks the target type from the image path prefix, tested in the order below, and records
        /// the sprite's position and negated rotation as the goal; it does nothing once a type is
        /// set.
        /// </summary>
        private void checkElementSprite(FXSvgImage img, CCSprite sprite) {
            if (_completeObjType != sbSceneObjectType.SB_SCENE_OBJECTS_NUM) {
                return;
            }
            
            if (img.path.StartsWith("line")) {
                _completeObjType = sbSceneObjectType.SB_SCENE_LINE;
            }
            else if (img.path.StartsWith("cross")) {
                _completeObjType = sbSceneObjectType.SB_SCENE_CROSS;
            }
            else if (img.path.StartsWith("magnet")) {
                _completeObjType = sbSceneObjectType.SB_SCENE_MAGNET;                
            }
            else if (img.path.StartsWith("fan")) {
                _completeObjType = sbSceneObjectType.SB_SCENE_FAN;
            }
            else if (img.path.StartsWith("wind0")) {
                _completeObjType = sbSceneObjectType.SB_SCENE_CIRCLE_WIND_0;
            }
            else if (img.path.StartsWith("wind1")) {
                _completeObjType = sbSceneObjectType.SB_SCENE_CIRCLE_WIND_1;
            }
            else if (img.path.StartsWith("gravity_button")) {
                _completeObjType = sbSceneObjectType.SB_GRAVITY_BUTTON;
            }
            
            if (_completeObjType != sbSceneObjectType.SB_SCENE_OBJECTS_NUM) {
                // The goal rotation is taken before the antigravity flip below, so that flip
                // doesn't change what isComplete expects.
                _completeRotation = -sprite.rotation;
                _completePos = sprite.position;
                elementSprite = sprite;
                
                if (_completeObjType == sbSceneObjectType.SB_GRAVITY_BUTTON &&
                    SBShared.Shared().antigravityMode) {
                    elementSprite.rotation = 180;
                }
                
                if (_completeObjType == sbSceneObjectType.SB_SCENE_CROSS ||
                    _completeObjType == sbSceneObjectType.SB_SCENE_CIRCLE_WIND_0 ||
                    _completeObjType == sbSceneObjectType.SB_SCENE_CIRCLE_WIND_1) {
                    
                    // -π/4 radians is -45 degrees, so cross and wind elements spin by 45 degrees
                    // per unit of dt; an "invert" attribute flips the sign through
                    // _rotationDirection.
                    rotationSpeed = CCMath.RadiansToDegrees(-CCMath.M_PI_4);
                        
                    _rotationDirection = 1;
                    if (img.hasAttribute("invert")) {
                        _rotationDirection = -1;
                    }
                }
            }
        }
     
        /// <summary>
        /// Fires on_start; SBHints.OnLevelLoaded calls this for every hint before counting visible
        /// on-demand hints.
        /// </summary>
        public void onCompleteLoading() {
            _onStart.invoke(this);
        }
        
        
        /// <summary>
        /// Scale flicker started by show and applied in step to all parts except the element
        /// sprite.
        /// </summary>
        private FXTrigFlickerEffect _flick = new FXTrigFlickerEffect();
        /// <summary>
        /// Endless opacity pulse applied to the element sprite while the hint is visible.
        /// </summary>
        private FXInfinityFlickerEffect _onDemandFlick = new FXInfinityFlickerEffect();
        /// <summary>
        /// Fade from 0 to 255 on show and from 255 to 0 on hide, applied to every sprite and label.
        /// </summary>
        private FXFlickerEffect _fadeInOut = new FXFlickerEffect();
        
        /// <summary>
        /// The fade runs before the disabled check, so a hint disabled while fading out still
        /// finishes fading; everything after that check is skipped while disabled.
        /// </summary>
        public void step(float dt, SBSceneObjects objects) {
            if (_fadeInOut.active) {
                var opacity = _fadeInOut.step(dt);
                
                foreach (var sprite in _sprites) {
                    sprite.opacity = (byte)opacity;
                }
                
                foreach (var label in _labels) {
                    label.Opacity = (byte)opacity;
                }
                
                // Parts are only hidden once a fade toward 0 has ended, so a finished fade-in
                // leaves them visible.
                if (!_fadeInOut.active && _fadeInOut.to == 0) {
                    foreach (var sprite in _sprites) {
                       sprite.visible = false;
                    }
                    
                    foreach (var label in _labels) {
                        label.visible = false;
                    }
                }
           }
            
            if (disabled) {
                return;
            }
            
            // A pending delayed show counts _currentTime up to _showDelay; show then resets
            // _currentTime, so the duration timer starts from zero.
            if (_showDelay > 0) {
                _currentTime += dt;
                if (_currentTime >= _showDelay) {
                    _showDelay = 0;
                    show();
                }
            }
            
            if (visible)
            {
                var fl = _flick.step(dt);
                
                // While the flicker runs, sprites scale by 1 + fl and labels by 1 + 2·fl on top of
                // SETTINGS.spriteScale; for fl = 0.02 that gives 1.02 and 1.04.
                if (_flick.active) {
                    foreach (var sprite in _sprites) {
                        if (sprite != elementSprite) {
                            sprite.scale = (1 + fl) * SETTINGS.spriteScale;
                        }
                    }
                    
                    foreach (var label in _labels) {
                        label.ScaleXY = (1 + 2 * fl) * SETTINGS.spriteScale;
                    }
                }
                
                if (elementSprite != null) {
                    elementSprite.rotation += _rotationDirection * rotationSpeed * dt;
                    elementSprite.opacity = (byte)_onDemandFlick.step(dt);
                }
                
                // Interactive hints with an on_complete callback end when their target is met:
                // on_complete fires, then hide fires on_hide. All other hints hide once
                // _currentTime passes a positive duration.
                if (_interactive && _onComplete.valid) {
                    if (isComplete (objects)) {
                        _onComplete.invoke(this);
                        hide();
                    }
                }
                else {
                    _currentTime += dt;
                    if (_duration > 0 && _currentTime > _duration) {
                        hide();
                    }
                }
            }
            else {
                // A hint that was shown at least once and is now hidden comes back when its target
                // is no longer met, and on_revert_complete fires after it is shown.
                if (_active && _interactive && _onRevertComplete.valid) {
                    if (!isComplete(objects)) {
                        show();
                        _onRevertComplete.invoke(this);
                    }
                }
            }
        }
        
        /// <summary>
        /// True when any scene object of the target type lies closer than _completeDist to
        /// _completePos and, if a target rotation is set, matches it within about 10 degrees modulo
        /// 180. A difference of 175 gives (175 + 10) % 180 = 5 &lt; 20, true; a difference of 15
        /// gives 25, false. The difference is truncated to int first.
        /// </summary>
        public bool isComplete(SBSceneObjects objects) {
            foreach (SBSceneObject sceneObject in objects.objects) {
                if (sceneObject.type == _completeObjType) {
                    if (Vector2.Distance(_completePos, sceneObject.pos) < _completeDist) {
                        if (_completeRotation != 0) {
                            var objRot = CCMath.RadiansToDegrees(sceneObject.rotation());
                            if ((Math.Abs ((int)(objRot - _completeRotation)) + 10) % 180 < 20) {
                                return true;
                            }
                        }
                        else {
                            return true;
                        }
                    }
                }
            }
                            
            return false;
        }
        
        /// <summary>
        /// Fires on_hide only when the hint actually was visible; hideWithoutEvent hides without
        /// the callback.
        /// </summary>
        public void hide() {
            if (!visible) {
                return;
            }
            hideWithoutEvent();
            _onHide.invoke(this);
        }
        
        public void hideWithoutEvent() {
            if (!visible) {
                return;
            }
            visible = false;
            
            // Starts the fade from 255 to 0; step hides the sprites and labels once it ends.
            _fadeInOut.init(255, 0, -500, 1);
        }
        
        /// <summary>
        /// Does nothing when already visible. Otherwise marks the hint active, which enables the
        /// revert check in step, restarts the timer and scale flicker, and starts a fade from 0
        /// whose first value is applied to each part before it is made visible.
        /// </summary>
        public void show() {
            if (visible) {
                return;
            }
            
            visible = true;
            _active = true;
            _currentTime = 0;
            _flick.init(20, 0.02f, 2, 5);
            
            var opacity = (byte)_fadeInOut.init(0, 255, 500, 1);

            
            foreach (var label in _labels) {
                label.Opacity = opacity;
                label.visible = true;
            }
            
            foreach (var sprite in _sprites) {
                sprite.opacity = opacity;
                sprite.visible = true;
            }
            
            _onShow.invoke(this);
            
            // Showing any on-demand hint restarts the pulse on all of them, so they pulse in step.
            if (onDemand) {
                foreach (var hint in container.onDemandHints) {
                    hint.setupOnDemandFlicker();
                }
            }
        }
       
        /// <summary>
        /// Only arms the countdown, resetting any running duration timer; step performs the show. A
        /// delay of 0 or less never triggers, since step only counts while _showDelay is positive.
        /// </summary>
        public void showWithDelay(float delay) {
            _currentTime = 0;
            _showDelay = delay;
        }
        
        /// <summary>
        /// Looks up a hint by ID through the shared container; an unknown ID does nothing.
        /// </summary>
        public void showHint(string hintIDArg) {
            foreach (var hint in container.allHints) {
                if (string.Equals(hint.hintID, hintIDArg)) {
                    hint.show();
                    return;
                }
            }
        }
        
        /// <summary>
        /// Expects "id,delay" with an invariant-culture number, e.g. "hintB,1.5" arms hintB to show
        /// after 1.5; text after a second comma is ignored, and a string without a comma makes
        /// tokens[1] throw IndexOutOfRangeException.
        /// </summary>
        public void showHintWithDelay(string hintIDAndDelay) {
            var tokens = hintIDAndDelay.Split (new char [] {','});
            
            var hintID = tokens[0];
            var delay = Single.Parse (tokens[1], CultureInfo.InvariantCulture);
            
            foreach (var hint in container.allHints) {
                if (string.Equals(hint.hintID, hintID)) {
                    hint.showWithDelay(delay);
                    return;
                }
            }
        }
        
        public void hideHint(string hintIDArg) {
            foreach (var hint in container.allHints) {
                if (string.Equals(hint.hintID, hintIDArg)) {
                    hint.hide();
                    return;
                }
            }
        }
        
        /// <summary>
        /// on_start_oil fires whether or not the hint is shown. Parts of a shown hint without
        /// visible_with_oil are hidden without clearing visible, so step keeps timing and checking
        /// it and actionStop can restore them.
        /// </summary>
        public void actionStart() {
            if (disabled) {
                return;
            }
            _onStartOil.invoke(this);
            
            if (visible && !_visibleWithOil) {
                foreach (var label in _labels) {
                    label.visible = false;
                }
                foreach (var sprite in _sprites) {
                    sprite.visible = false;
                }
            }
        }
        
        /// <summary>
        /// Mirrors actionStart: restores the parts it hid, keyed on the same visible and
        /// _visibleWithOil conditions.
        /// </summary>
        public void actionStop() {
            if (disabled) {
                return;
            }
            
            if (visible && !_visibleWithOil) {
                foreach (var label in _labels) {
                    label.visible = true;
                }
                
                foreach (var sprite in _sprites) {
                    sprite.visible = true;
                }
            }
        }
        
        public void onLevelRetry() {
            
        }
        
        /// <summary>
        /// These scene helpers forward to the container's scene without checking this hint's own
        /// state.
        /// </summary>
        public void disableAllExceptHintButton() {
            container.scene.disableAllExceptHintButton();
        }
        
        public void enableAll() {
            container.scene.enableAll();
        }
        
        /// <summary>
        /// hideHintID may be null; otherwise that hint is hidden, firing its on_hide, before the
        /// scene is restricted.
        /// </summary>
        public void disableAllExceptElements(string hideHintID) {
            if (hideHintID != null) {
                hideHint(hideHintID);   
            }
            container.scene.disableAllExceptElements();
        }
        

        
        /// <summary>
        /// The delay string is parsed with the invariant culture, so "0.5" parses the same on every
        /// locale.
        /// </summary>
        public void setInputDelay(string delay) {
            container.scene.setInputDelay(Single.Parse(delay, CultureInfo.InvariantCulture));
        }
        
        public void enableAllExceptMenuButton() {
            container.scene.enableAllExceptMenuButton();
        }
        
        /// <summary>
        /// Draws only the labels; sprites are not drawn by this method.
        /// </summary>
        public void draw() {
            foreach (var label in _labels) {
                label.DrawHierarchy();
            }
        }
        /// <summary>
        /// Logical visibility that step, show and hide test; the parts' own visible flags can
        /// differ while oil is active or a fade-out is running.
        /// </summary>
        public bool visible;
        /// <summary>
        /// Set by SBHints.onLevelRetry on tutorial hints; it stops step after the fade, and the
        /// action handlers.
        /// </summary>
        public bool disabled;
        
        private List<CCSprite> _sprites;
        private List<CCBMFontLabel> _labels;
        
        /// <summary>
        /// The sprite matched by checkElementSprite, or null when no image matched; step spins and
        /// pulses it, the flicker skips it, and SBHints places its arrows around it.
        /// </summary>
        public CCSprite elementSprite;

        /// <summary>
        /// Set on first show and never cleared in this class, so a hidden hint stays eligible for
        /// the revert check.
        /// </summary>
        private bool _active;
        private bool _interactive;
        private bool _visibleWithOil;
        
        private float _duration;
        /// <summary>
        /// Shared by the delay countdown and the duration timeout; show and showWithDelay reset it.
        /// </summary>
        private float _currentTime;
        private float _showDelay;
        
        private FXDelegate<SBHint> _onStartOil;
        
        private FXDelegate<SBHint> _onComplete;
        private FXDelegate<SBHint> _onRevertComplete;
        private FXDelegate<SBHint> _onStart;
        private FXDelegate<SBHint> _onShow;
        private FXDelegate<SBHint> _onHide;
        
        private Vector2 _completePos;
        /// <summary>
        /// A value of exactly 0 turns off the angle test in isComplete.
        /// </summary>
        private float _completeRotation;
        private float _completeDist;
        
        /// <summary>
        /// Degrees per unit of dt; 0 unless the target is a cross or wind element. SBHints uses it
        /// to choose the arrow frame size.
        /// </summary>
        public float rotationSpeed;
        private int _rotationDirection;
        
        private sbSceneObjectType _completeObjType;
        
        /// <summary>
        /// True unless the node's "tutorial" attribute is non-zero; such hints never time out and
        /// SBHints lists them in onDemandHints.
        /// </summary>
        public bool onDemand;
    }
}
