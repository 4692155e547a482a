/*
 * Checks ball physics on hole 1 directly. Each test puts a ball in AimMode with Aiming, sets its
 * position and velocity with Throw, and runs frames until the expected motion appears. EndCourse
 * then clears the hole for the next test.
 */
using GarageGames.Torque.T3D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NsMinigolf;
using Xunit;

namespace Minigolf.Tests
{
    /// <summary>
    /// The ball physics rules the putting rests on, on the tests' hole with a wall and a ramp.
    /// </summary>
    [Collection("Game")]
    public class PhysicsTests
    {
        [Fact]
        public void ABallBouncesOffAWallByTheRestitution()
        {
            BallModeComponent ball = GameDriver.Aiming(1);
            // The ball starts at y 18 moving at +20 in y. The first frame where Y velocity is
            // negative is the first frame after the bounce.
            SpherePhysicsComponent physics = GameDriver.Throw(ball, new Vector3(0, 18, 0.2f), new Vector3(0, 20, 0));

            GameDriver.WaitUntil(() => physics.Velocity.Y < 0);

            float back = GameDriver.Run(() => physics.Velocity.Y);
            // The rebound speed is divided by the incoming 20. For example, -12 gives 0.6, which
            // is inside the allowed restitution range.
            Assert.InRange(-back / 20.0f, 0.5f, 0.65f);
            // The ball's center must stay within one radius of the wall at y 20, so it must not
            // sink into the wall.
            Assert.True(GameDriver.Run(() => physics.Position.Y) < 20 - physics.Radius + 0.01f);
            GameDriver.EndCourse();
        }

        [Fact]
        public void ABallOnASlopeRollsDownAndDoesNotRest()
        {
            BallModeComponent ball = GameDriver.Aiming(1);
            // The ball is placed at rest on the ramp at y 8. After 60 frames it must still be
            // moving and must have rolled more than 1 unit down the slope.
            SpherePhysicsComponent physics = GameDriver.Throw(ball, new Vector3(9, 8, 1.41f + 0.21f), Vector3.Zero);

            GameDriver.Frames(60);

            Assert.False(GameDriver.Run(() => physics.AtRest()));
            Assert.True(GameDriver.Run(() => physics.Position.Y) < 7.0f);
            GameDriver.EndCourse();
        }

        [Fact]
        public void ABallHittingAnotherPassesItsMomentumOn()
        {
            // There are two players. The first putts at 10% of a full swing, and the turn passes
            // to ball 1.
            BallModeComponent first = GameDriver.Aiming(1, 2);
            GameDriver.Putt(first, 0.1f);
            GameDriver.WaitUntil(() => GameManager.Instance.CurrentBall == 1, 20000);
            BallModeComponent ball = GameDriver.Claim();
            GameDriver.Press(Buttons.A);
            GameDriver.WaitUntil(() => ball.Mode == GolfBallMode.AimMode);
            SpherePhysicsComponent other = first.Owner.Components.FindComponent<SpherePhysicsComponent>();
            Vector3 target = GameDriver.Run(() => other.Position);
            // The second ball is placed 0.6 behind the first in y and sent at +10 in y. After the
            // hit, the second ball must keep less than 2 of its speed, and the first must pick up
            // more than 6.
            SpherePhysicsComponent physics = GameDriver.Throw(ball, target - new Vector3(0, 0.6f, 0), new Vector3(0, 10, 0));

            GameDriver.WaitUntil(() => other.Velocity.Y > 1.0f);

            Assert.True(GameDriver.Run(() => physics.Velocity.Y) < 2.0f);
            Assert.True(GameDriver.Run(() => other.Velocity.Y) > 6.0f);
            GameDriver.EndCourse();
        }
    }
}
