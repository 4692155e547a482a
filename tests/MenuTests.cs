/*
 * Drives the setup menus through the shared game from GameDriver, the way a player would. Each
 * test starts or reuses the game and resets the GameModeInfo or GameData state it depends on, on
 * the game thread. It then shows a new screen with Show, moves with Push and Press on the virtual
 * pad, and checks GameModeInfo and the focused menu. Screens and selections that are not public
 * are read through Field. The Game collection keeps these tests from running alongside the other
 * classes, since they all share one game and its static state.
 */
using System.Reflection;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using NsMinigolf;
using Xunit;
using Game = NsMinigolf.Game;

namespace Minigolf.Tests
{
    /// <summary>
    /// The setup menus, driven with the virtual pad as a player drives them.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        /// <summary>
        /// GetField with NonPublic and Instance does not find private fields declared on a base
        /// class, so the loop checks each type from the object's own type up to object. A name that
        /// no class declares throws MissingFieldException, and a wrong T fails at the cast.
        /// GameDriver and PowerTests use this too.
        /// </summary>
        internal static T Field<T>(object obj, string name)
        {
            for (System.Type t = obj.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                if (f != null)
                    return (T)f.GetValue(obj);
            }
            throw new System.MissingFieldException(name);
        }

        [Fact]
        public void PlayersCountIsSetWithTheStickAndEachSlotOpensTheBallScreen()
        {
            GameDriver.Start();
            // Static game state carries over between tests, so the count is reset to 1. This makes
            // the two pushes below give a known result of 3.
            GameDriver.Run(() => GameModeInfo.PlayerCount = 1);
            GameDriver.Show(() => new SetupPlayerScreen());

            GameDriver.Push(0, -1);
            GameDriver.Push(0, -1);
            Assert.Equal(3, GameModeInfo.PlayerCount);

            // A moves from the count to the player slots. Two downward pushes then reach the third
            // slot, index 2, and A opens that player's ball screen.
            GameDriver.Press(Buttons.A);
            GameDriver.Push(0, -1);
            GameDriver.Push(0, -1);
            GameDriver.Press(Buttons.A);
            Menu ballScreen = GameDriver.FocusMenu();
            Assert.IsType<SetupChooseBallScreen>(ballScreen);
            Assert.Equal(2, Field<int>(ballScreen, "_player"));
        }

        [Fact]
        public void BallIsChosenFromTheGridButNotOneInUse()
        {
            GameDriver.Start();
            // Player 1 holds ball 1, so moving player 0 from ball 0 to the right lands on a ball
            // that is in use.
            GameDriver.Run(() => { GameModeInfo.PlayerCount = 2; GameModeInfo.PlayerBalls[0] = 0; GameModeInfo.PlayerBalls[1] = 1; });
            GameDriver.Show(() => new SetupChooseBallScreen(0));

            GameDriver.Push(1, 0);
            // A on a ball that is in use leaves the grid open instead of returning to the player
            // screen.
            GameDriver.Press(Buttons.A);
            Assert.IsType<SetupChooseBallScreen>(GameDriver.FocusMenu());

            GameDriver.Push(0, -1);
            string power = GameDriver.Run(() => Field<GarageGames.Torque.GUI.GUIMLText>(GameDriver.FocusMenu(), "_spDescTitle").Text);
            Assert.Equal(GameData.SuperPowerList[(int)GameData.BallSkinList[3].superPower].Name, power);
            GameDriver.Press(Buttons.A);

            Assert.IsType<SetupPlayerScreen>(GameDriver.FocusMenu());
            Assert.Equal(3, GameModeInfo.PlayerBalls[0]);

            // A ball view lit, turned, spun and drawn before its shape is given waits for it.
            GameDriver.Run(() =>
            {
                GUIObjectView view = new GUIObjectView();
                view.LightDiffuse = new Microsoft.Xna.Framework.Color(1.0f, 1.0f, 1.0f);
                view.PitchOffset = 0.6f;
                view.RotateRate = 0.4f;
                // The view never gets an object, and the rectangle is empty. Run rethrows any
                // exception from the game thread wrapped, so the test only passes if this render
                // returns without throwing.
                view.OnRender(Microsoft.Xna.Framework.Vector2.Zero, new GarageGames.Torque.MathUtil.RectangleF());
            });
        }

