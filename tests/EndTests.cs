/*
 * Two end-to-end tests drive the running game through GameDriver. The first flips the trial flag
 * to full and checks that a locked ball skin, a course's holes and the buy-now button all update.
 * The second walks the main menu to the exit menu, backs out once, then confirms and expects the
 * program to end.
 */
using Microsoft.Xna.Framework.GamerServices;
using GarageGames.Torque.Platform;
using Microsoft.Xna.Framework.Input;
using NsMinigolf;
using Xunit;
using Game = NsMinigolf.Game;

namespace Minigolf.Tests
{
    [Collection("Full licence")]
    public class FullLicenceTests
    {
        [Fact]
        public void BuyingTheFullGameUnlocksBallsAndCoursesOnce()
        {
            GameDriver.Start();
            GameDriver.Run(() => { GameModeInfo.CourseIndex = 1; GameModeInfo.CourseMode = CourseMode.FrontNine; });
            GameDriver.Show(() => new SetupMainScreen());
            Assert.True(GameData.BallSkinList[31].locked);

            Guide.IsTrialMode = false;
            // The unlock assertions below depend on the licence change being picked up within
            // these two frames.
            GameDriver.Frames(2);

            Assert.False(GameData.BallSkinList[31].locked);
            // The locked flags of course 2 are checked as a collection, so every one of them must
            // be false.
            Assert.DoesNotContain(true, GameData.CourseList[2].locked);
            Menu main = GameDriver.FocusMenu();
            Assert.False(GameDriver.Run(() => MenuTests.Field<GarageGames.Torque.GUI.GUIControl>(main, "_buttonBuyNow").Visible));
        }
    }

    [Collection("Quit")]
    public class QuitTests
    {
        [Fact]
        public void QuitFromTheMainMenuEndsTheProgram()
        {
            GameDriver.Run(() => { GameModeInfo.CourseIndex = 1; GameModeInfo.CourseMode = CourseMode.FrontNine; });
            GameDriver.Show(() => new SetupMainScreen());

            // Back returns to the main menu that opened the exit menu; Quit ends the program.
            foreach (Buttons answer in new[] { Buttons.B, Buttons.A })
            {
                // Three left pushes move focus to the entry that opens the exit menu. The first
                // pass answers B and returns to the main menu; the second leaves the exit menu
                // open for the confirmation below.
                GameDriver.Push(-1, 0);
                GameDriver.Push(-1, 0);
                GameDriver.Push(-1, 0);
                GameDriver.Press(Buttons.A);
                Assert.IsType<ExitMenu>(GameDriver.FocusMenu());
                if (answer == Buttons.B)
                {
                    GameDriver.Press(Buttons.B);
                    Assert.IsType<SetupMainScreen>(GameDriver.FocusMenu());
                }
            }

            // A is held for four frames and then released, instead of pressed once, before Ended
            // is given 10000 to see the program finish.
            VirtualGamePad.SetButton(0, Buttons.A, true);
            GameDriver.Frames(4);
            VirtualGamePad.SetButton(0, Buttons.A, false);
            Assert.True(GameDriver.Ended(10000));
        }
    }
}
