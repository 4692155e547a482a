/*
 * Four facts drive the shared game through GameDriver. Each test gets a ball or a hole, feeds
 * input such as putts and button presses, then waits for a condition or a number of frames. Every
 * value is read inside GameDriver.Run, and private fields are read with MenuTests.Field. Each test
 * ends with GameDriver.EndCourse.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NsMinigolf;
using Xunit;
using Game = NsMinigolf.Game;

namespace Minigolf.Tests
{
    /// <summary>
    /// Putting on the tests' flat hole: the swing, the roll, rest, out of bounds, the pause menu.
    /// </summary>
    [Collection("Game")]
    public class PuttTests
    {
        [Fact]
        public void APuttRollsForwardSlowsAndRestsAndTheNextPlayersTurnBegins()
        {
            BallModeComponent ball = GameDriver.Aiming(0, 2);
            // The start position is taken before the putt so that the ball's net travel can be
            // measured once it rests.
            Vector3 start = GameDriver.Run(() => GameDriver.Physics(ball).Position);

            GameDriver.Putt(ball, 0.15f);
            // Speed is sampled ten frames into the roll and again twenty frames later, so the
            // second reading must be below the first if the ball is slowing.
            GameDriver.WaitUntil(() => ball.Mode == GolfBallMode.RollingMode);
            GameDriver.Frames(10);
            float speed = GameDriver.Run(() => GameDriver.Physics(ball).Velocity.Length());
            Assert.True(speed > 1.0f);
            GameDriver.Frames(20);
            Assert.True(GameDriver.Run(() => GameDriver.Physics(ball).Velocity.Length()) < speed);

            // The turn has passed once CurrentBall reaches 1, the second player's ball; the wait
            // is given a long limit because the roll can last a while.
            GameDriver.WaitUntil(() => GameManager.Instance.CurrentBall == 1, 20000);
            Vector3 end = GameDriver.Run(() => GameDriver.Physics(ball).Position);
            // The ball must gain more than 1.0 in Y while Z stays within 0.01, which shows it
            // rolled along the flat surface rather than dropping or bouncing.
            Assert.True(end.Y - start.Y > 1.0f);
            Assert.True(System.Math.Abs(end.Z - start.Z) < 0.01f);
            // The single putt counts as exactly one stroke for player 0.
            Assert.Equal(1, GameDriver.Score(0));
            Assert.Equal(GolfBallMode.WaitingMode, GameDriver.Run(() => ball.Mode));
            GameDriver.EndCourse();
        }

        [Fact]
        public void AHardPuttOffTheEdgeComesBackToTheCheckpointAndCostsAStroke()
        {
            BallModeComponent ball = GameDriver.Aiming(0);
            // AimX is set to 0.3 before a full-power putt, and the test expects this shot to carry
            // the ball below Z -10.
            GameDriver.Run(() => ball.AimX = 0.3f);
            Vector3 start = GameDriver.Run(() => GameDriver.Physics(ball).Position);

            GameDriver.Putt(ball, 1.0f);
            GameDriver.WaitUntil(() => GameDriver.Physics(ball).Position.Z < -10.0f, 20000);
            GameDriver.WaitUntil(() => ball.Mode == GolfBallMode.AimMode, 20000);

            // The ball is back in AimMode at exactly its starting position, and the score of 2 is
            // the putt plus one added stroke.
            Assert.Equal(start, GameDriver.Run(() => GameDriver.Physics(ball).Position));
            Assert.Equal(2, GameDriver.Score(0));
            GameDriver.EndCourse();
        }

        [Fact]
        public void BOpensThePauseMenuAndContinueResumes()
        {
            BallModeComponent ball = GameDriver.Aiming(0);

            // B toggles the pause: the first press focuses InGameMenu and sets _isPaused, and the
            // second clears both.
            GameDriver.Press(Buttons.B);
            Assert.IsType<InGameMenu>(GameDriver.FocusMenu());
            Assert.True(GameDriver.Run(() => MenuTests.Field<bool>(GameManager.Instance, "_isPaused")));

            GameDriver.Press(Buttons.B);
            Assert.Null(GameDriver.FocusMenu());
            Assert.False(GameDriver.Run(() => MenuTests.Field<bool>(GameManager.Instance, "_isPaused")));
            GameDriver.EndCourse();
        }

        [Fact]
        public void PausedDuringTheFlybyTheHoleWaitsAndAfterContinueTheTurnBegins()
        {
            GameDriver.LoadHole(0);
            GameDriver.Press(Buttons.B);
            Assert.IsType<InGameMenu>(GameDriver.FocusMenu());
            // The game clock is sampled at the pause; after 6000 more ms the camera must still be
            // in the flyby.
            float paused = GameDriver.Run(() => ProcessList.Instance.CurrentTimeMS);
            GameDriver.WaitUntil(() => ProcessList.Instance.CurrentTimeMS > paused + 6000.0f);
            Assert.Equal(CameraViewMode.FlybyViewMode, GameDriver.Run(() => ViewModeComponent.Find().ViewMode));

            GameDriver.Press(Buttons.B);
            GameDriver.WaitUntil(() => GameManager.Instance.Mode == GameStatus.PlayerTurn);
            BallModeComponent ball = GameDriver.Run(() => GameManager.Instance.GetCurrentBall().Components.FindComponent<BallModeComponent>());
            Assert.Equal(GolfBallMode.NeedControlMode, GameDriver.Run(() => ball.Mode));
            // Once Start is pressed, the ball leaves NeedControlMode for PositionMode and player
            // 0's _playerControl entry reads 1.
            GameDriver.Press(Buttons.Start, 1);
            Assert.Equal(GolfBallMode.PositionMode, GameDriver.Run(() => ball.Mode));
            Assert.Equal(1, GameDriver.Run(() => MenuTests.Field<int[]>(GameManager.Instance, "_playerControl")[0]));
            GameDriver.EndCourse();
        }
    }
}
