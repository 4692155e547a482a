/*
 * Plays one full path through the game. Play on the main menu loads course 1, hole 0 for two
 * players. A skips the flyby, and pad 1 claims the first ball with Start, moves it with the stick,
 * and starts aiming. Ending the hole and then the course must remove every object the hole
 * created.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.Platform;
using GarageGames.Torque.T3D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NsMinigolf;
using Xunit;
using Game = NsMinigolf.Game;

namespace Minigolf.Tests
{
    /// <summary>
    /// Playing a hole of the tests' own: the load, the flyby, the turn start, the end of the course.
    /// </summary>
    [Collection("Game")]
    public class PlayTests
    {
        [Fact]
        public void PlayLoadsTheHoleAndTheFirstPlayerClaimsAPadPositionsAndAims()
        {
            GameDriver.Start();
            GameDriver.Run(() =>
            {
                // Pad 1 has to be attached before the test can press Start on it and move its
                // stick.
                VirtualGamePad.Attach(2);
                GameModeInfo.PlayerCount = 2;
                GameModeInfo.GameMode = GameMode.Normal;
                GameModeInfo.CourseIndex = 1;
                GameModeInfo.CourseMode = CourseMode.Single;
                GameModeInfo.HoleIndex = 0;
            });
            GameDriver.Frames(3);
            GameDriver.Show(() => new SetupMainScreen());

            GameDriver.Press(Buttons.A);
            GameDriver.WaitUntil(() => GameManager.Instance != null && GameManager.Instance.Mode == GameStatus.FlybyMode);
            // The recurse counters are equal only once scene loading has read every object.
            Assert.Equal(SceneLoader.Deserializer.RecurseTotalCount, SceneLoader.Deserializer.RecurseCurrentCount);
            Assert.Equal(CameraViewMode.FlybyViewMode, ViewModeComponent.Find().ViewMode);

            GameDriver.Press(Buttons.A);
            GameDriver.WaitUntil(() => GameManager.Instance.Mode == GameStatus.PlayerTurn);
            TorqueObject ball = GameDriver.Find<TorqueObject>("GolfBall_1");
            Assert.NotNull(GameDriver.Find<TorqueObject>("GolfBall_2"));
            BallModeComponent mode = ball.Components.FindComponent<BallModeComponent>();
            T3DSceneComponent scene = ball.Components.FindComponent<T3DSceneComponent>();
            // The first ball starts at (0, -1, 0.2) and waits in NeedControlMode until a pad
            // claims it.
            Assert.Equal(new Vector3(0, -1, 0.2f), scene.Position);
            Assert.Equal(GolfBallMode.NeedControlMode, mode.Mode);

            // Start on pad 1 claims the ball, so the first ball is not limited to pad 0.
            GameDriver.Press(Buttons.Start, 1);
            GameDriver.WaitUntil(() => mode.Mode == GolfBallMode.PositionMode);
            // The stick is held through ten frames instead of pushed and released at once. This
            // lets the ball travel more than 0.5 along +x before it is let go.
            VirtualGamePad.SetStick(1, false, new Vector2(1, 0));
            GameDriver.Frames(10);
            VirtualGamePad.SetStick(1, false, Vector2.Zero);
            GameDriver.Frames(3);
            Assert.True(scene.Position.X > 0.5f);

            GameDriver.Press(Buttons.A, 1);
            GameDriver.WaitUntil(() => mode.Mode == GolfBallMode.AimMode);
            Assert.Equal(CameraViewMode.PuttViewMode, ViewModeComponent.Find().ViewMode);

            // EndHole must run before EndCourse. Afterwards the main menu is focused and the start
            // point, ball and GameManager can no longer be found by name.
            GameDriver.Run(() => { Game.Instance.EndHole(); Game.Instance.EndCourse(); });
            Assert.IsType<SetupMainScreen>(GameDriver.FocusMenu());
            Assert.Null(GameDriver.Find<TorqueObject>("StartPoint"));
            Assert.Null(GameDriver.Find<TorqueObject>("GolfBall_1"));
            Assert.Null(GameDriver.Find<TorqueObject>("GameManager"));
            Assert.False(GameDriver.Run(() => ball.IsRegistered));
        }
    }
}
