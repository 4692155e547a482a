using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T3D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NsMinigolf;
using Xunit;

namespace Minigolf.Tests
{
    /// <summary>
    /// Power-up triggers, a boost pad and the balls' super powers on the tests' power hole: a wide
    /// green with, on the line from the pad, SuperStop at y 4, SuperGrow at y 8 and SuperJump at
    /// y 12, and a boost pad at (10, 0) pushing towards +x, its cone sweeping one degree in 100 s.
    /// </summary>
    [Collection("Game")]
    public class PowerTests
    {
        static BallModeComponent Aiming(int skin)
        {
            GameDriver.Start();
            GameDriver.Run(() => GameModeInfo.PlayerBalls[0] = skin);
            BallModeComponent ball = GameDriver.BeginHole(3);
            GameDriver.Run(() => GameModeInfo.PlayerBalls[0] = 0);
            GameDriver.Press(Buttons.A);
            GameDriver.WaitUntil(() => ball.Mode == GolfBallMode.AimMode);
            return ball;
        }

        [Fact]
        public void PowerUpsOnTheLineStopGrowAndJumpTheBall()
        {
            BallModeComponent ball = Aiming(0);
            SpherePhysicsComponent physics = GameDriver.Physics(ball);
            T3DSceneComponent scene = ball.Owner.Components.FindComponent<T3DSceneComponent>();
            PowerUpComponent powerUps = ball.Owner.Components.FindComponent<PowerUpComponent>();
            PowerUpComponent copy = new PowerUpComponent();
            GameDriver.Run(() => powerUps.CopyTo(copy));
            Assert.Equal(powerUps.SceneGroupName, copy.SceneGroupName);

            GameDriver.Putt(ball, 0.65f);
            GameDriver.WaitUntil(() => ball.Mode == GolfBallMode.AimMode);
            // Unstopped, the ball would roll on some 30.
            Assert.True(GameDriver.Run(() => physics.Position.Y) < 8.0f);

            GameDriver.Putt(ball, 0.4f);
            GameDriver.WaitUntil(() => physics.Radius == 0.8f && scene.Scale == new Vector3(4));
            GameDriver.WaitUntil(() => physics.Position.Z > 3.0f);
            // It lands and comes to rest still grown, the grow lasting 5 seconds.
            GameDriver.WaitUntil(() => physics.Velocity.Length() < 0.01f && physics.Radius == 0.8f);
            foreach (string name in new[] { "PowerGrow", "PowerJump", "PowerStop" })
            {
                TorqueObject pickup = GameDriver.Run(() => TorqueObjectDatabase.Instance.FindObject<TorqueObject>(name));
                Assert.False(GameDriver.Run(() => pickup.Components.FindComponent<T3DSceneComponent>().Visible), name);
                Assert.False(GameDriver.Run(() => pickup.Components.FindComponent<TriggerComponent>().Primed), name);
            }
            GameDriver.EndCourse();
        }

        [Fact]
        public void ABoostPadSendsTheBallItsWay()
        {
            BallModeComponent ball = Aiming(0);
            SpherePhysicsComponent physics = GameDriver.Physics(ball);

            GameDriver.Throw(ball, new Vector3(10, -3, 0.2f), new Vector3(0, 8, 0));
            GameDriver.WaitUntil(() => physics.Velocity.X > 1.0f);

            Vector3 velocity = GameDriver.Run(() => physics.Velocity);
            Assert.InRange(velocity.X, 0.8f * 0.5f / physics.Mass, 0.5f / physics.Mass);
            Assert.InRange(velocity.Y / velocity.X, -0.1f, 0.1f);

            // Its cone sweeps at the authored rate: the whole degree in YawTime's 100 seconds.
            TriggerComponent pad = GameDriver.Find<TorqueObject>("Boost").Components.FindComponent<TriggerComponent>();
            Func<(float, float)> sweep = () => (ProcessList.Instance.CurrentTimeMS / 1000.0f, MenuTests.Field<float>(pad, "_yawProgress"));
            (float time, float progress) before = GameDriver.Run(sweep);
            GameDriver.Frames(30);
            (float time, float progress) after = GameDriver.Run(sweep);
            Assert.Equal((after.time - before.time) / 100.0f, before.progress - after.progress, 4);
            GameDriver.EndCourse();
        }

