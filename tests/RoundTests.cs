using System.Collections.Generic;
using System.Linq;
using GarageGames.Torque.GUI;
using Microsoft.Xna.Framework.Input;
using NsMinigolf;
using Xunit;
using Game = NsMinigolf.Game;

namespace Minigolf.Tests
{
    /// <summary>
    /// A round of several holes: the scores kept hole by hole, the standings after each hole, the
    /// scorecard, the holes in the course mode's order, the Buy screen of the trial after each hole,
    /// and the way back to the main menu. Golden Hills' back nine is the tests' cup hole (hole 10)
    /// and eight quick holes where any putt but the lightest runs into the cup.
    /// </summary>
    [Collection("Game")]
    public class RoundTests
    {
        static string[] Texts(Menu menu, string field)
        {
            return GameDriver.Run(() => MenuTests.Field<GUIText[]>(menu, field).Select(t => t.Text).ToArray());
        }

        static string AgainstPar(int score)
        {
            return score == 0 ? "Even" : score > 0 ? "+" + score : score.ToString();
        }

        [Fact]
        public void ABackNineRoundOfTwoIsScoredRankedAndCardedHoleByHoleToTheFinalStandingsAndTheMainMenu()
        {
            // A round of hole 1 before, whose stroke stays among the scores every round shares.
            GameDriver.BeginHole(0);
            BallModeComponent ball = CupTests.Putt(CupTests.Light);
            GameDriver.WaitUntil(() => ball.Mode != GolfBallMode.RollingMode);
            GameDriver.EndCourse();
            Assert.Equal(1, GameModeInfo.PlayerScore[0][0]);

            GameDriver.Run(() =>
            {
                GameModeInfo.PlayerCount = 2;
                GameModeInfo.GameMode = GameMode.Normal;
                GameModeInfo.CourseIndex = 1;
                GameModeInfo.CourseMode = CourseMode.BackNine;
            });
            GameDriver.Show(() => new SetupMainScreen());
            GameDriver.Press(Buttons.A);

            List<string> played = new List<string>();
            int par = 0;
            for (int hole = 9; hole <= 17; hole++)
            {
                GameDriver.WaitUntil(() => GameManager.Instance.Mode == GameStatus.FlybyMode);
                played.Add(GameDriver.Run(() => GameModeInfo.HoleIndex + " " + GameModeInfo.GetCurrentHolePath()));
                GameDriver.Press(Buttons.A);
                // The first player sinks every hole in one; the second takes two on hole 10.
                if (hole == 9)
                {
                    CupTests.InCup(CupTests.Putt(CupTests.Full));
                    CupTests.Miss();
                    CupTests.InCup(CupTests.Putt(CupTests.Full));
                }
                else
                {
                    CupTests.InCup(CupTests.Putt(0.2f));
                    CupTests.InCup(CupTests.Putt(0.2f));
                }

                CupTests.HoleEnded();
                GameDriver.Press(Buttons.B);
                Menu standings = GameDriver.FocusMenu();
                Assert.IsType<HoleStandingsScreen>(standings);
                Assert.Equal(1, GameModeInfo.PlayerScore[0][hole]);
                Assert.Equal(hole == 9 ? 2 : 1, GameModeInfo.PlayerScore[1][hole]);
                par += GameModeInfo.GetCurrentCourse().holes[hole].parStrokes;
                Assert.Equal(new[] { "Player 1", "Player 2", "Newbot", "Newbot" }, Texts(standings, "_rankPlayer"));
                Assert.Equal(new[] { AgainstPar(hole - 8 - par), AgainstPar(hole - 7 - par) }, Texts(standings, "_rankScore").Take(2));
                bool last = hole == 17;
                Assert.Equal(last ? "Final Standings" : "Standings", GameDriver.Run(() => MenuTests.Field<GUITextShadow>(standings, "_textStandingsTitle").Text));
                Assert.Equal(!last, GameDriver.Run(() => MenuTests.Field<GUIButton>(standings, "_buttonNext").Visible));
                Assert.Equal(last, GameDriver.Run(() => MenuTests.Field<GUIButton>(standings, "_buttonMainMenu").Visible));
                if (!last)
                    GameDriver.Press(Buttons.A);
            }
            Assert.Equal(Enumerable.Range(9, 9).Select(h => h + " data\\courses\\goldenhills\\hole" + (h + 1) + ".txscene"), played);

            // The scorecard of the back nine, then back to the final standings and to the main menu.
            GameDriver.Push(-1, 0);
            GameDriver.Press(Buttons.A);
            Menu card = GameDriver.FocusMenu();
            Assert.IsType<ScoreCardScreen>(card);
            Assert.Equal(Enumerable.Range(10, 9).Select(h => h.ToString()), Texts(card, "_textParHole"));
            Assert.Equal(par.ToString(), GameDriver.Run(() => MenuTests.Field<GUIText>(card, "_textParTotal9").Text));
            GUIText[][] cells = GameDriver.Run(() => MenuTests.Field<GUIText[][]>(card, "_playerScoreCardScore"));
            Assert.Equal(Enumerable.Repeat("1", 9), GameDriver.Run(() => cells[0].Select(t => t.Text).ToArray()));
            Assert.Equal(new[] { "2" }.Concat(Enumerable.Repeat("1", 8)), GameDriver.Run(() => cells[1].Select(t => t.Text).ToArray()));
            Assert.Equal(new[] { "9", "10" }, Texts(card, "_playerScoreCardTotal").Take(2));
            Assert.Equal(new[] { "", "" }, Texts(card, "_playerScoreFront").Take(2));
            Assert.Equal(new[] { "9", "10" }, Texts(card, "_playerScoreBack").Take(2));
            Assert.Equal(new[] { "9", "10" }, Texts(card, "_playerScoreTotal").Take(2));
            Assert.Equal(new[] { (par - 9) + " Under", (par - 10) + " Under" }, Texts(card, "_playerScorePar").Take(2));

            GameDriver.Push(-1, 0);
            GameDriver.Press(Buttons.A);
            Assert.IsType<HoleStandingsScreen>(GameDriver.FocusMenu());
            GameDriver.Press(Buttons.A);
            Assert.IsType<SetupMainScreen>(GameDriver.FocusMenu());
            Assert.Null(GameManager.Instance);
        }
    }
}