        [Fact]
        public void LockedBallShowsTheHintAndOpensTheBuyScreen()
        {
            GameDriver.Start();
            // Clearing wasUsed lets the Locked hint show again, even if an earlier test has
            // already shown it.
            GameDriver.Run(() => { GameModeInfo.PlayerCount = 1; GameModeInfo.PlayerBalls[0] = 0; GameData.HelpfulHintList[(int)HintReference.Locked].wasUsed = false; });
            GameDriver.Show(() => new SetupChooseBallScreen(0));

            // Two shoulder presses, then right and down, reach a ball that opens the Locked hint,
            // as the next assertion shows.
            GameDriver.Press(Buttons.RightShoulder);
            GameDriver.Press(Buttons.RightShoulder);
            GameDriver.Push(1, 0);
            GameDriver.Push(0, -1);
            Assert.IsType<HelpfulHintDlg>(GameDriver.FocusMenu());
            GameDriver.Press(Buttons.A);
            Assert.IsType<SetupChooseBallScreen>(GameDriver.FocusMenu());

            // A on the locked ball, with the hint closed, opens DemoScreen instead of choosing the
            // ball, so PlayerBalls[0] stays 0.
            GameDriver.Press(Buttons.A);
            Assert.IsType<DemoScreen>(GameDriver.FocusMenu());
            Assert.Equal(0, GameModeInfo.PlayerBalls[0]);
        }

