using GarageGames.Torque.Core;
using GarageGames.Torque.T3D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NsMinigolf;
using Xunit;

namespace Minigolf.Tests
{
    /// <summary>
    /// Safari on the tests' safari hole: on the line to the cup (y 12) the animals SafariLion (y 4,
    /// x -2.5 to 2.5) and SafariZebra (y 7, x -0.75 to 0.75), and the CupBlocker wall across the
    /// green at y 10.5.
    /// </summary>
    [Collection("Game")]
    public class SafariTests
    {
        /// <summary>
        /// Whether the object is drawn, and for an animal whether its trigger is armed, for the
        /// blocker whether balls collide with it.
        /// </summary>
        static bool Up(TorqueObject obj)
        {
            return GameDriver.Run(() =>
            {
                bool visible = obj.Components.FindComponent<T3DSceneComponent>().Visible;
                T3DStaticTSRenderComponent shape = obj.Components.FindComponent<T3DStaticTSRenderComponent>();
                if (shape != null)
                    return visible && shape.CollisionEnabled;
                return visible && obj.Components.FindComponent<TriggerComponent>().Primed;
            });
        }

        static bool[] Got(int player)
        {
            return GameDriver.Run(() => MenuTests.Field<bool[][]>(GameManager.Instance, "_playerSafariGot")[player]);
        }

        [Fact]
        public void RollingThroughEveryAnimalOpensTheCupAndTheBallDropsIn()
        {
            BallModeComponent ball = GameDriver.BeginHole(2, 1, GameMode.SafariRace);
            TorqueObject lion = GameDriver.Find<TorqueObject>("SafariLion"), zebra = GameDriver.Find<TorqueObject>("SafariZebra"), blocker = GameDriver.Find<TorqueObject>("CupBlocker");
            Assert.True(Up(lion) && Up(zebra) && Up(blocker));
            GameDriver.Press(Buttons.A);
            GameDriver.WaitUntil(() => ball.Mode == GolfBallMode.AimMode);

            GameDriver.Putt(ball, 0.65f);
            GameDriver.WaitUntil(() => ball.Mode == GolfBallMode.InCupMode);

            Assert.Equal(new[] { true, true }, Got(0));
            Assert.False(Up(lion) || Up(zebra));
            Assert.False(GameDriver.Run(() => blocker.Components.FindComponent<T3DSceneComponent>().Visible));
            Assert.False(GameDriver.Run(() => blocker.Components.FindComponent<T3DStaticTSRenderComponent>().CollisionEnabled));
            GameDriver.EndCourse();
        }

        [Fact]
        public void EachPlayerCollectsForHimselfAndTheCupStaysBlockedUntilHeHasAll()
        {
            BallModeComponent first = GameDriver.BeginHole(2, 2, GameMode.Safari);
            TorqueObject lion = GameDriver.Find<TorqueObject>("SafariLion"), zebra = GameDriver.Find<TorqueObject>("SafariZebra"), blocker = GameDriver.Find<TorqueObject>("CupBlocker");
            GameDriver.Press(Buttons.A);
            GameDriver.WaitUntil(() => first.Mode == GolfBallMode.AimMode);
            SpherePhysicsComponent physics = first.Owner.Components.FindComponent<SpherePhysicsComponent>();

            // The first player's ball is put on the lion's left end, then thrown at the blocker
            // past the zebra.
            GameDriver.Throw(first, new Vector3(-2, 4, 0.2f), Vector3.Zero);
            GameDriver.WaitUntil(() => !lion.Components.FindComponent<T3DSceneComponent>().Visible);
            GameDriver.Throw(first, new Vector3(-2, 8, 0.2f), new Vector3(0, 8, 0));
            GameDriver.WaitUntil(() => physics.Velocity.Y < 0);
            Assert.True(GameDriver.Run(() => physics.Position.Y) < 10.5f);
            Assert.Equal(new[] { true, false }, Got(0));
            Assert.True(Up(blocker));

            GameDriver.WaitUntil(() => physics.AtRest());
            GameDriver.Putt(first, 0.0f);
            GameDriver.WaitUntil(() => GameManager.Instance.CurrentBall == 1);

            // The second player's turn shows the lion again, and he holds nothing.
            Assert.True(Up(lion) && Up(zebra) && Up(blocker));
            Assert.Equal(new[] { true, false }, Got(0));
            Assert.Equal(new[] { false, false }, Got(1));
            GameDriver.EndCourse();
        }
    }
}
