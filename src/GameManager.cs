/*
 * Runs one minigolf hole as a single shared controller that subclasses extend with their own
 * scoring and turn rules. Each tick it turns mouse movement into a clamped delta, updates five
 * input slots and opens the pause menu on Start. OnLoadLevel starts audio, builds safari state and
 * enters flyby mode. OnEndFlyby switches to player-turn mode, which creates one ball per player
 * and starts ball 0's turn. Level triggers call the OnBall... methods by name, while putts finish
 * through CheckPuttDone and the subclass callbacks. _currentBall indexes the ball lists and every
 * per-player array, and _controlActive picks which gamepads feed GetMove.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.T3D;

using GarageGames.Torque.Materials;

namespace NsMinigolf
{
    /// <summary>
    /// Subclasses supply the maximum score, the cup-entry rating and the reactions to putts, max
    /// strokes and cup entry. The base class handles input, ball creation, trigger callbacks, audio
    /// scheduling and mode changes.
    /// </summary>
    public abstract class GameManager : GarageGames.Torque.Core.TorqueObject, ITickObject
    {
        #region Static members

        /// <summary>
        /// Each constructor overwrites this and Dispose clears it, so Instance returns the most
        /// recently constructed manager, or null after Dispose.
        /// </summary>
        protected static GameManager _manager;
        protected static int sMaxStrokes = 12;
        protected static int sMaxTime = 120000;

        /// <summary>
        /// The declaration order matters. Each value's integer indexes sEnterCupSound, and Good, OK
        /// and Bad minus Good give rows 0, 1 and 2 of sEnterCupText.
        /// </summary>
        protected enum EnterCupEnum
        {
            WrongPlayer,
            HoleInOne,
            Good,
            OK,
            Bad,
        }

        protected static string[] sParText =
        {
            "Albatross",
            "Eagle",
            "Birdie",
            "Par",
            "Bogey",
            "Double Bogey",
            "Triple Bogey",
        };

        /// <summary>
        /// Rows match Good, OK and Bad in that order. _DisplayEnterCupMessage picks one phrase at
        /// random from the chosen row.
        /// </summary>
        protected static string[][] sEnterCupText =
        {
            new string[]{ "Excellent!", "Awesome!", "Sweet!", "Outstanding!" },
            new string[]{ "Good!", "Alright!", "Swell!", "Cool!" },
            new string[]{ "Fiddlesticks!", "Hoo Boy!", "Rats!" },
        };

        /// <summary>
        /// Holds one entry per EnterCupEnum value in declaration order; for example, HoleInOne (1)
        /// plays the second entry.
        /// </summary>
        protected static string[] sEnterCupSound =
        {
            "Crowd Groan",
            "Applause Cheers",
            "Applause Medium",
            "Applause Medium",
            "Applause Small",
        };

        /// <summary>
        /// Indexed by the integer value of the current hole's holeStyle. A null entry means that
        /// style has no looping ambient sound.
        /// </summary>
        protected static string[] sAmbientConstantSound =
        {
            null,
            "Ambient Waves",
            "Ambient Cold Wind",
        };

        /// <summary>
        /// Uses the same holeStyle index as the constant sounds. An empty row means no random
        /// one-shot sounds, and StartAmbient then never starts the _PlayAmbient chain.
        /// </summary>
        protected static string[][] sAmbientSound =
        {
            new string[]{ "Ambient Bird 1", "Ambient Bird 2", "Ambient Bird 3", "Ambient Moo", "Ambient Rooster" },
            new string[]{ "Ambient Seagull 1", "Ambient Seagull 2", "Ambient Seagull 3" },
            new string[0],
        };

        /// <summary>
        /// Each row holds the minimum and maximum seconds between random ambient sounds for a
        /// style. Empty rows are never read, because _PlayAmbient only runs when the matching sound
        /// row is non-empty.
        /// </summary>
        protected static float[][] sAmbientTime =
        {
            new float[]{ 8f, 17f },
            new float[]{ 2f, 8f },
            new float[0],
        };

        #endregion // Static members

        /// <summary>
        /// When this is Inactive, ProcessTick still updates input and audio but skips the pause
        /// check. _SetMode runs the setup for FlybyMode and PlayerTurn only.
        /// </summary>
        protected GameStatus _mode;

        /// <summary>
        /// Holds one ball per player, indexed by player number. It stays null until
        /// _BeginPlayerTurnMode builds it, and _ballSceneList is filled in the same order.
        /// </summary>
        protected List<TorqueObject> _ballList;
        protected List<T3DSceneComponent> _ballSceneList;
        protected bool _ballsCreated = false;
        /// <summary>
        /// Indexes _ballList, _ballSceneList, _playerScore, _playerControl and _playerSafariGot.
        /// </summary>
        protected int _currentBall;

        /// <summary>
        /// Slots 0 to 3 are read from input maps 0 to 3. Slot 4 is always included by both GetMove
        /// overloads, whatever _controlActive holds.
        /// </summary>
        protected Move[] _move;

        /// <summary>
        /// Holds the per-tick mouse movement, scaled by 0.1 and clamped to [-1, 1] on each axis.
        /// </summary>
        protected Vector2 _moveHackMouse;

        protected SwingIndicatorMenu _swingMenu;
        protected GameplayScreen _gameplayScreen;

        protected Vector2 _lastMousePos;
        protected bool _lockMouse;

        protected bool _isDeleted;
        protected bool _isPaused;
        /// <summary>
        /// PauseGame saves the mode here and ResumeGame restores it.
        /// </summary>
        protected GameStatus _oldMode;

        /// <summary>
        /// Holds each player's stroke count. CheckPuttDone compares it to _GetMaxScore, and
        /// OnEndLevel copies it into GameModeInfo.
        /// </summary>
        protected int[] _playerScore;
        /// <summary>
        /// Holds the input slot that owns each player's ball, or -1 when the ball has no owner.
        /// </summary>
        protected int[] _playerControl;
        /// <summary>
        /// Bit i set means slot i's sticks and buttons count in GetMove. Flyby sets bits 0 to 3,
        /// and player turns set a single bit or none.
        /// </summary>
        protected int _controlActive; // bit field of active controls

        /// <summary>
        /// Lists every object whose name starts with "Safari", and that order defines the column
        /// index in _playerSafariGot. Each player has a separate row, so every player collects the
        /// full set on their own turns.
        /// </summary>
        protected List<TorqueObject> _safariList;
        protected bool[][] _playerSafariGot;
        /// <summary>
        /// Stays null when the level has no object named "CupBlocker". Otherwise it blocks the cup
        /// until the current player has every safari pickup.
        /// </summary>
        TorqueObject _cupBlocker;

        protected Cue _ambLoopSound;
        /// <summary>
        /// Holds ids from the real-time schedule, where -1 means nothing is pending. OnEndLevel
        /// cancels any ids that are still set. The two cup-entry callbacks reset their own ids when
        /// they fire.
        /// </summary>
        protected int _ambSchId = -1;
        protected int _sfxSched1 = -1;
        protected int _sfxSched2 = -1;

        public GameStatus Mode { get { return _mode; } }

        public static GameManager Instance { get { return _manager; } }

        public List<TorqueObject> GolfBallList { get { return _ballList; } }

        public List<T3DSceneComponent> GolfBallSceneList { get { return _ballSceneList; } }

        public bool BallListCreated { get { return _ballsCreated; } }

        public int CurrentBall { get { return _currentBall; } }

        public Vector2 MouseHack { get { return _moveHackMouse; } }
        public SwingIndicatorMenu SwingMenu { get { return _swingMenu; } }

        public GameplayScreen GameplayScreen { get { return _gameplayScreen; } }

        protected abstract int _GetMaxScore();
        protected abstract void _CalculateEnterCupInformation(out EnterCupEnum enterCupStatus, out string enterCupText);
        protected abstract void _OnMaxStrokes();
        protected abstract void _OnEnterCup();
        protected abstract void _OnBeginPutt();
        protected abstract void _OnEndPutt(object obj, ScheduledEventArguments args);

        /// <summary>
        /// Makes this the shared instance, registers it by name, captures the mouse, creates the
        /// swing menu (hidden) and the gameplay screen, and joins the tick list.
        /// </summary>
        public GameManager()
        {
            _manager = this;
            this.Name = "GameManager";
            // Registered so that triggers find their target "GameManager" by name.
            TorqueObjectDatabase.Instance.Register(this);

            _lockMouse = true;
            _lastMousePos = new Vector2(Mouse.GetState().X, Mouse.GetState().Y);

            _move = new Move[5];

            _swingMenu = new SwingIndicatorMenu();
            _swingMenu.SetVisible(false);

            _gameplayScreen = new GameplayScreen();

            ProcessList.Instance.AddTickCallback(this);

            // Counts the connected gamepads among the four indices and remembers the last one
            // found.
            int connectedPads = 0;
            int player = -1;
            for (int i = 0; i < 4; i++)
            {
                if (GamePad.GetState((PlayerIndex)i).IsConnected)
                {
                    connectedPads++;
                    player = i;
                }
            }

            // Only assign a control when exactly one gamepad is connected
            if (connectedPads != 1)
                player = -1;

            // Every player starts with the same slot. For example, with only pad 2 connected and
            // two players, both get 2; with zero or two pads, both get -1 and must claim one
            // through OnStart.
            _playerControl = new int[GameModeInfo.PlayerCount];
            for (int i = 0; i < GameModeInfo.PlayerCount; i++)
                _playerControl[i] = player;
        }

        /// <summary>
        /// The work runs in a fixed order: mouse delta, input update, audio update, then the pause
        /// check. Returning on Inactive after the first three keeps input and sound updating while
        /// paused or between levels.
        /// </summary>
        public virtual void ProcessTick(Move move, float timeStep)
        {
            if (_isDeleted)
                return;

            #region Hack to grab progressive mouse position
            if (_lockMouse)
            {
                // read in new one
                MouseState mouseState = Mouse.GetState();
                // The offset is measured from (320, 240), and the cursor is set back there so the
                // next tick reads a fresh delta. For example, X = 325 gives 5 × 0.1 = 0.5, while X
                // = 350 gives 3, which is clamped to 1. Y is negated, so moving the cursor up
                // gives a positive value.
                Vector2 thisMouse = new Vector2((mouseState.X - 320), (Mouse.GetState().Y - 240));
                Mouse.SetPosition(320, 240);

                _moveHackMouse = new Vector2();
                _moveHackMouse.X = Math.Max(-1, Math.Min(thisMouse.X * 0.1f, 1));
                _moveHackMouse.Y = -Math.Max(-1, Math.Min(thisMouse.Y * 0.1f, 1));
            }
            #endregion // Mouse

            // All five input maps are updated every tick, so _move always holds the current frame
            // for GetMove and the pause check.
            for (int i = 0; i < 5; i++)
                _move[i] = Game.Instance.InputMapGame[i].MoveManager.Update(timeStep);

            Game.Instance.SfxDevice.Update();

            if (_mode == GameStatus.Inactive)
                return;

            // Start on any of the five slots counts, whatever _controlActive holds.
            bool pauseButton = false;
            for (int i = 0; i < 5; i++)
                if (_move[i].Buttons[(int)PlayerButton.Start].Pushed)
                    pauseButton = true;

            // Pausing is refused while a menu has focus or a popup is showing. PauseGame stores
            // the mode before the in-game menu is constructed, and the menu object is not kept
            // here.
            if (pauseButton && !(Game.Instance.IsFocusMenu() || GameplayPopupMessage.IsActive()))
            {
                PauseGame();
                new InGameMenu();
            }
        }

        public void InterpolateTick(float pct)
        {
        }

        /// <summary>
        /// Clears the static instance first. _isDeleted makes any later ProcessTick call return at
        /// once. Finally it undoes the constructor's tick and database registration.
        /// </summary>
        public void Dispose()
        {
            _manager = null;
            this._isDeleted = true;
            this._gameplayScreen.Dispose();
            this._swingMenu.Dispose();
            this._gameplayScreen = null;
            this._swingMenu = null;

            ProcessList.Instance.RemoveObject(this);
            TorqueObjectDatabase.Instance.Unregister(this);
        }

        /// <summary>
        /// Returns null until player-turn mode has built the ball list. Otherwise it returns the
        /// ball at _currentBall.
        /// </summary>
        public TorqueObject GetCurrentBall()
        {
            // used by Moves when doing their thing
            if (_ballList != null)
                return _ballList[_currentBall];
            return null;
        }

        /// <summary>
        /// Follows the same null rule as GetCurrentBall, but returns the ball's scene component.
        /// </summary>
        public T3DSceneComponent GetCurrentBallScene()
        {
            // used by Moves when doing their thing
            if (_ballSceneList != null)
                return _ballSceneList[_currentBall];
            return null;
        }

        /// <summary>
        /// ORs button 0 and sums stick 0 across slot 4 and every slot whose bit is set, then scales
        /// by 10 × timeStep. For example, one active pad at X = 0.5 with timeStep 0.033 gives
        /// 0.165. Two pads both fully right would give 0.66.
        /// </summary>
        public void GetMove(float timeStep, out bool moveButtonDown, out float moveX, out float moveY)
        {
            moveButtonDown = false;
            moveX = moveY = 0f;
            for (int i = 0; i < 5; i++)
                if (i == 4 || (1 << i & _controlActive) != 0)
                {
                    Move move = _move[i];
                    // The Count checks cover moves that report fewer buttons or sticks, which then
                    // add nothing.
                    moveButtonDown |= (move != null && move.Buttons.Count > 0) ? move.Buttons[0].Pushed : false;
                    moveX += (move != null && move.Sticks.Count > 0) ? move.Sticks[0].X : 0f;
                    moveY += (move != null && move.Sticks.Count > 0) ? move.Sticks[0].Y : 0f;
                }

            moveX *= 10.0f * timeStep;
            moveY *= 10.0f * timeStep;
        }

        /// <summary>
        /// Gets the first button and stick from the simpler overload, then ORs the back button and
        /// both bumpers across the same slots.
        /// </summary>
        public void GetMove(float timeStep, out bool moveButtonDown, out bool moveBackDown, out float moveX, out float moveY, out bool moveLB, out bool moveRB)
        {
            GetMove(timeStep, out moveButtonDown, out moveX, out moveY);
            moveBackDown = false;
            moveLB = moveRB = false;
            for (int i = 0; i < 5; i++)
                if (i == 4 || (1 << i & _controlActive) != 0)
                {
                    Move move = _move[i];
                    moveBackDown |= (move != null && move.Buttons.Count > 1) ? move.Buttons[1].Pushed : false;
                    moveLB |= (move != null && move.Buttons.Count > 2) ? move.Buttons[(int)PlayerButton.LeftBumper].Pushed : false;
                    moveRB |= (move != null && move.Buttons.Count > 3) ? move.Buttons[(int)PlayerButton.RightBumper].Pushed : false;
                }
        }

        /// <summary>
        /// Sums the second stick across active slots and does not scale it by timeStep. The loop
        /// stops before slot 4, so only slots with a bit set in _controlActive contribute.
        /// </summary>
        public void GetRightMove(float timeStep, out float moveX, out float moveY)
        {
            moveX = moveY = 0f;
            for (int i = 0; i < 4; i++)
                if (i == 4 || (1 << i & _controlActive) != 0)
                {
                    Move move = _move[i];
                    moveX += (move != null && move.Sticks.Count > 1) ? move.Sticks[1].X : 0f;
                    moveY += (move != null && move.Sticks.Count > 1) ? move.Sticks[1].Y : 0f;
                }
        }

        /// <summary>
        /// Ends a putt once play has settled. It waits while paused, while any ball with active
        /// physics is not at rest, or while a menu or popup is up. Balls with physics switched off,
        /// such as out-of-bounds ones, do not hold it back.
        /// </summary>
        public void CheckPuttDone()
        {
            if (_isPaused)
                return;

            // Check to make sure that no golf balls are moving
            foreach (TorqueObject ball in _ballList)
            {
                var sp = ball.Components.FindComponent<SpherePhysicsComponent>();
                if (sp.PhysicsActive && !sp.AtRest())
                    return;
            }

            if (Game.Instance.IsFocusMenu() || GameplayPopupMessage.IsActive())
                return;
            
            BallModeComponent bm = GetCurrentBall().Components.FindComponent<BallModeComponent>();
            // The stroke limit only applies to a ball still outside the cup. For example, with a
            // maximum of 10 and a score of 10, it plays the failure sounds and hands over to
            // _OnMaxStrokes instead of ending the putt normally.
            if (bm.Mode != GolfBallMode.InCupMode && _playerScore[_currentBall] >= _GetMaxScore())
            {
                Game.Instance.Play2DSound("Tuba Over Par");
                Game.Instance.Play2DSound("Crowd Groan");
                this._OnMaxStrokes();
                return;
            }

            bm = null;
            // Every ball gets OnEndPutt, not just the current one.
            foreach (TorqueObject ball in _ballList)
            {
                bm = ball.Components.FindComponent<BallModeComponent>();
                bm.OnEndPutt();
            }

            // The subclass's _OnEndPutt runs from the real-time schedule 1 ms later, not directly
            // in this call.
            Game.Instance.Engine.RealTimeSchedule.Schedule(1, new ScheduledEventDelegate(this._OnEndPutt));
        }

        /// <summary>
        /// Keeps the looping cue in _ambLoopSound so OnEndLevel can stop and dispose it. It starts
        /// the random chain with null args, so that first call only schedules.
        /// </summary>
        public void StartAmbient()
        {
            int styleIndex = (int)GameModeInfo.GetCurrentHole().holeStyle;
            if (sAmbientConstantSound[styleIndex] != null)
                _ambLoopSound = Game.Instance.Play2DSound(sAmbientConstantSound[styleIndex]);

            if (sAmbientSound[styleIndex].Length > 0)
                _PlayAmbient(null, null);
        }

        /// <summary>
        /// A sound plays only when args is non-null. Each call schedules itself again, so the chain
        /// runs until OnEndLevel removes _ambSchId.
        /// </summary>
        protected void _PlayAmbient(object obj, ScheduledEventArguments args)
        {
            int styleIndex = (int)GameModeInfo.GetCurrentHole().holeStyle;
            
            if (args != null)
            {
                Random r = new Random();
                int whichAmb = r.Next(sAmbientSound[styleIndex].Length);
                Game.Instance.Play2DSound(sAmbientSound[styleIndex][whichAmb]);
            }
            
            float lowerTime = sAmbientTime[styleIndex][0];
            float upperTime = sAmbientTime[styleIndex][1];
            // The delay is uniform in [lower, upper). For example, a range of 2 to 8 with
            // NextDouble 0.5 gives 5 s, which is scheduled as 5000 ms.
            float nextTime = lowerTime + (float)new Random().NextDouble() * (upperTime - lowerTime);
            _ambSchId = Game.Instance.Engine.RealTimeSchedule.Schedule((int)(nextTime * 1000), new ScheduledEventDelegate(_PlayAmbient), false);
        }

        /// <summary>
        /// Lets a pad claim the current ball by pressing start. It only works during a player turn,
        /// only while the ball has no owner, and only on the press. Afterwards only that slot (plus
        /// slot 4) feeds GetMove.
        /// </summary>
        public void OnStart(int ctrl, bool value)
        {
            // Make sure control is valid
            if (_mode != GameStatus.PlayerTurn || GetCurrentBall() == null)
                return;
            // Make sure we don't already have a control
            if (_playerControl[_currentBall] != -1)
                return;
            // Make sure the control button was pressed
            if (!value)
                return;

            BallModeComponent bm = GetCurrentBall().Components.FindComponent<BallModeComponent>();
            bm.SetControl(ctrl);

            _playerControl[_currentBall] = ctrl;
            GameManager.Instance.GameplayScreen.EnablePressStart(false);
            _controlActive = 1 << ctrl;
        }

        /// <summary>
        /// Replaces the mask with only the ball owner's bit. If the owner is -1, the shift count
        /// wraps to 31 and sets only the sign bit, which GetMove never tests.
        /// </summary>
        public void OnGainControl(int ball)
        {
            _controlActive = 1 << _playerControl[ball];
        }
        
        /// <summary>
        /// Removes the owner. The active mask is cleared only when that ball is the one taking its
        /// turn.
        /// </summary>
        public void OnLoseControl(int ball)
        {
            _playerControl[ball] = -1;
            if (ball == _currentBall)
                _controlActive = 0;
        }

        /// <summary>
        /// Resets scores for the new level and starts lighting, music and ambient sound. The safari
        /// lists are built before their state is applied, because _UpdateSafariState reads them.
        /// Entering flyby comes last.
        /// </summary>
        public void OnLoadLevel()
        {
            _playerScore = new int[GameModeInfo.PlayerCount];

            PathManager.Instance.ResetTime();
            _gameplayScreen.Update();

            // Builds the environment map path from the hole style's enum name.
            ReflectionMaterial.SetGlobalEnvironmentMap("data\\skies\\mgSky" + GameModeInfo.GetCurrentHole().holeStyle.ToString());

            Game.Instance.Play2DSound("Level Loaded");
            Game.Instance.PlayMusic(GameModeInfo.GetCurrentHole().music);

            StartAmbient();

            _BuildSafariArray();
            _UpdateSafariState();

            PolyHelper.BuildStaticMeshInformation();

            GC.Collect();
            
            _SetMode(GameStatus.FlybyMode);
        }

        /// <summary>
        /// Sets Inactive directly rather than through _SetMode, so no mode setup runs. It stops the
        /// ambient loop and cancels every pending scheduled callback, then resets the ids so
        /// nothing is removed twice. The ball objects are not destroyed here.
        /// </summary>
        public void OnEndLevel()
        {
            for (int i = 0; i < GameModeInfo.PlayerCount; i++)
                GameModeInfo.SetPlayerScore(i, this._playerScore[i]);

            _mode = GameStatus.Inactive;
            Game.Instance.PlayMusic("Score Card");

            if (_ambLoopSound != null)
            {
                _ambLoopSound.Stop(AudioStopOptions.Immediate);
                _ambLoopSound.Dispose();
                _ambLoopSound = null;
            }

            if (_ambSchId != -1)
                Game.Instance.Engine.RealTimeSchedule.Remove(_ambSchId);
            if (_sfxSched1 != -1)
                Game.Instance.Engine.RealTimeSchedule.Remove(_sfxSched1);
            if (_sfxSched2 != -1)
                Game.Instance.Engine.RealTimeSchedule.Remove(_sfxSched2);
            _ambSchId = _sfxSched1 = _sfxSched2 = -1;

            _ballsCreated = false;
        }

        /// <summary>
        /// Switches the camera to follow the rolling ball before the subclass reacts to the start
        /// of the putt.
        /// </summary>
        public void OnSmack()
        {
            ViewModeComponent vm = ViewModeComponent.Find();
            if (vm != null)
                vm.SetViewMode(CameraViewMode.RollingViewMode);

            this._OnBeginPutt();
        }

        public void OnEndFlyby()
        {
            _SetMode(GameStatus.PlayerTurn);
        }

        /// <summary>
        /// A ball that is not the current one counts as WrongPlayer. It still gets its own
        /// OnEnterCup, but gets no cup camera, no _OnEnterCup and no rating. The particle effects
        /// fire after 300 ms. The sounds fire after 400 ms for Good or HoleInOne and 300 ms
        /// otherwise. The ids are kept so OnEndLevel can cancel them.
        /// </summary>
        public void OnBallEnterCup(TriggerComponent trigger, TorqueObject ball)
        {
            if (InGameMenu.Instance != null)
                InGameMenu.Instance.Dispose();

            BallModeComponent bm = ball.Components.FindComponent<BallModeComponent>();
            if (bm != null)
                bm.OnEnterCup();

            bool wrongPlayer = ball != GetCurrentBall();

            if (!wrongPlayer)
            {
                ViewModeComponent vm = ViewModeComponent.Find();
                if (vm != null)
                    vm.SetCupView();
            }

            if (!wrongPlayer)
                this._OnEnterCup();

            EnterCupEnum ece;
            // Stays empty for WrongPlayer, because that case's message shows only a fixed text.
            string ect = "";
            if (wrongPlayer)
                ece = EnterCupEnum.WrongPlayer;
            else
                this._CalculateEnterCupInformation(out ece, out ect);

            _DisplayEnterCupMessage(ece, ect);

            TorqueObject trigOwn = trigger.Owner;
            TriggerComponent trigComp = trigOwn.Components.FindComponent<TriggerComponent>();
            Vector3 pos = trigComp.Center;

            _sfxSched1 = Game.Instance.Engine.RealTimeSchedule.Schedule(300,
                new ScheduledEventDelegate(_CreateEnterCupEffects), new Object[]{ ece, pos });

            int time2 = (ece == EnterCupEnum.Good || ece == EnterCupEnum.HoleInOne) ? 400 : 300;
            _sfxSched2 = Game.Instance.Engine.RealTimeSchedule.Schedule(time2,
                new ScheduledEventDelegate(_PlayEnterCupSounds), ece);
        }
    
        /// <summary>
        /// Parses type case-insensitively into PowerUpType, and Enum.Parse throws on an unknown
        /// name. Only a successful trigger disarms and hides the pickup, so a refused one stays
        /// available.
        /// </summary>
        public void OnBallHitPowerup(TriggerComponent trigger, TorqueObject ball, string type)
        {
            PowerUpComponent powerComp = ball.Components.FindComponent<PowerUpComponent>();
            bool success = powerComp.Trigger((PowerUpType)(Enum.Parse(typeof(PowerUpType), type, true)), null);
            if (success)
            {
                trigger.Primed = false;
                trigger.Owner.Components.FindComponent<T3DSceneComponent>().Visible = false;
            }
        }

        /// <summary>
        /// Applies the boost with the trigger's force every time. The trigger stays primed, so it
        /// can fire again.
        /// </summary>
        public void OnBallHitBoost(TriggerComponent trigger, TorqueObject ball, Vector3 force)
        {
            PowerUpComponent powerComp = ball.Components.FindComponent<PowerUpComponent>();
            powerComp.Trigger(PowerUpType.SuperBoost, force);
        }

        /// <summary>
        /// Only the current ball collects pickups. The pickup is found by matching the trigger's
        /// owner against _safariList and marked for the current player only. _UpdateSafariState
        /// shows it again for players who have not got it yet.
        /// </summary>
        public void OnBallGetSafari(TriggerComponent trigger, TorqueObject ball)
        {
            if (ball != GetCurrentBall())
                return;

            int which = _safariList.FindIndex(
                delegate(TorqueObject obj)
                {
                    return obj == trigger.Owner;
                });
            _playerSafariGot[_currentBall][which] = true;

            trigger.Primed = false;
            trigger.Owner.Components.FindComponent<T3DSceneComponent>().Visible = false;

            ParticleHelper.BuildEmitterNode(
                trigger.Owner.Components.FindComponent<T3DSceneComponent>().Position, Quaternion.Identity,
                ParticleHelper.CreateSafariEmitterA(0),
                ParticleHelper.CreateSafariEmitterA(1),
                ParticleHelper.CreateSafariEmitterB(),
                ParticleHelper.CreateSafariEmitterC());

            // Stops at the first pickup this player still lacks.
            bool allDone = true;
            for (int i = 0; i < _safariList.Count && allDone != false; i++)
                if (!_playerSafariGot[_currentBall][i])
                    allDone = false;

            if (allDone)
                _OnGotAllSafari();
            else
                _OnGotOneSafari();
        }

        /// <summary>
        /// primeTrig names another object, and _PrimeTrigger throws if it is missing or has no
        /// trigger.
        /// </summary>
        public void OnBallPrimeTrigger(TriggerComponent trigger, TorqueObject ball, string primeTrig)
        {
            _PrimeTrigger(primeTrig, true);
        }

        public void OnBallUnprimeTrigger(TriggerComponent trigger, TorqueObject ball, string primeTrig)
        {
            _PrimeTrigger(primeTrig, false);
        }

        /// <summary>
        /// The string must be a plain integer camera index, because int.Parse throws otherwise.
        /// </summary>
        public void OnBallPrimeCamera(TriggerComponent trigger, TorqueObject ball, string fixedIndexString)
        {
            int fixedIndex = int.Parse(fixedIndexString);
            ViewModeComponent vm = ViewModeComponent.Find();
            if (vm != null)
                vm.PrimeView(fixedIndex, true);
        }

        public void OnBallUnprimeCamera(TriggerComponent trigger, TorqueObject ball, string fixedIndexString)
        {
            int fixedIndex = int.Parse(fixedIndexString);
            ViewModeComponent vm = ViewModeComponent.Find();
            if (vm != null)
                vm.PrimeView(fixedIndex, false);
        }

        // priming the camera, but only if a specified camera is already primed
        public void OnBallPrimeCameraIfPrimed(TriggerComponent trigger, TorqueObject ball, string fixedIndexString)
        {
            // Expects two integers separated by one space. For example, "2 5" primes camera 5 only
            // when camera 2 is already primed.
            string[] parts = fixedIndexString.Split(' ');

            int targetFixedIndex = int.Parse(parts[0]);
            int newFixedIndex = int.Parse(parts[1]);

            ViewModeComponent vm = ViewModeComponent.Find();
            if (vm != null && vm.IsPrimed(targetFixedIndex))
                vm.PrimeView(newFixedIndex, true);
        }

        /// <summary>
        /// Uses the same "target new" format. The second number is only compared: "3 3" sets letGo,
        /// so camera 3 is passed false, while "3 4" passes true. The target is then always
        /// unprimed.
        /// </summary>
        protected void _SetFixedView(TriggerComponent trigger, string fixedIndexString, bool force)
        {
            string[] parts = fixedIndexString.Split(' ');

            int targetFixedIndex = int.Parse(parts[0]);
            int newFixedIndex = int.Parse(parts[1]);
            bool letGo = (newFixedIndex == targetFixedIndex);

            ViewModeComponent vm = ViewModeComponent.Find();
            if (vm != null)
            {
                if (force)
                    vm.ForceFixedView(targetFixedIndex, !letGo);
                else
                    vm.SetFixedView(targetFixedIndex, !letGo);
                vm.PrimeView(targetFixedIndex, false);
            }
        }

        /// <summary>
        /// Differs from OnBallForceFixed only in calling SetFixedView instead of ForceFixedView.
        /// </summary>
        public void OnBallSetFixed(TriggerComponent trigger, TorqueObject ball, string fixedIndexString)
        {
            _SetFixedView(trigger, fixedIndexString, false);
        }

        public void OnBallForceFixed(TriggerComponent trigger, TorqueObject ball, string fixedIndexString)
        {
            _SetFixedView(trigger, fixedIndexString, true);
        }

        /// <summary>
        /// Returns to the rolling camera only when a fixed view is active, so other camera modes
        /// are left alone.
        /// </summary>
        public void OnBallClearFixed(TriggerComponent trigger, TorqueObject ball)
        {
            ViewModeComponent vm = ViewModeComponent.Find();
            if (vm != null && vm.ViewMode == CameraViewMode.FixedViewMode)
                vm.SetViewMode(CameraViewMode.RollingViewMode);
        }

        /// <summary>
        /// Does nothing unless paused. It restores the mode saved by PauseGame.
        /// </summary>
        public void ResumeGame()
        {
            if (!_isPaused)
                return;

            _isPaused = false;
            _mode = _oldMode;
        }

        /// <summary>
        /// Repeated calls do nothing, so _oldMode keeps the first saved mode. Setting Inactive
        /// stops ProcessTick's pause check, and _isPaused stops CheckPuttDone.
        /// </summary>
        public void PauseGame()
        {
            if (_isPaused)
                return;

            _isPaused = true;
            _oldMode = _mode;
            _mode = GameStatus.Inactive;
        }

        #region Out of bounds

        /// <summary>
        /// Uses the lava effects only when a contact exists and its surface is flagged as lava. A
        /// null contact or any other surface plays the transporter sound at the ball's position. In
        /// both cases the ball is hidden and its physics switched off, which also takes it out of
        /// CheckPuttDone's moving check.
        /// </summary>
        public virtual void OnOOB(TorqueObject ball, SpherePhysicsContact contact)
        {
            string popup;
            if (contact != null && contact.Physics.IsLava)
            {
                ParticleHelper.BuildEmitterNode(
                    contact.Position, ParticleHelper.CalcAxisQuaternion(contact.Normal),
                    ParticleHelper.CreateLavaSplashEmitter(),
                    ParticleHelper.CreateLavaMistSplashEmitter());

                Game.Instance.Play3DSound("Lava Splash", contact.Position, new Vector3(0, 0, 0));
                Game.Instance.Play3DSound("Sizzle", contact.Position, new Vector3(0, 0, 0));

                popup = "Poof!!";
            }
            else
            {
                Game.Instance.Play3DSound("Transporter", ball.Components.FindComponent<T3DSceneComponent>().Position, new Vector3(0, 0, 0));
                popup = "Out of Bounds";
            }

            GameplayPopupMessage.Display(
                popup,
                PopupAppearance.FromCorners,
                0.8f,
                PopupShow.Smooth,
                1.8f,
                0.8f);

            ball.Components.FindComponent<T3DSceneComponent>().Visible = false;
            ball.Components.FindComponent<SpherePhysicsComponent>().PhysicsActive = false;
        }

        /// <summary>
        /// Only shows the ball again. Physics is not switched back on here.
        /// </summary>
        public void OnResumeOOB(TorqueObject ball)
        {
            ball.Components.FindComponent<T3DSceneComponent>().Visible = true;
        }

        #endregion  // OOB /////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Does nothing when the mode is unchanged, so entry setup runs once per change. Modes
        /// other than flyby and player turn are only stored.
        /// </summary>
        protected void _SetMode(GameStatus mode)
        {
            if (_mode == mode)
                return;

            _mode = mode;
            switch (_mode)
            {
                case GameStatus.FlybyMode:
                    _BeginFlyby();
                    break;
                case GameStatus.PlayerTurn:
                    _BeginPlayerTurnMode();
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the list from every database object whose name starts with "Safari", keeping
        /// the database's order. New bool arrays start all false, so every pickup begins
        /// uncollected for every player.
        /// </summary>
        protected void _BuildSafariArray()
        {
            List<TorqueObject> objList = TorqueObjectDatabase.Instance.FindObjects<TorqueObject>();
            _safariList = new List<TorqueObject>();
            foreach (TorqueObject o in objList)
            {
                if (o.Name.StartsWith("Safari"))
                    _safariList.Add(o);
            }
            _cupBlocker = TorqueObjectDatabase.Instance.FindObject<TorqueObject>("CupBlocker");
            this._playerSafariGot = new bool[GameModeInfo.PlayerCount][];
            for (int i = 0; i < GameModeInfo.PlayerCount; i++)
            {
                this._playerSafariGot[i] = new bool[_safariList.Count];
                this._playerSafariGot[i].Initialize();
            }
        }

        /// <summary>
        /// Shows and primes only the pickups the current player still lacks, and only in safari
        /// mode. For example, with three pickups where 0 and 2 are collected, only pickup 1 is
        /// shown. trigReset is true only when every pickup is collected, which includes the case of
        /// no pickups.
        /// </summary>
        protected void _UpdateSafariState()
        {
            bool trigReset = true;
            bool safOn = GameModeInfo.IsSafari();

            for (int i = 0; i < _safariList.Count; i++)
            {
                bool render = safOn && !this._playerSafariGot[_currentBall][i];
                _safariList[i].Components.FindComponent<TriggerComponent>().Primed = render;
                _safariList[i].Components.FindComponent<T3DSceneComponent>().Visible = render;
                trigReset &= this._playerSafariGot[_currentBall][i];
            }

            // The blocker is visible and solid while safari mode is on and the current player
            // still has pickups left.
            if (_cupBlocker != null)
            {
                ((T3DSceneComponent)_cupBlocker.Components.FindComponent<T3DStaticGeometryComponent>()).Visible = safOn && !trigReset;
                _cupBlocker.Components.FindComponent<T3DStaticTSRenderComponent>().CollisionEnabled = safOn && !trigReset;
            }
        }

        /// <summary>
        /// Reads the blocker's position before its null check, then announces it, plays the effects
        /// and opens the cup by hiding it and switching off its collision.
        /// </summary>
        protected void _OnGotAllSafari()
        {
            GameplayPopupMessage.Display(
                "Cup open!",
                PopupAppearance.CircleIn,
                0.8f,
                PopupShow.LetterSin,
                1.2f,
                0.8f);

            Vector3 pos = _cupBlocker.Components.FindComponent<T3DSceneComponent>().Position;
            Game.Instance.Play2DSound("Energy Burst 2");
            Game.Instance.Play3DSound("Got All Animals", pos, new Vector3(0, 0, 0));
            ParticleHelper.BuildEmitterNode(pos, Quaternion.Identity,
                ParticleHelper.CreateCupBlockerExplosionEmitters());

            if (_cupBlocker != null)
            {
                ((T3DSceneComponent)_cupBlocker.Components.FindComponent<T3DStaticGeometryComponent>()).Visible = false;
                _cupBlocker.Components.FindComponent<T3DStaticTSRenderComponent>().CollisionEnabled = false;
            }
        }

        /// <summary>
        /// Chooses between the two popup texts with equal odds.
        /// </summary>
        protected void _OnGotOneSafari()
        {
            string popup = new Random().NextDouble() < 0.5 ? "Yee Haw!" : "Got it!";
            
            GameplayPopupMessage.Display(
                popup,
                PopupAppearance.None,
                0f,
                PopupShow.LetterSin,
                1.2f,
                0.8f);

            Game.Instance.Play2DSound("Energy Burst 1");
            Game.Instance.Play2DSound("Got Animal");
        }

        /// <summary>
        /// Sets bits 0 to 3, so every pad's input counts during the flyby.
        /// </summary>
        protected void _BeginFlyby()
        {
            ViewModeComponent vm = ViewModeComponent.Find();
            if (vm != null)
                vm.SetViewMode(CameraViewMode.FlybyViewMode);

            _controlActive = (1 << (int)PlayerIndex.One) |
                             (1 << (int)PlayerIndex.Two) |
                             (1 << (int)PlayerIndex.Three) |
                             (1 << (int)PlayerIndex.Four);
        }

        /// <summary>
        /// Fills the ball lists, spacing balls 0.5 apart in X from the object named "StartPoint".
        /// For example, player 3 (i = 2) starts at StartPoint + (1.0, -1, 0.2). Each ball with an
        /// owner from the constructor or an earlier OnStart gets it at once. Ball 0 then starts its
        /// turn.
        /// </summary>
        protected void _BeginPlayerTurnMode()
        {
            // nothing active, and everything belongs to its own...
            _controlActive = 0; 
            BallModeComponent bm;

            TorqueObject startPoint = TorqueObjectDatabase.Instance.FindObject("StartPoint") as TorqueObject;
            T3DSceneComponent startPointSc = startPoint.Components.FindComponent<T3DSceneComponent>();

            _ballList = new List<TorqueObject>();
            _ballSceneList = new List<T3DSceneComponent>();

            GameManager.Instance.GameplayScreen.EnablePressStart(false);

            for (int i = 0; i < GameModeInfo.PlayerCount; i++)
            {
                // Build GolfBall
                string name = "GolfBall_" + (i + 1).ToString();
                TorqueObject obj = _CreateGolfBall(name, i);
                float dx = i * 0.5f;
                Vector3 pos = startPointSc.Position + new Vector3(dx, -1, 0.2f);
                T3DSceneComponent golfBallSc = obj.Components.FindComponent<T3DSceneComponent>();
                golfBallSc.Position = pos;
                
                Game.Instance.RegisterCleanup(obj);

                _ballList.Add(obj);
                _ballSceneList.Add(golfBallSc);
                if (_playerControl[i] != -1)
                {
                    bm = _ballList[i].Components.FindComponent<BallModeComponent>();
                    bm.SetControl(_playerControl[i]);
                }
            }

            _currentBall = 0;
            bm = _ballList[0].Components.FindComponent<BallModeComponent>();
            bm.BeginTurn();

            // Set only after both lists are complete, so BallListCreated reports a usable list.
            _ballsCreated = true;

            ViewModeComponent vm = ViewModeComponent.Find();
            if (vm != null)
            {
                vm.SetViewMode(CameraViewMode.PuttViewMode);
                vm.SetGolfBall(0);
            }
        }

        protected void _EndHole()
        {
            Game.Instance.EndHole();
            Game.Instance.SetMenu(new HoleStandingsScreen(true));
        }

        /// <summary>
        /// Passes the turn round-robin from the ball after the current one, skipping balls that are
        /// in the cup or out of putts. It checks at most Count balls, ending with the current ball.
        /// For example, with three balls and current 1, it checks 2, 0 and then 1. If none
        /// qualifies, the hole ends.
        /// </summary>
        protected void _AdvanceToNext()
        {
            bool foundValid = false;

            BallModeComponent bm = null;
            for (int j = 0; !foundValid && j < _ballList.Count; j++)
            {
                _currentBall = (_currentBall+1) % _ballList.Count;
                bm = _ballList[_currentBall].Components.FindComponent<BallModeComponent>();

                if (bm.Mode != GolfBallMode.InCupMode && bm.Mode != GolfBallMode.MaxPuttsMode)
                {
                    foundValid = true;
                    break;
                }
            }

            if (!foundValid)
            {
                _EndHole();
                return;
            }

            // Shows the new player's uncollected pickups and cup-blocker state.
            if (GameModeInfo.IsSafari())
                _UpdateSafariState();

            ViewModeComponent vm = ViewModeComponent.Find();
            if (vm != null)
            {
                vm.SetGolfBall(_currentBall);
                vm.SetViewMode(CameraViewMode.PuttViewMode);
            }
            
            // Here bm is the ball chosen by the loop, because the loop breaks as soon as a valid
            // one is found.
            bm.BeginTurn();
        }

        /// <summary>
        /// WrongPlayer and HoleInOne use fixed messages. Good, OK and Bad map to rows 0, 1 and 2 of
        /// sEnterCupText. For example, Bad with random 0 shows "Fiddlesticks!" with no delay, using
        /// LetterSin. Any other Bad phrase uses LetterLinear.
        /// </summary>
        protected void _DisplayEnterCupMessage(EnterCupEnum enterCupStatus, string enterCupText)
        {
            int index, random;
            float delay, showTime;
            PopupAppearance popA;
            PopupShow popS;

            // Create the golfball enter cup message
            switch (enterCupStatus)
            {
                case EnterCupEnum.WrongPlayer:
                    GameplayPopupMessage.Display(
                        new string[]{ "Ooopppss!!" },
                        PopupAppearance.CircleIn, 1f,
                        PopupShow.Smooth, 2.2f, 0.9f);
                    break;
                case EnterCupEnum.HoleInOne:
                    GameplayPopupMessage.Display(
                        new string[]{ "Hole-In-One!!", enterCupText },
                        PopupAppearance.CircleIn, 1.2f,
                        PopupShow.Smooth, 3.2f, 0.9f);
                    break;
                default:
                    index = (int)enterCupStatus - (int)EnterCupEnum.Good;
                    random = (new Random()).Next(sEnterCupText[index].Length);
                    delay = enterCupStatus == EnterCupEnum.Bad ? 0.0f : 0.6f;
                    showTime = enterCupStatus == EnterCupEnum.Good ? 2.6f : 2.5f;

                    if (enterCupStatus == EnterCupEnum.Good)
                        { popA = PopupAppearance.FromRight; popS = PopupShow.LetterCos; }
                    else if (enterCupStatus == EnterCupEnum.OK)
                        { popA = PopupAppearance.FromTop; popS = PopupShow.LetterLinear; }
                    else
                        { popA = PopupAppearance.None; popS = (random == 0 ? PopupShow.LetterSin : PopupShow.LetterLinear); }

                    GameplayPopupMessage.Display(
                        new string[]{ sEnterCupText[index][random], enterCupText },
                        popA, delay,
                        popS, showTime, 0.8f);
                    break;
            }
        }

        /// <summary>
        /// Clears its schedule id because it has fired. The data is the { status, position } array
        /// from OnBallEnterCup, and only the position is used.
        /// </summary>
        protected void _CreateEnterCupEffects(object obj, ScheduledEventArguments args)
        {
            _sfxSched1 = -1;
            Vector3 pos   = (Vector3)((Object[])args.DataToSend)[1];

            ParticleHelper.BuildEmitterNode(
                    pos, Quaternion.Identity,
                    ParticleHelper.CreateCupBubbleEmitter(),
                    ParticleHelper.CreateCupTwirlEmitter());
        }

        /// <summary>
        /// HoleInOne adds its own sound on top of the table sound. Overrides can change what plays,
        /// and they should still clear _sfxSched2.
        /// </summary>
        protected virtual void _PlayEnterCupSounds(object obj, ScheduledEventArguments args)
        {
            _sfxSched2 = -1;
            EnterCupEnum ece = (EnterCupEnum)args.DataToSend;
            if (ece == EnterCupEnum.HoleInOne)
                Game.Instance.Play2DSound("Hole In One");
            Game.Instance.Play2DSound(sEnterCupSound[(int)ece]);
        }

        /// <summary>
        /// Builds a ball object from components. Every component that takes a scene group is given
        /// the ball's name, matching the scene component's SceneGroup. The skin and super power
        /// both come from the ball the player chose in GameModeInfo.PlayerBalls.
        /// </summary>
        protected TorqueObject _CreateGolfBall(string name, int player)
        {
            TorqueObject obj = new TorqueObject();
            obj.Name = name;
            // Adds the Golfball object type to whatever type the new object already has.
            obj.ObjectType += TorqueObjectDatabase.Instance.GetObjectType("Golfball");

            T3DSceneComponent scene = new T3DSceneComponent();
            scene.SceneGroup = name;
            scene.Visible = true;
            obj.Components.AddComponent(scene);

            T3DTSRenderComponent ts = new T3DTSRenderComponent();
            ts.SceneGroupName = name;
            ts.ShapeName = @"data\shapes\balls\golfball.dts";
            obj.Components.AddComponent(ts);

            SkinComponent skin = new SkinComponent();
            skin.SetSkin(GameData.BallSkinList[GameModeInfo.PlayerBalls[player]].materialName);
            obj.Components.AddComponent(skin);

            //spherephysicscomponent
            SpherePhysicsComponent phys = new SpherePhysicsComponent();
            phys.SceneGroupName = name;
            phys.Mass = 0.0459f;
            phys.Radius = 0.2f;
            obj.Components.AddComponent(phys);

            BallModeComponent mode = new BallModeComponent(player);
            mode.SceneGroupName = name;
            obj.Components.AddComponent(mode);

            OutOfBoundsComponent oob = new OutOfBoundsComponent();
            obj.Components.AddComponent(oob);

            //Putter
            PutterComponent puttcom = new PutterComponent();
            puttcom.SceneGroupName = name;
            puttcom.ShapeName = @"data\shapes\putters\putter.dts";
            puttcom.Offset = new Vector3(0, 0.2f, 0);
            puttcom.Visible = false; //gets turned to true when golfball enters PlayerTurnMode
            obj.Components.AddComponent(puttcom);

            T3DMountComponent mount = new T3DMountComponent();
            mount.SceneGroupName = name;
            obj.Components.AddComponent(mount);

            BallEffectComponent effectsComp = new BallEffectComponent();
            effectsComp.SceneGroupName = name;
            obj.Components.AddComponent(effectsComp);

            T3DParticleEffectComponent particleComp = new T3DParticleEffectComponent();
            particleComp.SceneGroupName = name;
            particleComp.DeleteWhenFinished = false;
            obj.Components.AddComponent(particleComp);

            SuperPowerComponent superPower = new SuperPowerComponent();
            superPower.SceneGroupName = name;
            superPower.SuperPower = GameData.BallSkinList[GameModeInfo.PlayerBalls[player]].superPower;
            obj.Components.AddComponent(superPower);

            PowerUpComponent powerUp = new PowerUpComponent();
            powerUp.SceneGroupName = name;
            obj.Components.AddComponent(powerUp);

            GhostComponent ghost = new GhostComponent();
            obj.Components.AddComponent(ghost);

            return obj;
        }

        /// <summary>
        /// Throws when no object has that name, when it is not a TorqueObject, or when it has no
        /// TriggerComponent. Otherwise it sets the trigger's primed state.
        /// </summary>
        protected void _PrimeTrigger(string primeTrigName, bool shouldPrime)
        {
            TorqueBase obj = TorqueObjectDatabase.Instance.FindObject(primeTrigName);
            if (obj == null || !(obj is TorqueObject))
                throw new Exception("ERROR: Could not find prime trigger.");
            TriggerComponent trigger = (obj as TorqueObject).Components.FindComponent<TriggerComponent>();
            if (trigger == null)
                throw new Exception("ERROR: Object to be primed is not a trigger");
            trigger.Primed = shouldPrime;
        }
    }
}