        [Fact]
        public void ModeIsSetByMovingOverItsTile()
        {
            GameDriver.Start();
            GameDriver.Run(() => GameModeInfo.GameMode = GameMode.Normal);
            GameDriver.Show(() => new SetupModeScreen());

            // With the selection cleared, a move selects the first tile.
            Menu modes = GameDriver.FocusMenu();
            // Passing -1 to the protected SetButton clears the selection. This tests the case
            // where a move has no current tile to start from.
            GameDriver.Run(() => typeof(Menu).GetMethod("SetButton", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(modes, new object[] { -1 }));
            GameDriver.Push(1, 0);
            Assert.Equal(GameMode.Normal, GameModeInfo.GameMode);

            // The moves trace a two-by-two layout. Right from Normal gives Race, down gives
            // SafariRace, and left gives Safari.
            GameDriver.Push(1, 0);
            Assert.Equal(GameMode.Race, GameModeInfo.GameMode);
            GameDriver.Push(0, -1);
            Assert.Equal(GameMode.SafariRace, GameModeInfo.GameMode);
            GameDriver.Push(-1, 0);
            Assert.Equal(GameMode.Safari, GameModeInfo.GameMode);

            GameDriver.Press(Buttons.A);
            Assert.IsType<SetupCourseHoleScreen>(GameDriver.FocusMenu());
        }

        [Fact]
        public void CourseModeAndSingleHoleAreChosen()
        {
            GameDriver.Start();
            GameDriver.Run(() => { GameModeInfo.GameMode = GameMode.Normal; GameModeInfo.CourseIndex = 0; GameModeInfo.CourseMode = CourseMode.Single; GameModeInfo.HoleIndex = 0; });
            GameDriver.Show(() => new SetupCourseHoleScreen());

            GameDriver.Push(1, 0);
            Assert.Equal("Golden Hills", GameModeInfo.GetCurrentCourse().name);

            // A moves to the course mode tiles. Up, left, down and right then go through BackNine,
            // FrontNine, Full and Single in that order.
            GameDriver.Press(Buttons.A);
            GameDriver.Push(0, 1);
            Assert.Equal(CourseMode.BackNine, GameModeInfo.CourseMode);
            GameDriver.Push(-1, 0);
            Assert.Equal(CourseMode.FrontNine, GameModeInfo.CourseMode);
            GameDriver.Push(0, -1);
            Assert.Equal(CourseMode.Full, GameModeInfo.CourseMode);
            GameDriver.Push(1, 0);
            Assert.Equal(CourseMode.Single, GameModeInfo.CourseMode);

            // A moves to the hole picker. Two pushes right take HoleIndex from 0 to 2, and the par
            // shown must match that hole's parStrokes.
            GameDriver.Press(Buttons.A);
            GameDriver.Push(1, 0);
            GameDriver.Push(1, 0);
            Assert.Equal(2, GameModeInfo.HoleIndex);
            Assert.Equal(GameData.CourseList[1].holes[2].parStrokes, GameModeInfo.GetCurrentHolePar());

            GameDriver.Press(Buttons.RightShoulder);
            Assert.IsType<SetupMainScreen>(GameDriver.FocusMenu());
        }

        [Fact]
        public void LockedCourseShowsTheHintAndGoingOnOpensTheBuyScreen()
        {
            GameDriver.Start();
            // FrontNine and a cleared Locked hint are set so that moving to the next course, id 2,
            // brings up the hint.
            GameDriver.Run(() => { GameModeInfo.CourseIndex = 1; GameModeInfo.CourseMode = CourseMode.FrontNine; GameData.HelpfulHintList[(int)HintReference.Locked].wasUsed = false; });
            GameDriver.Show(() => new SetupCourseHoleScreen());

            GameDriver.Push(1, 0);
            Assert.Equal(2, GameModeInfo.GetCurrentCourse().id);
            Assert.IsType<HelpfulHintDlg>(GameDriver.FocusMenu());
            GameDriver.Press(Buttons.A);

            // After the hint is closed, the shoulder press that would go on past a locked course
            // opens DemoScreen instead.
            GameDriver.Press(Buttons.RightShoulder);
            Assert.IsType<DemoScreen>(GameDriver.FocusMenu());
        }

        [Fact]
        public void HelpPagesTurnAndBackReturnsToTheMainMenu()
        {
            GameDriver.Start();
            GameDriver.Run(() => { GameModeInfo.CourseIndex = 1; GameModeInfo.CourseMode = CourseMode.FrontNine; });
            GameDriver.Show(() => new SetupMainScreen());

            // From SetupMainScreen, two pushes left select the entry that opens HelpScreen. Two
            // pushes right later take _currentPage from 0 to 2.
            GameDriver.Push(-1, 0);
            GameDriver.Push(-1, 0);
            GameDriver.Press(Buttons.A);
            Menu help = GameDriver.FocusMenu();
            Assert.IsType<HelpScreen>(help);

            GameDriver.Push(1, 0);
            GameDriver.Push(1, 0);
            Assert.Equal(2, Field<int>(help, "_currentPage"));

            GameDriver.Press(Buttons.B);
            Assert.IsType<SetupMainScreen>(GameDriver.FocusMenu());
        }

        [Fact]
        public void BuyNowSignsNobodyInAndTheGameStaysInTrial()
        {
            GameDriver.Start();
            GameDriver.Run(() => { GameModeInfo.CourseIndex = 1; GameModeInfo.CourseMode = CourseMode.FrontNine; });
            GameDriver.Show(() => new SetupMainScreen());

            // One push left selects the entry that opens DemoScreen.
            GameDriver.Push(-1, 0);
            GameDriver.Press(Buttons.A);
            Assert.IsType<DemoScreen>(GameDriver.FocusMenu());

            // A on DemoScreen, plus three frames, returns to SetupMainScreen. The game must still
            // be in trial mode, and the first lock of CourseList[2] must still be set.
            GameDriver.Press(Buttons.A);
            GameDriver.Frames(3);
            Assert.IsType<SetupMainScreen>(GameDriver.FocusMenu());
            Assert.True(Guide.IsTrialMode);
            Assert.True(GameData.CourseList[2].locked[0]);
        }
    }
}
