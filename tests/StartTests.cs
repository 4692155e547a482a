/*
 * Two facts check startup: reaching player setup with three courses loaded and the "Shell" music
 * cue, and skipping the splashes with A.
 */
using Microsoft.Xna.Framework.Input;
using NsMinigolf;
using Xunit;
using Game = NsMinigolf.Game;

namespace Minigolf.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        [Fact]
        public void TitleLoadsTheCoursesAndAdvancesToPlayers()
        {
            GameDriver.Start();

            Assert.IsType<SetupPlayerScreen>(GameDriver.FocusMenu());
            Assert.Equal(new[] { 0, 1, 2 }, GameData.CourseList.ConvertAll(c => c.id));
            Assert.Equal("data\\courses\\goldenhills", GameData.CourseList[1].folder);
            // The second course must list all 18 holes.
            Assert.Equal(18, GameData.CourseList[1].holes.Count);
            Assert.Equal("Shell", MenuTests.Field<Microsoft.Xna.Framework.Audio.Cue>(GameDriver.Run(() => Game.Instance), "_musicCue").Name);
        }

        [Fact]
        public void AOnTheSplashesSkipsToTheTitle()
        {
            GameDriver.Show(() => new TitleScreen());
            System.DateTime shown = System.DateTime.Now;

            GameDriver.Press(Buttons.A);
            GameDriver.WaitUntil(() => Game.Instance.GetFocusMenu() is SetupPlayerScreen);

            // The wall-clock check allows under four seconds from showing the title to reaching
            // player setup.
            Assert.True(System.DateTime.Now - shown < System.TimeSpan.FromSeconds(4));
        }
    }
}
