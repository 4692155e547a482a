/*
 * Drives one golf ball's turn as a per-tick state machine: placing it on the start pad, aiming, a
 * timed backswing and forward swing, then rolling until the putt is over. ProcessTick reads the
 * tick's input from GameManager and branches on _mode. Every mode change goes through _SetMode,
 * which switches ball physics on or off, shows or hides the aim line, putter and swing meter, and
 * remembers the previous mode for camera viewing. The backswing time sets a swing percent,
 * _ComputeSmackForce turns it into an impulse by interpolating a table, and _ApplySmack hits the
 * ball and spawns particles. Turns are driven from outside through BeginTurn, OnEndPutt,
 * OnEnterCup, SetControl and the camera and pause calls, while _needRelease makes each press of
 * fire count only after the button has been let go.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.TS;
using GarageGames.Torque.T3D;
using GarageGames.Torque.T3D.RigidCollision;
using GarageGames.Torque.Sim;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace NsMinigolf
{
    class BallModeComponent : TorqueComponent, ITickObject
    {
        /// <summary>
        /// Limits for _aimY, which is clamped into this range on every aim tick; the two scales
        /// multiply the per-tick input deltas before they change the aim angles.
        /// </summary>
        protected static float sMinCamPitch = -0.2f;
        protected static float sMaxCamPitch = 1.5706964f;
        protected static float sMouseScaleX = 0.3f;
        protected static float sMouseScaleY = 0.25f;
        /// <summary>
        /// Greatest height, in world units, of the ball centre above a pad triangle's plane at
        /// which the ball still counts as standing on that triangle in _UpdatePadState.
        /// </summary>
        protected static float sMaxPadHeight = 5.0f;

        /// <summary>
        /// Swing timings in seconds: a short pause before the backswing clock starts, the shortest
        /// draw a hit can use, the time to reach full power, the extra hold after full power before
        /// the swing is cancelled, and the forward swing time at full power. sPuttSwingDist is how
        /// many ball radii the putter moves back at full power.
        /// </summary>
        protected static float sPuttStartBackswingPause = 0.2f;
        protected static float sPuttMinSwingTime = 0.12f;
        protected static float sPuttBackswingTime = 1.2f;
        protected static float sPuttBackswingPause = 0.4f;
        protected static float sPuttSwingTime = 0.2f;
        protected static float sPuttSwingDist = 5.0f;
        /// <summary>
        /// Paired lookup table: each swing percent maps to the force at the same index, and
        /// _ComputeSmackForce interpolates linearly between neighbours. Both arrays must stay the
        /// same length and sorted by percent, with six entries, since the lookup stops at index 5.
        /// </summary>
        protected static float[] sPuttSmackPercent = { 0.0f, 0.1f, 0.4f, 0.7f, 0.9f, 1.0f };
        protected static float[] sPuttSmackForce = { 0.0f, 0.3f, 0.9f, 1.8f, 2.2f, 4.2f };

        /// <summary>
        /// _firstTurn stays true until the first BeginTurn, which then starts in PositionMode
        /// instead of AimMode.
        /// </summary>
        protected GolfBallMode _mode;
        protected bool         _firstTurn;

        /// <summary>
        /// Aim angles in radians: _aimX is the heading, kept between 0 and 2π by the aim ticks, and
        /// _aimY is clamped between the two pitch limits.
        /// </summary>
        protected float        _aimX;
        protected float        _aimY;
        protected int          _ballNumber;
        
        protected string       _sceneGroupName;
        protected T3DSceneComponent _sceneGroup;
        protected TorqueObject _sceneObject;
        protected SpherePhysicsComponent _physicsComponent;
        protected PutterComponent _putterComponent;
        protected SuperPowerComponent _powerComponent;

        /// <summary>
        /// _paused stops ProcessTick right after the control test; Pause sets it, the helpful hints
        /// set it directly, and OnHintDone clears it. _inGameOptCount counts putts since the ball
        /// was placed and gates the in-game options hint.
        /// </summary>
        protected bool _inHint;
        protected int _inGameOptCount;
        protected bool _paused;
        protected bool _wasPhysicsActive;

        private TorqueObject _positionArrows;
        private TorqueObject _aimLine;

        /// <summary>
        /// Swing state. During the backswing _startBackswingTime and _endBackswingTime time the
        /// draw; in SwingMode they are reused as elapsed forward-swing time and forward-swing
        /// duration. _smackSwingPercent is the power locked in when fire is pressed,
        /// _currentSwingPercent drives the putter offset, and _smackVec is the impulse waiting for
        /// _ApplySmack.
        /// </summary>
        protected bool         _needRelease;
        protected float        _startBackswingPause;
        protected float        _startBackswingTime;
        protected float        _endBackswingTime;
        protected float        _smackSwingPercent;
        protected float        _currentSwingPercent;
        protected bool         _smackIt;
        protected Vector3      _smackVec;
        protected bool         _rolling;
        protected GolfBallMode _oldMode;

        /// <summary>
        /// Start pad found by name at registration; _padWorldBox is its shape bounds shifted by its
        /// position and serves as the quick reject in _UpdatePadState.
        /// </summary>
        protected TorqueObject _pad;
        protected T3DSceneComponent _padSceneGroup;
        protected Box3F _padWorldBox;
        protected bool  _onPad;

        /// <summary>
        /// -1 means no controller is assigned; any other value is cast to PlayerIndex in
        /// TestControl.
        /// </summary>
        protected int _controlNumber = -1;

        /// <summary>
        /// The number identifies this ball to the game manager and mode info, as in the
        /// current-ball check in InCupMode and the player name lookup in BeginTurn.
        /// </summary>
        public BallModeComponent(int number)
        {
            _ballNumber = number;
        }

        public string SceneGroupName
        {
            get
            {
                return _sceneGroupName;
            }
            set
            {
                // A null name is stored as empty so the name can be concatenated into helper
                // object names and used in the scene component lookup without null checks.
                if (value == null)
                {
                    _sceneGroupName = string.Empty;
                }
                else
                {
                    _sceneGroupName = value;
                }
            }
        }

        public int BallNumber
        {
            get
            {
                return _ballNumber;
            }
        }


        public GolfBallMode Mode
        {
            get
            {
                return _mode;
            }
        }

        public float AimX
        {
            get
            {
                return _aimX;
            }
            set
            {
                _aimX = value;
            }
        }

        public float AimY
        {
            get
            {
                return _aimY;
            }
            set
            {
                _aimY = value;
            }
        }

        [TorqueCloneIgnore]
        public bool NeedRelease
        {
            get
            {
                return _needRelease;
            }
            set
            {
                _needRelease = value;
            }
        }

        /// <summary>
        /// Only the scene group name is copied; the destination's mode and first-turn flag are set
        /// again by its own _OnRegister.
        /// </summary>
        public override void CopyTo(TorqueComponent dstComponent_)
        {
            base.CopyTo(dstComponent_);
            BallModeComponent comp = (BallModeComponent)dstComponent_;

            comp.SceneGroupName = SceneGroupName;
        }

        /// <summary>
        /// Runs once per tick: checks the controller, reads this tick's input, advances the current
        /// mode, and finally draws the putter back in proportion to the swing percent while a
        /// backswing or swing is under way.
        /// </summary>
        public void ProcessTick(Move m, float timeStep)
        {
            // The controller is tested only in modes where the player acts; in NeedControl, InCup,
            // MaxPutts and Waiting modes the && chain stops before TestControl, so a ball without
            // a controller still ticks there.
            if (_mode != GolfBallMode.NeedControlMode &&
                   _mode != GolfBallMode.InCupMode  &&
                   _mode != GolfBallMode.MaxPuttsMode &&
                   _mode != GolfBallMode.WaitingMode &&
                   !TestControl())
            {
                return;
            }

            if(_paused)
            {
                return;
            }

            bool fire;
            bool back;
            float deltaX;
            float deltaY;
            bool offFire;
            bool offBack;

            // One call fills all six input values for this tick; only fire, back and the two
            // deltas are used below.
            GameManager.Instance.GetMove(timeStep, out fire, out back, out deltaX, out deltaY, out offFire, out offBack);

            // Back dismisses any open popup, whatever the mode.
            if (back && GameplayPopupMessage.IsActive())
            {
                GameplayPopupMessage.Instance.Dispose();
            }

            switch (_mode)
            {
                case GolfBallMode.PositionMode:
                    {
                        // The placement hint is offered while it is not marked used, and only on
                        // the course with id 0; the dialog gets OnHintDone by reflection to lift
                        // the pause when closed. Placement input is still handled on the tick the
                        // hint opens.
                        HelpfulHint hintA = GameData.HelpfulHintList[(int)HintReference.PositionBall];
                        if (!hintA.wasUsed && GameModeInfo.GetCurrentCourse().id == 0)
                        {
                            HelpfulHintDlg.Display(HintReference.PositionBall, this, GetType().GetMethod("OnHintDone"));
                            _paused = _inHint = true;
                        }

                        // Vector3 is a value type, so newPosition is a copy of the scene position;
                        // oldPosition keeps the starting values so each axis can be rolled back on
                        // its own.
                        Vector3 newPosition = _sceneGroup.Position;
                        Vector3 oldPosition = new Vector3(newPosition.X, newPosition.Y, newPosition.Z);
                        // X and Y are tested separately so that when one axis would leave the pad
                        // the ball can still slide along the other. With a delta of (0.3, 0.2)
                        // where only the X move leaves the pad, the ball ends up moved by (0,
                        // 0.2).
                        newPosition.X += deltaX;

                        if (!_UpdatePadState(newPosition, true))
                        {
                            newPosition.X = oldPosition.X;
                        }
              
                        newPosition.Y += deltaY;

                        if (!_UpdatePadState(newPosition, true))
                        {
                            newPosition.Y = oldPosition.Y;
                        }

                        // A move that touches another ball is undone on both axes, and the fire
                        // handling is skipped for that tick.
                        if (_CheckBallsOverlap(newPosition))
                        {
                            newPosition = oldPosition;
                        }
                        else if (_needRelease && !fire)
                        {
                            // Fire is still held from an earlier press; once it is released, the
                            // next press confirms the spot.
                            _needRelease = false;
                        }
                        else if(!_needRelease)
                        {
                            if (fire)
                            {
                                // Confirming the spot resets the putt count used by the options
                                // hint and moves to aiming; _needRelease stops the same press from
                                // also starting a backswing.
                                _needRelease = true;
                                _inGameOptCount = 0;
                                _SetMode(GolfBallMode.AimMode);
                                if (GameplayPopupMessage.IsActive())
                                {
                                    GameplayPopupMessage.Instance.Dispose();
                                }
                                HelpfulHint hintB = GameData.HelpfulHintList[(int)HintReference.AimingPutting];
                                if (!hintB.wasUsed && !GameModeInfo.IsRace() && GameModeInfo.GetCurrentCourse().id == 0)
                                {
                                    HelpfulHintDlg.Display(HintReference.AimingPutting, this, GetType().GetMethod("OnHintDone"));
                                    _paused = _inHint = true;
                                }
                            }
                        }

                        // Both the physics body and the scene group get the new spot, and the
                        // out-of-bounds component, when present, has SetCheckpoint called there.
                        if (newPosition != oldPosition)
                        {
                            _physicsComponent.Position = newPosition;
                            _sceneGroup.Position = newPosition;

                            OutOfBoundsComponent comp = base.Owner.Components.FindComponent<OutOfBoundsComponent>();
                            if (comp != null)
                            {
                                comp.SetCheckpoint();
                            }
                        }
                    }
                    break;
                case GolfBallMode.AimMode:
                case GolfBallMode.BackswingMode:
                    {
                        // Aiming stays live during the backswing too, so the heading and pitch can
                        // still change after the draw has started.
                        _aimX -= deltaX * sMouseScaleX;
                        _aimY -= deltaY * sMouseScaleY;

                        if (_aimY > sMaxCamPitch)
                        {
                            _aimY = sMaxCamPitch;
                        }
                        else if (_aimY < sMinCamPitch)
                        {
                            _aimY = sMinCamPitch;
                        }

                        // The heading is wrapped by a single turn: 6.5 becomes about 0.217, and
                        // -0.1 becomes about 6.183.
                        if (_aimX > 2.0 * Math.PI)
                        {
                            _aimX -= 2.0f * (float)Math.PI;
                        }
                        else
                        {
                            if (_aimX < 0.0f)
                            {
                                _aimX += 2.0f * (float)Math.PI;
                            }
                        }

                        // The putter and the aim line follow the heading on every aim tick.
                        _putterComponent.Rotation = _aimX;
                        _UpdateAimLine();

                        if (_mode == GolfBallMode.AimMode)
                        {
                            HelpfulHint hintA = GameData.HelpfulHintList[(int)HintReference.InGameOptions];
                            // The options hint needs more than two putts since placement, no race
                            // mode, and the course with id 0.
                            if (!hintA.wasUsed && !GameModeInfo.IsRace() && _inGameOptCount > 2 && GameModeInfo.GetCurrentCourse().id == 0)
                            {
                                HelpfulHintDlg.Display(HintReference.InGameOptions, this, GetType().GetMethod("OnHintDone"));
                                _paused = _inHint = true;
                            }

                            // Entering AimMode sets _needRelease, so fire must be released once
                            // before a press starts the backswing.
                            if (_needRelease && !fire)
                            {
                                _needRelease = false;
                            }
                            else if(!_needRelease)
                            {
                                if(fire)
                                { 
                                    _needRelease = true;
                                    // Starting the backswing zeroes both timers, arms the start
                                    // pause and clears any pending hit. _needRelease is set again,
                                    // so the press that started the draw cannot also end it.
                                    _SetMode(GolfBallMode.BackswingMode);
                                    _endBackswingTime = _startBackswingTime = 0.0f;
                                    _startBackswingPause = sPuttStartBackswingPause;
                                    _smackIt = false;
                                    if (GameplayPopupMessage.IsActive())
                                    {
                                        GameplayPopupMessage.Instance.Dispose();
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The start pause is used up first; the tick that would overshoot it
                            // only clamps it to zero, and the backswing clock starts counting on
                            // the following tick.
                            if (_startBackswingPause > timeStep)
                            {
                                _startBackswingPause -= timeStep;
                            }
                            else if (_startBackswingPause > 0)
                            {
                                _startBackswingPause = 0.0f;
                            }
                            else
                            {
                                _endBackswingTime += timeStep;
                            }

                            // Holding past full power plus the hold time, 1.2 + 0.4 = 1.6 s,
                            // cancels the swing: back to AimMode with the meter and putter reset,
                            // and _needRelease set so the held button does not restart the draw at
                            // once.
                            if (_endBackswingTime > (sPuttBackswingTime + sPuttBackswingPause))
                            {
                                _SetMode(GolfBallMode.AimMode);
                                _needRelease = true;
                                _currentSwingPercent = 0.0f;
                                GameManager.Instance.SwingMenu.SetSwingPercent(0.0f);
                                _putterComponent.Offset = new Vector3(0.0f, _physicsComponent.Radius, 0.0f);
                            }
                            else
                            {
                                // When fire was pressed early, the clock is pinned at the minimum
                                // as soon as it reaches it, so an early press always hits at 0.12
                                // / 1.2 = 10 percent power.
                                if (_smackIt && _endBackswingTime >= sPuttMinSwingTime)
                                {
                                    // So we use the min swing percent
                                    _endBackswingTime = sPuttMinSwingTime;
                                }

                                // Power is elapsed draw time over the full backswing time, capped
                                // at 1; 0.6 s of draw gives 0.5.
                                if (_endBackswingTime > sPuttBackswingTime)
                                {
                                    _smackSwingPercent = _currentSwingPercent = 1.0f;
                                }
                                else
                                {
                                    _smackSwingPercent = _currentSwingPercent = _endBackswingTime / sPuttBackswingTime;
                                }
                                GameManager.Instance.SwingMenu.SetSwingPercent(_smackSwingPercent);

                                // A release re-arms fire; the next press after a release marks the
                                // hit.
                                if (fire == false)
                                {
                                    _needRelease = false;
                                }
                                else if (fire == true && _needRelease == false)
                                {
                                    _smackIt = true;
                                    _needRelease = true;
                                }

                                // The hit starts once fire has been pressed and the minimum draw
                                // time has passed. The forward swing lasts percent times 0.2 s, so
                                // half power swings for 0.1 s, and the impulse is computed now
                                // from the aim at this moment.
                                if (_smackIt && _endBackswingTime >= sPuttMinSwingTime)
                                {
                                    _startBackswingTime = 0.0f;
                                    _endBackswingTime = _smackSwingPercent * sPuttSwingTime;
                                    _smackVec = _ComputeSmackForce(_smackSwingPercent);
                                    _SetMode(GolfBallMode.SwingMode);
                                }
                            }
                        }
                    }
                    break;
                case GolfBallMode.SwingMode:
                    {
                        // The putter returns linearly from the locked percent to zero over the
                        // swing time. At half power with 0.05 s elapsed of a 0.1 s swing, the
                        // current percent is 0.5 - 0.05 * 0.5 / 0.1 = 0.25.
                        _startBackswingTime += timeStep;
                        _currentSwingPercent = _smackSwingPercent - _startBackswingTime * _smackSwingPercent / _endBackswingTime;

                        // The ball is struck when the putter reaches it; _ApplySmack already
                        // switches to RollingMode for a non-zero impulse, so the mode change below
                        // only takes effect when the impulse is zero.
                        if (_currentSwingPercent <= 0.0f)
                        {
                            _ApplySmack();
                            _putterComponent.Visible = false;
                            GameManager.Instance.SwingMenu.SetVisible(false);
                            _SetMode(GolfBallMode.RollingMode);
                            _inGameOptCount++;
                        }
                    }
                    break;
                case GolfBallMode.WaitingMode:
                    {
                        _putterComponent.Visible = false;
                    }
                    break;
                case GolfBallMode.RollingMode:
                    {
                        // While rolling, the game manager is asked every tick whether the putt is
                        // over; OnEndPutt moves a rolling ball to WaitingMode.
                        GameManager.Instance.CheckPuttDone();
                    }
                    break;
                case GolfBallMode.CameraMode:
                    {
                        // Do nothing, we are manually cycling between balls
                    }
                    break;
                case GolfBallMode.InCupMode:
                    // Only the ball whose turn it is reacts here; fire closes the popup before the
                    // manager checks whether play can move on.
                    if (GameManager.Instance.CurrentBall == _ballNumber)
                    {
                        if (fire && GameplayPopupMessage.Instance != null)
                        {
                            GameplayPopupMessage.Instance.Dispose();
                        }

                        GameManager.Instance.CheckPuttDone();
                    }
                    break;
                default:
                        break;
            }

            // The putter sits one radius from the ball plus up to sPuttSwingDist radii: with
            // radius 0.1 at full power the offset is 0.1 + 5 * 1 * 0.1 = 0.6.
            if (_mode == GolfBallMode.BackswingMode || _mode == GolfBallMode.SwingMode)
            {
                float offset = _physicsComponent.Radius + sPuttSwingDist * _currentSwingPercent * _physicsComponent.Radius;
                _putterComponent.Offset = new Vector3(0.0f, offset, 0.0f);
            }
        }

        public void InterpolateTick(float pct)
        {
            
        }

        /// <summary>
        /// Starts this ball's turn, or parks it in NeedControlMode until SetControl assigns a
        /// controller and calls back here.
        /// </summary>
        public void BeginTurn()
        {
            if (!TestControl())
            {
                _SetMode(GolfBallMode.NeedControlMode);
                return;
            }

            // The popup names the player and says whether to place the ball or putt.
            string message = _firstTurn ? "Position the Ball" : "Your Putt";
            GameplayPopupMessage.Display(new string[] {GameModeInfo.GetPlayerName(_ballNumber), message}, PopupAppearance.FromLeft, 0.7f,
                                         PopupShow.LetterCos, 1.8f, 0.8f);

            GameplayScreen screen = GameManager.Instance.GameplayScreen;
            if (_powerComponent.SuperPower == SuperPower.None)
            {
                screen.SetPlayerPower(null);
            }
            else
            {
                screen.SetPlayerPower(GameData.SuperPowerList[(int)_powerComponent.SuperPower]);
            }
            
            // There is no null check here, so the owner must carry an OutOfBoundsComponent before
            // a turn starts.
            OutOfBoundsComponent comp = base.Owner.Components.FindComponent<OutOfBoundsComponent>();
            comp.SetCheckpoint();

            // Only the first turn goes through placement; later turns go straight to aiming, where
            // _SetMode points the putter at the cup when coming from a mode such as WaitingMode.
            if (_firstTurn)
            {
                _SetMode(GolfBallMode.PositionMode);
            }
            else
            {
                _SetMode(GolfBallMode.AimMode);
            }
            _firstTurn = false;

            GameManager.Instance.OnGainControl(_ballNumber);
        }

        /// <summary>
        /// Only a rolling ball reacts; in any other mode the call is ignored. SetCheckpoint is
        /// called at the rest spot before the ball waits for its next turn.
        /// </summary>
        public void OnEndPutt()
        {
            if (_mode == GolfBallMode.RollingMode)
            {
                _powerComponent.EndRolling();

                OutOfBoundsComponent comp = base.Owner.Components.FindComponent<OutOfBoundsComponent>();
                comp.SetCheckpoint();

                _SetMode(GolfBallMode.WaitingMode);
            }
        }

        /// <summary>
        /// _SetMode clears the physics, the ball is hidden, and the sound plays at its last scene
        /// position.
        /// </summary>
        public void OnEnterCup()
        {
            _SetMode(GolfBallMode.InCupMode);
            _powerComponent.EndRolling();
            _sceneGroup.Visible = false;
            Game.Instance.Play3DSound("In Cup", _sceneGroup.Position, new Vector3(0.0f, 0.0f, 0.0f));
        }

        /// <summary>
        /// Reaching the stroke limit ends the hole through the same mode as sinking the ball, but
        /// without hiding it, ending the power or playing the sound.
        /// </summary>
        public void OnMaxStrokes()
        {
            _SetMode(GolfBallMode.InCupMode);
        }

        public void SetControl(int control)
        {
            _controlNumber = control;
            if (_mode == GolfBallMode.NeedControlMode)
            {
                BeginTurn();
            }
        }
        
        /// <summary>
        /// A ball counts as controlled only while its pad index is set and that pad is connected. A
        /// lost pad is reported to the manager once, because the number is reset to -1 and later
        /// calls take the no-controller branch without reporting; the press-start prompt is enabled
        /// on every failing call.
        /// </summary>
        public bool TestControl()
        {
            if (_controlNumber == -1 || !GamePad.GetState((PlayerIndex)_controlNumber).IsConnected)
            {
                if (_controlNumber != -1)
                {
                    GameManager.Instance.OnLoseControl(_ballNumber);
                }

                _controlNumber = -1;
                GameManager.Instance.GameplayScreen.EnablePressStart(true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Camera viewing is refused while the ball is rolling or being swung at, and after it has
        /// finished the hole.
        /// </summary>
        public void OnCameraMode()
        {
            if (_mode != GolfBallMode.RollingMode &&
                _mode != GolfBallMode.InCupMode &&
                _mode != GolfBallMode.MaxPuttsMode &&
                _mode != GolfBallMode.SwingMode)
            {
                _SetMode(GolfBallMode.CameraMode);
            }
        }

        /// <summary>
        /// Returns to the mode saved on entry, which is AimMode if the camera interrupted a
        /// backswing.
        /// </summary>
        public void EndCameraMode()
        {
            if (_mode != GolfBallMode.CameraMode)
            {
                return;
            }

            GameManager.Instance.GameplayScreen.SetVisible(true);
            _SetMode(_oldMode);
        }

        /// <summary>
        /// A second Pause does nothing; the physics state is saved so Resume only reactivates
        /// physics that was active before.
        /// </summary>
        public void Pause()
        {
            if (_paused)
            {
                return;
            }

            _paused = true;
            _wasPhysicsActive = _physicsComponent.PhysicsActive;
            _physicsComponent.SetPhysicsActive(false);
        }

        public void Resume()
        {
            if (!_paused)
            {
                return;
            }

            _paused = false;
            if (_wasPhysicsActive)
            {
                _physicsComponent.SetPhysicsActive(_wasPhysicsActive);
            }
        }

        /// <summary>
        /// Called through the MethodInfo handed to HelpfulHintDlg; it clears the pause without
        /// touching physics, because the hint pause never switched physics off.
        /// </summary>
        public void OnHintDone()
        {
            _paused = _inHint = false;
        }

        /// <summary>
        /// Builds a unit heading from _aimX by rolling the Y axis around Z, so 0 points along +Y
        /// and -π/2 along +X. It then removes the part along the current contact normal, leaving
        /// the heading in the surface the ball rests on; on a slope the result is shorter than 1
        /// and is not normalized here.
        /// </summary>
        public Vector3 GetAimDirection()
        {
            Matrix tempMatrix = Matrix.CreateFromYawPitchRoll(0.0f, 0.0f, _aimX);
            Vector3 aim = tempMatrix.Up;

            Vector3 normal = _physicsComponent.BestContact.Normal;

            aim -= normal * Vector3.Dot(normal, aim);

            return aim;
        }

        /// <summary>
        /// _mode and _firstTurn are set before base registration. Then this ball's scene group is
        /// looked up by name, the pad named StartPoint and its bounds are found, the hidden aim
        /// line is built, and the tick callback is added so ProcessTick starts running.
        /// </summary>
        protected override bool _OnRegister(TorqueObject owner)
        {
            _mode = GolfBallMode.InactiveMode;
            _firstTurn = true;

            if (!base._OnRegister(owner))
            {
                return false;
            }

            _sceneObject = owner;
            TorqueInterfaceWrap<T3DSceneComponent> sceneComp = owner.Components.GetInterface<TorqueInterfaceWrap<T3DSceneComponent>>("sceneComponent", _sceneGroupName);
            _sceneGroup = sceneComp.Wrap;

            _pad = GarageGames.Torque.Core.TorqueObjectDatabase.Instance.FindObject("StartPoint") as TorqueObject;
            _padSceneGroup = _pad.Components.FindComponent<T3DSceneComponent>();

            T3DTSRenderComponent padRender = _pad.Components.FindComponent<T3DTSRenderComponent>();
            // The pad box is the shape's bounds translated by the pad position, with no rotation
            // or scale applied.
            _padWorldBox = new Box3F(padRender.Shape.Bounds.Min + _padSceneGroup.Position, padRender.Shape.Bounds.Max + _padSceneGroup.Position);

            _CreateAimLine();

            ProcessList.Instance.AddTickCallback(Owner, this);

            return true;
        }

        /// <summary>
        /// The physics, putter and power components are looked up only here, so they stay null
        /// until post-registration has run.
        /// </summary>
        protected override void _PostRegister()
        {
            base._PostRegister();

            _physicsComponent = Owner.Components.FindComponent<SpherePhysicsComponent>();
            _putterComponent = Owner.Components.FindComponent<PutterComponent>();
            _powerComponent = Owner.Components.FindComponent<SuperPowerComponent>();
        }

        /// <summary>
        /// Removes the two helper objects this component created; both destroy calls do nothing if
        /// the object is already gone.
        /// </summary>
        protected override void _OnUnregister()
        {
            base._OnUnregister();  
            _DestroyPositionArrows();
            _DestroyAimLine();
        }

        /// <summary>
        /// Central mode switch. Setting the current mode again returns at once, so repeated calls
        /// are harmless. Physics is cleared while the ball waits for a controller, is in the cup or
        /// is being placed, and is switched on in every other mode.
        /// </summary>
        protected void _SetMode(GolfBallMode mode)
        {
            if (_mode == mode)
            {
                return;
            }

            GolfBallMode oldMode = _mode;
            _mode = mode;
            if (_mode == GolfBallMode.NeedControlMode || _mode == GolfBallMode.InCupMode || _mode == GolfBallMode.PositionMode)
            {
                _physicsComponent.ClearPhysics();
            }
            else
            {
                _physicsComponent.SetPhysicsActive(true);
            }

            _UpdateAimLine();
            bool display = _mode == GolfBallMode.AimMode || _mode == GolfBallMode.BackswingMode || _mode == GolfBallMode.SwingMode;
            _DisplayAimLine(display);

            // Entering placement nudges the ball off any other ball, shows the arrows and resets
            // the pitch; _needRelease ignores a fire button held from before.
            if (_mode == GolfBallMode.PositionMode)
            {
                _needRelease = true;
                _FindValidBallsLoc();
                _CreatePositionArrows();
                _aimY = 0.2617994f;

            }
            else if (_mode == GolfBallMode.CameraMode)
            {
                // The previous mode is kept for EndCameraMode. A half-drawn backswing is dropped:
                // the return goes to AimMode with the meter and putter reset, so the player starts
                // the draw again.
                _oldMode = oldMode;
                if (oldMode == GolfBallMode.BackswingMode)
                {
                    _oldMode = GolfBallMode.AimMode;
                    _currentSwingPercent = 0.0f;
                    GameManager.Instance.SwingMenu.SetSwingPercent(0.0f);
                    _putterComponent.Offset = new Vector3(0.0f, _physicsComponent.Radius, 0.0f);
                }
                GameManager.Instance.SwingMenu.SetVisible(false);
                GameManager.Instance.GameplayScreen.SetVisible(false);
            }
            else
            {
                // Every mode other than placement and camera removes the arrows, which are only
                // rebuilt on the next entry to PositionMode.
                _DestroyPositionArrows();
                if (_mode == GolfBallMode.AimMode)
                {
                    _needRelease = true;

                    // The putter is pointed at the cup only when aiming starts fresh. Coming back
                    // from placement, the backswing or camera mode keeps the player's own aim.
                    if (oldMode != GolfBallMode.PositionMode &&
                        oldMode != GolfBallMode.AimMode &&
                        oldMode != GolfBallMode.BackswingMode &&
                        oldMode != GolfBallMode.CameraMode)
                    {
                        TorqueObject hole = GarageGames.Torque.Core.TorqueObjectDatabase.Instance.FindObject("CupFlag") as TorqueObject;

                        if (hole != null)
                        {
                            T3DSceneComponent holeSceneComponent = hole.Components.FindComponent<T3DSceneComponent>();
                            Vector3 delta = holeSceneComponent.Position - _physicsComponent.Position;
                            // -atan2(dx, dy) is the heading whose GetAimDirection points from ball
                            // to cup in the XY plane; a cup straight along +X gives -π/2. A
                            // negative value is brought back into 0 to 2π by the next aim tick.
                            _aimX = (float)(-Math.Atan2(delta.X, delta.Y));
                            _aimY = 0.2617994f;
                        }
                    }

                    _putterComponent.Visible = true;
                    GameManager.Instance.SwingMenu.SetVisible(true);
                    GameManager.Instance.SwingMenu.SetSwingPercent(0.0f);
                }
                else if (_mode == GolfBallMode.RollingMode)
                {
                    _rolling = true;
                }
            }
        }

        /// <summary>
        /// Hits the ball with the stored impulse, starts the power's rolling phase, spawns putt
        /// particles sized to the hit, then clears the impulse and moves to RollingMode. A zero
        /// impulse, which _ComputeSmackForce gives for a zero-length aim direction or a zero force,
        /// does nothing.
        /// </summary>
        protected void _ApplySmack()
        {
            if (_smackVec.LengthSquared() == 0.0f)
            {
                return;
            }

            GameManager.Instance.OnSmack();
            Game.Instance.Play3DSound("Putter", _sceneGroup.Position, new Vector3(0.0f, 0.0f, 0.0f));
            _physicsComponent.ApplyImpulse(_smackVec);
            _powerComponent.BeginRolling();

            T3DParticleEmitter[] emitters;

            // The impulse is a unit direction times the table force, so its length is that force.
            // By the table, the medium effect starts above about 32.5 percent power, heavy above
            // 60 percent, and the max effect only just below full power, since the top force is
            // 4.2.
            float puttPower = _smackVec.Length();

            if (puttPower > 4.19f)
            {
                emitters = new[] { ParticleHelper.CreatePuttMaxEmitterA(),
                    ParticleHelper.CreatePuttMaxEmitterB(), 
                    ParticleHelper.CreatePuttMaxEmitterC() };
            }
            else if (puttPower > 1.5f)
            {
                emitters = new[] { ParticleHelper.CreatePuttHeavyEmitterA(),
                    ParticleHelper.CreatePuttHeavyEmitterB() };
            }
            else if (puttPower > 0.75f)
            {
                emitters = new[] { ParticleHelper.CreatePuttMediumEmitter() };
            }
            else
            {
                emitters = new[] { ParticleHelper.CreatePuttLowEmitter() };
            }

            // Particles start 0.4 above the ball.
            Vector3 position = _sceneGroup.Position + new Vector3(0, 0, 0.4f);

            // Builds a frame whose backward axis runs along the putt, tilted upward by adding 0.15
            // in Z before normalizing; the other two axes come from cross products with the
            // direction opposite gravity.
            Vector3 right = Vector3.Normalize(_smackVec + new Vector3(0, 0, 0.15f));
            Vector3 up = Vector3.Normalize(Vector3.Cross(right, - Game.Instance.GravityDirection));
            Vector3 backward = Vector3.Normalize(Vector3.Cross(right, up));
            Matrix rotation = Matrix.Identity;
            rotation.Right = up;
            rotation.Up = backward;
            rotation.Backward = right;
            Quaternion orientation = Quaternion.CreateFromRotationMatrix(rotation);

            ParticleHelper.BuildEmitterNode(position, orientation, emitters);


            // Clearing the impulse keeps a later call from hitting the ball twice, and the draw
            // timer is reset for the next turn.
            _smackVec = new Vector3(0.0f, 0.0f, 0.0f);
            _endBackswingTime = 0.0f;
            _SetMode(GolfBallMode.RollingMode);
        }

        /// <summary>
        /// Scales the normalized aim direction by a force found in the percent table. With percent
        /// 0.5, index 2 is the first pair where 0.4 &lt; 0.5 &lt;= 0.7, so force = 0.9 + (1.8 -
        /// 0.9) * 0.1 / 0.3 = 1.2. An exact table percent returns its own force, a percent above
        /// 1.0 runs to index 5 and gets 4.2, and a zero-length direction is returned unchanged.
        /// </summary>
        protected Vector3 _ComputeSmackForce(float percent)
        {
            Vector3 dir = GetAimDirection();
            if(dir.Length() != 0)
            {
                dir.Normalize();

                float force = 0.0f;
                bool done = false;
                int i = 0;

                while (!done)
                {
                    if(sPuttSmackPercent[i] == percent)
                    {
                        force = sPuttSmackForce[i];
                        done = true;
                    }
                    else if(percent > sPuttSmackPercent[i] && percent <= sPuttSmackPercent[i + 1])
                    {
                        float deltaPercent = sPuttSmackPercent[i + 1] - sPuttSmackPercent[i];
                        float deltaForce = sPuttSmackForce[i + 1] - sPuttSmackForce[i];
                        float percentBetween = percent - sPuttSmackPercent[i];
                        force = sPuttSmackForce[i] + (deltaForce * percentBetween) / deltaPercent;
                        done = true;
                    }
                    else
                    {
                        ++i;
                        if(i == 5)
                        {
                            force = sPuttSmackForce[i];
                            done = true;
                        }
                    }
                }

                dir *= force;
                   
            }
            return dir;
            
        }

        /// <summary>
        /// Tests whether point lies inside the polygon vert, a triangle in this file, seen along
        /// upDir. Each edge makes a wall plane through the edge and the edge shifted by upDir; the
        /// point fails if its signed distance to any wall is below error, so -0.003 accepts points
        /// up to 0.003 outside an edge. Repeated vertices are skipped so no plane is built from a
        /// zero-length edge.
        /// </summary>
        protected bool _PointWithinPolyZ(Vector3[] vert, Vector3 point, Vector3 upDir, float error)
        {
            // Starting from the last vertex closes the loop, so the first edge runs from the last
            // vertex to the first.
            Vector3 firstv = vert[vert.Length - 1];

            for (int i = 0; i < vert.Length; ++i)
            {
                Vector3 secondv = vert[i];

                if (secondv == firstv)
                {
                    continue;
                }
        
                Microsoft.Xna.Framework.Plane test = new Microsoft.Xna.Framework.Plane((secondv + upDir), secondv, firstv);
                firstv = secondv;
                float distance = test.DotCoordinate(point);
                if (distance < error)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Decides whether a ball centred at position stands on the start pad. Positions whose box
        /// misses the pad box in X or Y are rejected first; then two opposite corners of the ball's
        /// footprint are tested against the pad's flat upward-facing collision triangles. The
        /// corners may lie on different triangles, and the call returns true as soon as both have
        /// been found. With updateState set, _onPad ends up true only on success.
        /// </summary>
        protected bool _UpdatePadState(Vector3 position, bool updateState)
        {
            if (updateState)
            {
                // Cleared up front so every early return leaves it false.
                _onPad = false;
            }
            Box3F location;
            location.Min = _sceneGroup.ObjectBox.Min + position;
            location.Max = _sceneGroup.ObjectBox.Max + position;
            if (location.Min.X > _padWorldBox.Max.X || location.Min.Y > _padWorldBox.Max.Y)
            {
                return false;
            }
            if (location.Max.X < _padWorldBox.Min.X || location.Max.Y < _padWorldBox.Min.Y)
            {
                return false;
            }


            // Corners at (-r, +r) and (+r, -r) from the centre, one diagonal of the footprint
            // square.
            Vector3 minPos = position + new Vector3(-_physicsComponent.Radius, _physicsComponent.Radius, 0);
            Vector3 maxPos = position + new Vector3(_physicsComponent.Radius, -_physicsComponent.Radius, 0);
            bool minOnPad = false;
            bool maxOnPad = false;
            
            List<Vector3> points = new List<Vector3>();
            List<CollisionMeshShape.Triangle> triangles = new List<CollisionMeshShape.Triangle>();
            T3DStaticTSRenderComponent tsRender = _pad.Components.FindComponent<T3DStaticTSRenderComponent>();
            List<uint> materials = new List<uint>();
            // The collision mesh is fetched on every call, in the pad's local space; below, its
            // vertices are shifted by the pad position only.
            tsRender.GetCollisionData(points, triangles, materials);

            Vector3 upDirection = _padSceneGroup.Transform.Backward;
            Vector3[] currentTriangle = new Vector3[3];

            for (int i = 0; i < triangles.Count; ++i)
            {
                // Vertices are taken in reverse order, which flips the triangle's winding and so
                // the direction of the plane normal and of the edge walls.
                currentTriangle[0] = points[triangles[i].v2] + _padSceneGroup.Position;
                currentTriangle[1] = points[triangles[i].v1] + _padSceneGroup.Position;
                currentTriangle[2] = points[triangles[i].v0] + _padSceneGroup.Position;

                Microsoft.Xna.Framework.Plane plane = new Microsoft.Xna.Framework.Plane(currentTriangle[0], currentTriangle[1], currentTriangle[2]);

                // Keeps only triangles whose normal is vertical and does not point against the
                // pad's up axis, that is, flat upward faces.
                if(plane.DotNormal(upDirection * -10.0f) < 0.0001f && Math.Abs(plane.Normal.X) < 0.001f && Math.Abs(plane.Normal.Y) < 0.001f)
                {
                    // Signed height of the ball centre above the triangle's plane; only 0 up to
                    // just under sMaxPadHeight counts, so planes above the centre or far below it
                    // are ignored.
                    float height = plane.DotCoordinate(position);
                    if (height < 0.0f || height >= sMaxPadHeight)
                    {
                        continue;
                    }
                    if (_PointWithinPolyZ(currentTriangle, minPos, upDirection, -0.003f))
                    {
                        minOnPad = true;
                    }
                    if (_PointWithinPolyZ(currentTriangle, maxPos, upDirection, -0.003f))
                    {
                        maxOnPad = true;
                    }

                    if (minOnPad && maxOnPad)
                    {
                        if (updateState)
                        {
                            _onPad = true;
                        }
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Slides the ball along X until it no longer overlaps another ball, trying up to ten spots
        /// around where it started. Integer division gives step counts 0, 0, -1, 1, -2, 2 and so
        /// on, each times the ball's diameter plus 0.01; with radius 0.1, tries i = 2, 3 and 4 move
        /// it by -0.19, 0.21 and -0.39. Only the scene group position moves, and the final try's
        /// position is kept.
        /// </summary>
        protected void _FindValidBallsLoc()
        {
            Vector3 originalPosition = _sceneGroup.Position;
            bool validLocation = false;
            float multiplier = 0.0f;
            for (int i = 0; i < 10 && !validLocation; ++i)
            {
               
                if (_CheckBallsOverlap(_sceneGroup.Position))
                {
                    if ((i & 0x01) > 0)
                    {
                        multiplier = i/2;
                    }
                    else
                    {
                        multiplier = -i/2;
                    }

                    multiplier *= (_physicsComponent.Radius * 2);
                    multiplier += 0.01f;
                    _sceneGroup.Position = originalPosition + new Vector3(multiplier, 0, 0);
                }
                else
                {
                    validLocation = true;
                }
            }
        }

        /// <summary>
        /// Returns true when a ball at position would touch any other ball whose physics is active.
        /// A box test grown by epsilon comes first; only overlapping boxes get the exact check of
        /// centre distance against the sum of radii. Before the manager's ball list exists, nothing
        /// counts as overlapping.
        /// </summary>
        protected bool _CheckBallsOverlap(Vector3 position)
        {
            if (!GameManager.Instance.BallListCreated)
            {
                return false;
            }

            float epsilon = 0.0001f;
            Vector3 epsilonVector = new Vector3( epsilon, epsilon, epsilon);
            Box3F myPlacement;
            myPlacement.Min = _sceneGroup.ObjectBox.Min + position - epsilonVector;
            myPlacement.Max = _sceneGroup.ObjectBox.Max + position + epsilonVector;

            for (int i = 0; i < GameManager.Instance.GolfBallList.Count; ++i)
            {
                TorqueObject ball = GameManager.Instance.GolfBallList[i];
                SpherePhysicsComponent phys = ball.Components.FindComponent<SpherePhysicsComponent>();
                T3DSceneComponent sceneGroup = ball.Components.FindComponent<T3DSceneComponent>();
                if (ball != _sceneObject && phys.PhysicsActive)
                {
                    Box3F placement = new Box3F(sceneGroup.ObjectBox.Min + phys.Position, sceneGroup.ObjectBox.Max + phys.Position);

                    if (placement.Overlaps(ref myPlacement))
                    {
                        Vector3 delta = phys.Position - position;

                        float distance = delta.Length();
                        if (distance < (phys.Radius + _physicsComponent.Radius + epsilon))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the placement arrows as a new object named after the scene group, with scene,
        /// shape and animation components. Only when cleanup registration succeeds does it start
        /// the ambient animation and mount the arrows on this ball at zero offset so they move with
        /// it. A call while arrows exist does nothing.
        /// </summary>
        protected void _CreatePositionArrows()
        {
            if (_positionArrows != null)
            {
                return;
            }


            _positionArrows = new TorqueObject();
            _positionArrows.Name = "PosArrows_" + _sceneGroupName;

            T3DSceneComponent sceneComp = new T3DSceneComponent();
            sceneComp.SceneGroup = "PosArrows_" + _sceneGroupName;
            sceneComp.Visible = true;
            _positionArrows.Components.AddComponent(sceneComp);

            T3DTSRenderComponent tsComp = new T3DTSRenderComponent();
            tsComp.ShapeName = "data\\shapes\\images\\posarrows.dts";
            tsComp.SceneGroupName = "PosArrows_" + _sceneGroupName;
            _positionArrows.Components.AddComponent(tsComp);

            T3DAnimationComponent animComp = new T3DAnimationComponent();
            animComp.SceneGroupName = "PosArrows_" + _sceneGroupName;
            _positionArrows.Components.AddComponent(animComp);

            if(Game.Instance.RegisterCleanup(_positionArrows))
            {
                TSAnimation anim = new TSAnimation();
                anim.ThreadName = "ActionThread";
                anim.SequenceName = "ambient";
                anim.Name = "Ambient";
                animComp.AddAnimation(anim);

                ProcessList.Instance.AddAnimationCallback(this.Owner, tsComp);

                Transform3D localTransform = new Transform3DInPlace();
                localTransform.Position = new Vector3(0.0f, 0.0f, 0.0f);
                localTransform.Rotation = new Quaternion();

                T3DMountComponent mountComp = this._sceneObject.Components.FindComponent<T3DMountComponent>();
                mountComp.MountObject(sceneComp, localTransform);
            }

        }

        /// <summary>
        /// Clearing the reference after unregistering lets _CreatePositionArrows build a new set on
        /// the next placement.
        /// </summary>
        protected void _DestroyPositionArrows()
        { 
            if(_positionArrows != null)
            {
                TorqueObjectDatabase.Instance.Unregister(_positionArrows);
                _positionArrows = null;
            }
        }

        /// <summary>
        /// Builds the aim line hidden; if cleanup registration fails the reference is dropped, and
        /// the display and update methods then do nothing.
        /// </summary>
        protected void _CreateAimLine()
        {
            if(_aimLine != null)
            {
                return;
            }

            _aimLine = new TorqueObject();
            _aimLine.Name = "AimLine_" + _sceneGroupName;

            T3DSceneComponent sceneComp = new T3DSceneComponent();
            sceneComp.SceneGroup = "AimLine_" + _sceneGroupName;
            sceneComp.Visible = false;
            _aimLine.Components.AddComponent(sceneComp);

            T3DTSRenderComponent tsComp = new T3DTSRenderComponent();
            tsComp.ShapeName = "data\\shapes\\images\\aimline.dts";
            tsComp.SceneGroupName = "AimLine_" + _sceneGroupName;
            _aimLine.Components.AddComponent(tsComp);


            if (!Game.Instance.RegisterCleanup(_aimLine))
            {
                _aimLine = null;
            }
        }

        protected void _DisplayAimLine(bool display)
        {
            if (_aimLine == null)
            {
                return;
            }

            T3DSceneComponent sceneComp = _aimLine.Components.FindComponent<T3DSceneComponent>();
            sceneComp.Visible = display;
           
        }
        /// <summary>
        /// Keeps the aim line on the ball and turned by the same roll of _aimX that GetAimDirection
        /// uses, so line and putt direction agree.
        /// </summary>
        protected void _UpdateAimLine()
        {
           

            if (_aimLine == null)
            {
                return;
            }

            T3DSceneComponent sceneComp = _aimLine.Components.FindComponent<T3DSceneComponent>();
            sceneComp.Position = _sceneGroup.Position;
            sceneComp.Rotation = Quaternion.CreateFromYawPitchRoll(0.0f, 0.0f, _aimX);
        }

        protected void _DestroyAimLine()
        {
            if (_aimLine != null)
            {
                TorqueObjectDatabase.Instance.Unregister(_aimLine);
                _aimLine = null;
            }
        }
    }
}
