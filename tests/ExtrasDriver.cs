using GarageGames.Torque.Platform;
using GarageGames.Torque.T3D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NsMinigolf;

namespace Minigolf.Tests
{
    /// <summary>
    /// Helpers of the safari and power tests. A pad's state reaches the game only when a frame
    /// pumps SDL's events, and a slow frame runs several updates after one pump, so A is held
    /// here until the game's input poll has seen it down, then up.
    /// </summary>
    static class ExtrasDriver
    {
        /// <summary>
        /// Presses and releases A of pad 0, each until the game's input has read it.
        /// </summary>
        public static void ClickA()
        {
            VirtualGamePad.SetButton(0, Buttons.A, true);
            try { GameDriver.WaitUntil(() => PolledA() == 1); }
            finally { VirtualGamePad.SetButton(0, Buttons.A, false); }
            GameDriver.WaitUntil(() => PolledA() == 0);
        }

        static float PolledA()
        {
            return MenuTests.Field<float[,]>(InputManager.Instance, "_last")[0, 4];
        }

        /// <summary>
        /// Confirms the ball's place on the pad with A.
        /// </summary>
        public static void Aim(BallModeComponent ball)
        {
            ClickA();
            GameDriver.WaitUntil(() => ball.Mode == GolfBallMode.AimMode);
        }

        /// <summary>
        /// Swings from aiming: A starts the backswing, and A after at least the given frames of
        /// the swing meter putts.
        /// </summary>
        public static void Putt(BallModeComponent ball, int frames)
        {
            ClickA();
            GameDriver.Frames(frames);
            ClickA();
            GameDriver.WaitUntil(() => ball.Mode == GolfBallMode.RollingMode);
        }

        /// <summary>
        /// Puts the ball there with that velocity, rolling, as out of bounds puts it back.
        /// </summary>
        public static void Throw(BallModeComponent ball, Vector3 position, Vector3 velocity)
        {
            GameDriver.Run(() =>
            {
                SpherePhysicsComponent physics = ball.Owner.Components.FindComponent<SpherePhysicsComponent>();
                ball.Owner.Components.FindComponent<T3DSceneComponent>().Position = position;
                physics.Position = position;
                physics.Velocity = velocity;
                physics.Omega = Vector3.Cross(Vector3.UnitZ, velocity) / physics.Radius;
            });
        }
    }
}
