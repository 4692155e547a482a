using NsMinigolf;
using Xunit;

namespace Minigolf.Tests
{
    /// <summary>
    /// The holes each course mode plays: the first hole set when a course starts and the last one
    /// of the round.
    /// </summary>
    public class CourseModeTests
    {
        [Theory]
        [InlineData(CourseMode.Full, 0, 17)]
        [InlineData(CourseMode.FrontNine, 0, 8)]
        [InlineData(CourseMode.BackNine, 9, 17)]
        [InlineData(CourseMode.Single, 5, 5)]
        public void CourseModePlaysItsHoleRange(CourseMode mode, int first, int last)
        {
            GameModeInfo.CourseMode = mode;
            GameModeInfo.HoleIndex = 5;

            GameModeInfo.SetInitialHole();

            Assert.Equal(first, GameModeInfo.HoleIndex);
            Assert.Equal(first, GameModeInfo.GetFirstHole());
            Assert.Equal(last, GameModeInfo.GetLastHole());
            Assert.True(GameModeInfo.IsLastHole(last));
        }
    }
}
