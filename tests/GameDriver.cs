using System;
using System.Threading;
using GarageGames.Torque.Platform;
using GarageGames.Torque.T3D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NsMinigolf;
using Game = NsMinigolf.Game;
using Xunit;

namespace Minigolf.Tests
{
    /// <summary>
    /// Runs the one game of the test process, started as Game.Main starts it, on a thread of its
    /// own; runs code on the game's thread between frames and drives the virtual pads.
    /// </summary>
    static class GameDriver
    {
        static Thread _thread;
        static Exception _crash;

        /// <summary>
        /// Starts the game once and waits until its title has made way for the first menu.
        /// </summary>
        public static void Start()
        {
            lock (typeof(GameDriver))
            {
                if (_thread != null)
                    return;
                _thread = new Thread(() =>
                {
                    try { Game.Main(); }
                    catch (Exception e) { _crash = e; }
                });
                _thread.IsBackground = true;
                _thread.Start();
                WaitUntil(() => Game.Instance != null && Game.Instance.Engine != null, 20000, false);
                WaitUntil(() => Game.Instance.IsFocusMenu() && !(Game.Instance.GetFocusMenu() is TitleScreen), 30000);
            }
        }

        public static bool IsRunning { get { return _thread != null && _thread.IsAlive; } }

        /// <summary>
        /// Waits for the game's Main to return.
        /// </summary>
        public static bool Ended(int timeoutMs)
        {
            return _thread.Join(timeoutMs) && _crash == null;
        }

        /// <summary>
        /// Runs the function on the game's thread at the next frame and returns its result.
        /// </summary>
        public static T Run<T>(Func<T> function)
        {
            if (Thread.CurrentThread == _thread)
                return function();
            T result = default(T);
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            Game.Instance.Engine.RealTimeSchedule.Schedule(0, (s, a) =>
            {
                try { result = function(); }
                catch (Exception e) { error = e; }
                done.Set();
            });
            while (!done.Wait(100))
                Assert.True(IsRunning, "The game stopped: " + _crash);
            if (error != null)
                throw new Exception("On the game thread", error);
            return result;
        }

        public static void Run(Action action)
        {
            Run(() => { action(); return 0; });
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Run(() => 0);
        }

