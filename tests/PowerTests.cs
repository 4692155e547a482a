using GarageGames.Torque.Core;
using GarageGames.Torque.T3D;
using Microsoft.Xna.Framework;
using NsMinigolf;
using Xunit;

namespace Minigolf.Tests
{
    /// <summary>
    /// Power-up triggers, a boost pad and the balls' super powers on the tests' power hole: a wide
    /// green with, on the line from the pad, SuperStop at y 4, SuperGrow at y 8 and SuperJump at
    /// y 12, and a boost pad at (10, 0) pushing towards +x.
    /// </summary>
    [Collection("Game")]
    public class PowerTests
    {
        static SpherePhysicsComponent Physics(BallModeComponent ball)
        {
            return ball.Owner.Components.FindComponent<SpherePhysicsComponent>();
        }

        static BallModeComponent Aiming(int skin)
        {
            GameDriver.Start();
            GameDriver.Run(() => GameModeInfo.PlayerBalls[0] = skin);
            BallModeComponent ball = GameDriver.BeginHole(3);
            GameDriver.Run(() => GameModeInfo.PlayerBalls[0] = 0);
            ExtrasDriver.Aim(ball);
            return ball;
        }

        [Fact]
        public void PowerUpsOnTheLineStopGrowAndJumpTheBall()
        {
            BallModeComponent ball = Aiming(0);
            SpherePhysicsComponent physics = Physics(ball);
            T3DSceneComponent scene = ball.Owner.Components.FindComponent<T3DSceneComponent>();

            ExtrasDriver.Putt(ball, 60);
            GameDriver.WaitUntil(() => ball.Mode == GolfBallMode.AimMode);
            // Unstopped, the ball would roll on some 30.
            Assert.True(GameDriver.Run(() => physics.Position.Y) < 8.0f);

            ExtrasDriver.Putt(ball, 40);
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
            SpherePhysicsComponent physics = Physics(ball);

            ExtrasDriver.Throw(ball, new Vector3(10, -3, 0.2f), new Vector3(0, 8, 0));
            GameDriver.WaitUntil(() => physics.Velocity.X > 1.0f);

            Vector3 velocity = GameDriver.Run(() => physics.Velocity);
            Assert.InRange(velocity.X, 0.8f * 0.5f / physics.Mass, 0.5f / physics.Mass);
            Assert.InRange(velocity.Y / velocity.X, -0.1f, 0.1f);
            GameDriver.EndCourse();
        }
    }
}
