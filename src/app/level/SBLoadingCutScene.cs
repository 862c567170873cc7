/*
 * Shows a loading label for a few frames, then builds a cut scene of a given type and replaces
 * itself with it. The two static factories choose the start or end story type, and the delay gives
 * the director time to run before the cut scene is built.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace lanritor
{
    /// <summary>
    /// Loading screen used before a cut scene is built.
    /// </summary>
    public class SBLoadingCutScene : CCScene
    {
        /// <summary>
        /// Frames shown so far; the cut scene is built once this passes 10.
        /// </summary>
        int _visitCount;
        bool _touchEnabled;

        /// <summary>
        /// Must be an SBCutScene subclass with a public constructor taking one bool, because it is
        /// created through reflection.
        /// </summary>
        System.Type _cutSceneClass;

        /// <summary>
        /// Returns the loading scene typed as CCScene so callers can pass it straight to the
        /// director.
        /// </summary>
        public static CCScene loadStartGameScene(bool touchEnabled)
        {
            return new SBLoadingCutScene(touchEnabled, typeof(SBCutSceneStartGame));
        }
        /// <summary>
        /// Same as the start factory, but for the end-game cut scene type.
        /// </summary>
        public static CCScene loadEndGameScene(bool touchEnabled)
        {
            return new SBLoadingCutScene(touchEnabled, typeof(SBCutSceneEndGame));
        }

        /// <summary>
        /// Private, so scenes are only made through the two factories, which fix the allowed types.
        /// </summary>
        private SBLoadingCutScene(bool touchEnabled, System.Type cutSceneClass)
        {
            CCBMFontLabel loadingText = CCBMFontLabel.create(AppResources.RES.Loading, "res/fonts/earth_white_55.fnt");
            AddChild(loadingText);
			loadingText.position = new Vector2(240, 160);
            loadingText.ScaleXY = SETTINGS.spriteScale;
            _visitCount = 0;

            _touchEnabled = touchEnabled;
            _cutSceneClass = cutSceneClass;
        }

        /// <summary>
        /// The cut scene is built from the twelfth frame onwards, after 11 visits. The count goes
        /// up after base.Visit, so the first visit sees 0.
        /// </summary>
        protected override void Visit(float dt)
        {
            // Checked before the increment, so frames 0 through 10 only show the label.
            if (_visitCount > 10)
            {
                // Passes the stored touch flag to the bool constructor. A missing constructor
                // throws MissingMethodException, and a type that is not an SBCutScene throws
                // InvalidCastException.
                SBCutScene cutScene = (SBCutScene)System.Activator.CreateInstance(_cutSceneClass, new object[] { _touchEnabled });
				Director.Instance.ReplaceScene(cutScene);
            }
            base.Visit(dt);
            // Counts frames after drawing, so the check on the next frame sees the updated value.
            _visitCount++;
        }

		/// <summary>
		/// Returns true without changing scene.
		/// </summary>
		public override bool OnBackButtonPressed()
		{
			return true;
		}
    }
}