        /// <summary>
        /// Waits until the condition, checked on the game's thread, holds.
        /// </summary>
        public static void WaitUntil(Func<bool> condition, int timeoutMs = 20000, bool onGameThread = true)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!(onGameThread ? Run(condition) : condition()))
            {
                Assert.True(DateTime.Now < end, "Timed out waiting: " + _crash);
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Presses and releases a button of a virtual pad, each held until the game has read it.
        /// (A pad's state reaches the game when a frame pumps SDL's events, and a slow frame runs
        /// several updates after one pump.)
        /// </summary>
        public static void Press(Buttons button, int pad = 0)
        {
            VirtualGamePad.SetButton(pad, button, true);
            WaitUntil(() => GamePad.GetState((PlayerIndex)pad).IsButtonDown(button));
            Frames(1);
            VirtualGamePad.SetButton(pad, button, false);
            WaitUntil(() => GamePad.GetState((PlayerIndex)pad).IsButtonUp(button));
            Frames(1);
        }

        /// <summary>
        /// Pushes the left stick fully one way and lets it go, each until the game has read it.
        /// </summary>
        public static void Push(float x, float y, int pad = 0)
        {
            VirtualGamePad.SetStick(pad, false, new Vector2(x, y));
            WaitUntil(() => GamePad.GetState((PlayerIndex)pad).ThumbSticks.Left == new Vector2(x, y));
            Frames(1);
            VirtualGamePad.SetStick(pad, false, Vector2.Zero);
            WaitUntil(() => GamePad.GetState((PlayerIndex)pad).ThumbSticks.Left == Vector2.Zero);
            Frames(1);
        }

        /// <summary>
        /// Closes every focused screen and shows a new one, as the game's screens do.
        /// </summary>
        public static void Show(Func<Menu> create)
        {
            Start();
            Run(() =>
            {
                while (Game.Instance.IsFocusMenu())
                    Game.Instance.GetFocusMenu().SetVisible(false);
                Game.Instance.SetMenu(create());
            });
            Frames(2);
        }

        /// <summary>
        /// Starts a course of one hole, as the main menu's Play does (Golden Hills holds most of
        /// the tests' holes), and waits for its flyby.
        /// </summary>
        public static void LoadHole(int hole, int players = 1, GameMode mode = GameMode.Normal, int course = 1)
        {
            Start();
            EndCourse();
            Run(() =>
            {
                VirtualGamePad.Attach(2);
                GameModeInfo.PlayerCount = players;
                GameModeInfo.GameMode = mode;
                GameModeInfo.CourseIndex = course;
                GameModeInfo.CourseMode = CourseMode.Single;
                GameModeInfo.HoleIndex = hole;
            });
            Show(() => new SetupMainScreen());
            Run(() => Game.Instance.StartCourse());
            WaitUntil(() => GameManager.Instance.Mode == GameStatus.FlybyMode);
        }

        /// <summary>
        /// Loads the hole, skips the flyby with A and claims pad 0 for the first ball with Start;
        /// returns that ball, placed on the start pad.
        /// </summary>
        public static BallModeComponent BeginHole(int hole, int players = 1, GameMode mode = GameMode.Normal, int course = 1)
        {
            LoadHole(hole, players, mode, course);
            Press(Buttons.A);
            WaitUntil(() => GameManager.Instance.Mode == GameStatus.PlayerTurn);
            return Claim();
        }

        /// <summary>
        /// The first ball of the hole, placed where it starts with A and aiming.
        /// </summary>
        public static BallModeComponent Aiming(int hole, int players = 1, GameMode mode = GameMode.Normal)
        {
            BallModeComponent ball = BeginHole(hole, players, mode);
            Press(Buttons.A);
            WaitUntil(() => ball.Mode == GolfBallMode.AimMode);
            return ball;
        }

        /// <summary>
        /// The current ball, its pad claimed with Start on pad 0 if it waits for one.
        /// </summary>
        public static BallModeComponent Claim()
        {
            BallModeComponent ball = Run(() => GameManager.Instance.GetCurrentBall().Components.FindComponent<BallModeComponent>());
            if (Run(() => ball.Mode == GolfBallMode.NeedControlMode))
                Press(Buttons.Start);
            WaitUntil(() => ball.Mode != GolfBallMode.NeedControlMode);
            return ball;
        }

        /// <summary>
        /// Swings with pad 0 as a player watching the swing meter: A starts the backswing, and A
        /// again, once the meter shows the given share of a full swing, putts.
        /// </summary>
        public static void Putt(BallModeComponent ball, float share)
        {
            VirtualGamePad.SetButton(0, Buttons.A, true);
            WaitUntil(() => ball.Mode == GolfBallMode.BackswingMode);
            VirtualGamePad.SetButton(0, Buttons.A, false);
            WaitUntil(() => !ball.NeedRelease && MenuTests.Field<float>(GameManager.Instance.SwingMenu, "_percent") >= share);
            VirtualGamePad.SetButton(0, Buttons.A, true);
            WaitUntil(() => ball.Mode != GolfBallMode.BackswingMode && ball.Mode != GolfBallMode.SwingMode);
            VirtualGamePad.SetButton(0, Buttons.A, false);
        }

        public static SpherePhysicsComponent Physics(BallModeComponent ball)
        {
            return ball.Owner.Components.FindComponent<SpherePhysicsComponent>();
        }

        /// <summary>
        /// Puts the ball there, rolling with that velocity, as out of bounds puts a ball back.
        /// </summary>
        public static SpherePhysicsComponent Throw(BallModeComponent ball, Vector3 position, Vector3 velocity)
        {
            return Run(() =>
            {
                SpherePhysicsComponent physics = Physics(ball);
                ball.Owner.Components.FindComponent<T3DSceneComponent>().Position = position;
                physics.Position = position;
                physics.Velocity = velocity;
                physics.Omega = Vector3.Cross(Vector3.UnitZ, velocity) / physics.Radius;
                return physics;
            });
        }

        /// <summary>
        /// The player's score on the hole being played: strokes, or race time in ms.
        /// </summary>
        public static int Score(int player)
        {
            return Run(() => MenuTests.Field<int[]>(GameManager.Instance, "_playerScore")[player]);
        }

        public static T Find<T>(string name) where T : class
        {
            return Run(() => GarageGames.Torque.Core.TorqueObjectDatabase.Instance.FindObject<T>(name));
        }

        public static void EndCourse()
        {
            Run(() =>
            {
                if (GameManager.Instance != null)
                {
                    Game.Instance.EndHole();
                    Game.Instance.EndCourse();
                }
            });
        }

        public static Menu FocusMenu()
        {
            return Run(() => Game.Instance.IsFocusMenu() ? Game.Instance.GetFocusMenu() : null);
        }
    }
}
