/*
 * Runs timed cut scenes as a list of steps, each with a duration and start, per-frame and stop
 * callbacks. Visit adds up frame time, finds the step whose time window contains the total, fires
 * the stop callback of the previous step and the start callback of the new one when the step
 * changes, then calls the new step's per-frame callback. Subclasses fill _steps in their
 * constructor and use moveCamera, setCamera and updateOpacity from their callbacks, reading
 * _stepDt for the current frame.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace lanritor
{

    /// <summary>
    /// One timed segment of a cut scene. Its per-frame callback receives the step itself, so it can
    /// read duration and durationToEnd.
    /// </summary>
    public class SBCutSceneStep
    {
        public float duration;
        /// <summary>
        /// Seconds left in this step, set by SBCutScene.Visit before each per-frame call.
        /// </summary>
        public float durationToEnd;
        FXDelegate _onStartSelector;
        FXDelegate _stepSelector;
        FXDelegate _onStopSelector;

        public SBCutSceneStep(float durationV, FXDelegate onStart, FXDelegate step, FXDelegate onStop)
        {
            duration = durationV;
            _onStartSelector = onStart;
            _stepSelector = step;
            _onStopSelector = onStop;
            // Binds the step as the argument for the per-frame delegate. This is why per-frame
            // callbacks take an SBCutSceneStep and start or stop callbacks take none.
            _stepSelector.methodArg = this;
        }
        public void onStart(object target)
        {
            _onStartSelector.invoke(target);
        }
        public void onStop(object target)
        {
            _onStopSelector.invoke(target);
        }

        public void step(object target)
        {
            _stepSelector.invoke(target);
        }

    }

    /// <summary>
    /// Base class that plays a list of steps in order over time.
    /// </summary>
    public class SBCutScene : CCScene
    {
        /// <summary>
        /// Steps play in list order, back to back; a step's start time is the sum of the durations
        /// before it.
        /// </summary>
        protected List<SBCutSceneStep> _steps;
        /// <summary>
        /// Step that ran on the previous frame, used to detect when the step changes.
        /// </summary>
        protected SBCutSceneStep _lastStep;
        /// <summary>
        /// Total cut-scene time in seconds, counted from the third visit.
        /// </summary>
        protected float _dt;
        /// <summary>
        /// Time of the current frame, read by step callbacks to scale their per-frame changes.
        /// </summary>
        protected float _stepDt;
        /// <summary>
        /// Accumulated camera offset; the scene's Position moves the opposite way.
        /// </summary>
        protected Vector2 _camera;
        protected bool _touchEnabled;
        /// <summary>
        /// Visit counter; the timeline advances only once it passes 2.
        /// </summary>
        protected int _count;

        public SBCutScene(bool touchEnabled)
        {
            _steps = new List<SBCutSceneStep>();
            _touchEnabled = touchEnabled;
            _dt = 0;

            _count = 0; //lil hack to be sure that Dicectior is running ( ugly bugs when game becomes unresponsive - RTE while trying to create load screen ! ) 

            _camera = Vector2.Zero;
        }

        /// <summary>
        /// Each frame, finds the step whose window [start, end) contains the elapsed time. For
        /// example, with durations 3.5 and 3.0 and _dt=5.0, the second step matches and
        /// durationToEnd becomes 1.5.
        /// </summary>
        protected override void Visit(float dt)
        {
            // Stored before the count check, so _stepDt is always the latest frame's delta.
            _stepDt = dt;
            _count++;
            // The first two frames add no time and run no callbacks.
            if (_count > 2)
            {
                _dt += _stepDt;
                SBCutSceneStep currentStep = null;
                float time = 0;
                //Find current step

                foreach (var step in _steps)
                {
                    float timeStart = time;
                    float timeEnd = time + step.duration;
                    time += step.duration;

                    // Half-open window, so at exactly 3.5 s the second step is chosen, not the
                    // first. A step with zero duration never matches.
                    if (timeStart <= _dt && timeEnd > _dt)
                    {
                        currentStep = step;
                        // Remaining time is measured against the step's end.
                        step.durationToEnd = time - _dt;
                        break;
                    }
                }
                if (currentStep != null)
                {
                    // On a step change, the old step stops before the new one starts, and the new
                    // step's per-frame callback runs in the same frame.
                    if (_lastStep != currentStep)
                    {
                        if (_lastStep != null)
                            _lastStep.onStop(this);
                        currentStep.onStart(this);
                    }

                    currentStep.step(this);
                    _lastStep = currentStep;
                }
                else
                {
                    // Once the elapsed time passes the last step's end, that step's stop callback
                    // runs and the last step is cleared.
                    _lastStep.onStop(this);
                    _lastStep = null;
                }
            }

            base.Visit(dt);
        }

        /// <summary>
        /// Adds to the camera offset and shifts the scene by the same amount in the opposite
        /// direction, so content scrolls.
        /// </summary>
        public void moveCamera(Vector2 movement)
        {
            _camera = Vector2.Add(_camera, movement);
            // Moving the camera down (negative Y) raises Position, bringing lower content into
            // view.
            Position = Vector2.Subtract(Position, movement);
        }

        /// <summary>
        /// Sets only the vertical scene position and keeps X. Callers use it to snap to an exact
        /// offset after gradual moveCamera steps.
        /// </summary>
        public virtual void setCamera(Vector2 pos)
        {
            // The stored camera takes the full vector even though Position uses only pos.Y.
            Position = new Vector2(Position.X, -pos.Y);
            _camera = pos;
        }

        /// <summary>
        /// Adds a signed amount to a sprite's opacity, kept within 0..255.
        /// </summary>
        public void updateOpacity(CCSprite node, float deltaOpacity)
        {
            float opacity = node.opacity + deltaOpacity;
            // Clamping before the byte cast prevents wrap-around. For example, 250 + 10 would
            // otherwise become 4, not 255.
            if (opacity > 255)
                opacity = 255;
            if (opacity < 0)
                opacity = 0;
            node.opacity = (byte)opacity;
        }


        /// <summary>
        /// Empty in the base class; subclasses override it to leave the cut scene.
        /// </summary>
        public virtual void runNextScene()
        {
        }
    }
}