        [Fact]
        public void JumpLeftJumpsLeftWhenALeafBallRollsAndTheBallSettles()
        {
            BallModeComponent ball = Aiming(22);
            SpherePhysicsComponent physics = GameDriver.Physics(ball);
            Assert.Equal(SuperPower.JumpLeft, GameDriver.Run(() => ball.Owner.Components.FindComponent<SuperPowerComponent>().SuperPower));

            GameDriver.Putt(ball, 0.4f);
            GameDriver.Frames(5);
            GameDriver.Press(Buttons.A);

            GameDriver.WaitUntil(() => physics.Position.Z > 3.0f);
            Assert.True(GameDriver.Run(() => physics.Velocity.X) < -5.0f);
            GameDriver.WaitUntil(() => ball.Mode == GolfBallMode.AimMode);
            Assert.True(GameDriver.Run(() => physics.Position.X) < -10.0f);
            GameDriver.EndCourse();
        }

        /// <summary>
        /// Every power of the trial's skins whose name tells a way (Left, Right, Forward, Back, Up,
        /// and Jump for up) sends a ball rolling forward along +y that way: left is -x.
        /// </summary>
        [Fact]
        public void EveryDirectionNamedPowerGoesTheWayItsNameSays()
        {
            BallModeComponent ball = Aiming(9);
            SpherePhysicsComponent physics = GameDriver.Physics(ball);
            SuperPowerComponent power = ball.Owner.Components.FindComponent<SuperPowerComponent>();
            GameDriver.Putt(ball, 0.0f);
            GameDriver.Throw(ball, new Vector3(-20, -1, 0.2f), Vector3.Zero);

            string wrong = "";
            for (int skin = 0; skin <= 30; skin++)
            {
                SuperPowerData data = GameData.SuperPowerList[(int)GameData.BallSkinList[skin].superPower];
                int right = data.Name.Contains("Left") ? -1 : data.Name.Contains("Right") ? 1 : 0;
                int forward = data.Name.Contains("Forward") ? 1 : data.Name.Contains("Back") ? -1 : 0;
                bool up = data.Name.Contains("Up") || data.Name.Contains("Jump");
                if (right == 0 && forward == 0 && !up)
                    continue;

                // The ball, made with a power so that its power ticks, takes the skin's power as a
                // new roll begins.
                GameDriver.Run(() => { power.EndRolling(); power.SuperPower = GameData.BallSkinList[skin].superPower; power.BeginRolling(); });
                GameDriver.Throw(ball, new Vector3(-20, 40, 0.2f), new Vector3(0, 10, 0));
                GameDriver.Frames(2);
                Vector3 before = GameDriver.Run(() => physics.Velocity);
                GameDriver.Press(Buttons.A);
                Vector3 kick = GameDriver.Run(() => physics.Velocity) - before;
                float top = 0;
                for (int i = 0; i < 15; i++)
                    top = Math.Max(top, GameDriver.Run(() => physics.Position.Z));
                Vector3 turn = GameDriver.Run(() => physics.Velocity) - before;

                // Pushes show at once, spins after a quarter second of grip.
                if (!GameDriver.Run(() => power.UsedThisRoll) || (up && top < 0.7f) ||
                    (right != 0 && Math.Max(right * kick.X, right * turn.X) < 1) ||
                    (forward != 0 && Math.Max(forward * kick.Y, forward * turn.Y) < 1))
                    wrong += data.Name + " " + kick + " " + turn + " " + top + "; ";
            }
            Assert.True(wrong == "", wrong);
            GameDriver.EndCourse();
        }
    }
}
