using System;
using System.Collections.Generic;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T3D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NsMinigolf;
using GarageGames.Torque.Platform;
using Xunit;
using Game = NsMinigolf.Game;

namespace Minigolf.Tests
{
    /// <summary>
    /// Sinking the ball on the tests' cup hole (Golden Hills hole 10, par 3, race par 30 s; twelve
    /// of the lightest putts stay short of its cup, a full putt runs in) and quick hole (hole 11,
    /// par 4; its cup starts 2 units ahead of the tee): the result told, the turns, the race clock,
    /// the ratings against par, the stroke and time limits.
    /// </summary>
    [Collection("Game")]
    public class CupTests
    {
        /// <summary>
        /// Shares of the swing meter: the lightest putt (the meter's least, 1.4 units on the green)
        /// and a full one.
        /// </summary>
        internal const float Light = 0f, Full = 1f;
        const int CupHole = 9, QuickHole = 10;

        static readonly string[] Good = { "Excellent!", "Awesome!", "Sweet!", "Outstanding!" };
        static readonly string[] OK = { "Good!", "Alright!", "Swell!", "Cool!" };
        static readonly string[] Bad = { "Fiddlesticks!", "Hoo Boy!", "Rats!" };

        /// <summary>
        /// The lines of the popup message on screen, read back from its letters' bitmaps.
        /// </summary>
        internal static string[] Popup()
        {
            Dictionary<string, char> spelled = new Dictionary<string, char>
            {
                ["ep"] = '!', ["period"] = '.', ["question"] = '?', ["colon"] = ':', ["minus"] = '-', ["comma"] = ',',
                ["doublequote"] = '"', ["equal"] = '=', ["plus"] = '+', ["quote"] = '\'', ["semicolon"] = ';',
            };
            return GameDriver.Run(() => MenuTests.Field<GUIBitmap[][]>(GameplayPopupMessage.Instance, "_characters").Select(line =>
                new string(line.Select(c =>
                {
                    if (c == null)
                        return ' ';
                    string name = c.Bitmap.Substring(c.Bitmap.LastIndexOf('\\') + 1);
                    return spelled.ContainsKey(name) ? spelled[name] : name[0];
                }).ToArray())).ToArray());
        }

        /// <summary>
        /// The current player putts: claims the pad, places the ball where it is on the first turn,
        /// swings with the given share of the meter, and the ball rolls. With raceClock, the race's
        /// clock is set to that time (ms) right after the swing.
        /// </summary>
        internal static BallModeComponent Putt(float share, int raceClock = -1)
        {
            GameDriver.WaitUntil(() => GameManager.Instance.GetCurrentBall().Components.FindComponent<BallModeComponent>().Mode is
                GolfBallMode.NeedControlMode or GolfBallMode.PositionMode or GolfBallMode.AimMode);
            BallModeComponent ball = GameDriver.Claim();
            if (GameDriver.Run(() => ball.Mode == GolfBallMode.PositionMode))
                GameDriver.Press(Buttons.A);
            GameDriver.WaitUntil(() => ball.Mode == GolfBallMode.AimMode);
            GameDriver.Putt(ball, share);
            if (raceClock >= 0)
                RaceClock(raceClock);
            GameDriver.WaitUntil(() => ball.Mode is GolfBallMode.RollingMode or GolfBallMode.InCupMode);
            return ball;
        }

        /// <summary>
        /// A putt that stays short: waits until it is over and the next turn is given.
        /// </summary>
        internal static void Miss()
        {
            BallModeComponent ball = Putt(Light);
            GameDriver.WaitUntil(() => ball.Mode != GolfBallMode.RollingMode);
        }

        /// <summary>
        /// Waits until the ball is in the cup and returns the message told; A then dismisses it.
        /// </summary>
        internal static string[] InCup(BallModeComponent ball)
        {
            GameDriver.WaitUntil(() => ball.Mode == GolfBallMode.InCupMode);
            string[] text = Popup();
            GameDriver.Press(Buttons.A);
            return text;
        }

        /// <summary>
        /// Waits until the hole is over: the trial's Buy screen shows over the standings.
        /// </summary>
        internal static void HoleEnded()
        {
            GameDriver.WaitUntil(() => Game.Instance.IsFocusMenu() && Game.Instance.GetFocusMenu() is DemoScreen);
        }

        /// <summary>
        /// Sets the engine's clock to a time of the running race, as if that long had passed since
        /// the race's first putt; the tests can't wait half a minute.
        /// </summary>
        static void RaceClock(int ms)
        {
            GameDriver.Run(() => typeof(TorqueEngineComponent).GetProperty("TorqueTime").SetValue(Game.Instance.Engine,
                MenuTests.Field<float>(GameManager.Instance, "_beginRaceTime") + ms));
        }

        [Fact]
        public void TheCupSinksABallTellsTheResultAndTheTurnGoesOnOrTellsAWrongPlayersBall()
        {
            BallModeComponent first = GameDriver.BeginHole(QuickHole, 2);
            GameDriver.Press(Buttons.A);
            GameDriver.WaitUntil(() => first.Mode == GolfBallMode.AimMode);
            // The first ball stops right in front of the second one.
            GameDriver.Run(() => first.AimX = (float)-Math.Atan2(0.5, 1.4));
            GameDriver.Putt(first, Light);
            GameDriver.WaitUntil(() => GameManager.Instance.CurrentBall == 1);
            BallModeComponent second = GameDriver.Claim();
            GameDriver.Press(Buttons.A);
            GameDriver.WaitUntil(() => second.Mode == GolfBallMode.AimMode);
            GameDriver.Run(() =>
            {
                Vector3 d = GameDriver.Physics(first).Position - GameDriver.Physics(second).Position;
                second.AimX = (float)-Math.Atan2(d.X, d.Y);
            });

            // The second player knocks the first player's ball into the cup.
            GameDriver.Putt(second, 0.3f);
            GameDriver.WaitUntil(() => first.Mode == GolfBallMode.InCupMode);
            Assert.Equal(new[] { "Ooopppss!!" }, Popup());
            Assert.False(GameDriver.Run(() => first.Owner.Components.FindComponent<T3DSceneComponent>().Visible));
            Assert.False(GameDriver.Run(() => MenuTests.Field<bool>(ViewModeComponent.Find(), "_cupView")));
            // Its player is done; the second player putts on.
            GameDriver.WaitUntil(() => second.Mode == GolfBallMode.AimMode, 20000);
            Assert.Equal(1, GameDriver.Run(() => GameManager.Instance.CurrentBall));

            GameDriver.Putt(second, 0.2f);
            GameDriver.WaitUntil(() => second.Mode == GolfBallMode.InCupMode);
            string[] text = Popup();
            Assert.Contains(text[0], Good);
            Assert.Equal("Eagle", text[1]);
            Assert.True(GameDriver.Run(() => MenuTests.Field<bool>(ViewModeComponent.Find(), "_cupView")));
            // The cup's bubbles and twirl come 300 ms later, at the cup trigger's centre.
            GameDriver.WaitUntil(() => TorqueObjectDatabase.Instance.FindObjects<TorqueObject>().Any(o =>
                o.Components.FindComponent<T3DParticleEffectComponent>() != null
                && o.Components.FindComponent<T3DSceneComponent>().Position == new Vector3(0.75f, 13, 0.2f)), 2000);

            GameDriver.Press(Buttons.A);
            HoleEnded();
            Assert.Equal(1, GameModeInfo.PlayerScore[0][QuickHole]);
            Assert.Equal(2, GameModeInfo.PlayerScore[1][QuickHole]);
            GameDriver.EndCourse();
        }

        [Fact]
        public void ARaceTimesThePlayerFromTheFirstPuttAndThePlayerPuttsUntilInTheCup()
        {
            BallModeComponent first = GameDriver.BeginHole(CupHole, 2, GameMode.Race);
            GameDriver.Press(Buttons.A);
            GameDriver.WaitUntil(() => first.Mode == GolfBallMode.AimMode);
            GameDriver.Frames(30);
            Assert.Equal(0, GameDriver.Score(0));

            Miss();
            // The same player putts again, the clock running.
            GameDriver.WaitUntil(() => first.Mode == GolfBallMode.AimMode);
            Assert.Equal(0, GameDriver.Run(() => GameManager.Instance.CurrentBall));
            (float clock, int score) before = GameDriver.Run(() => (Game.Instance.Engine.TorqueTime, GameDriver.Score(0)));
            GameDriver.Frames(30);
            (float clock, int score) after = GameDriver.Run(() => (Game.Instance.Engine.TorqueTime, GameDriver.Score(0)));
            Assert.True(before.score > 0);
            Assert.InRange(after.score - before.score, (int)(after.clock - before.clock) - 1, (int)(after.clock - before.clock) + 1);

            GameDriver.Putt(first, Full);
            GameDriver.WaitUntil(() => first.Mode == GolfBallMode.InCupMode);
            int time = GameDriver.Score(0);
            Assert.Equal(GameModeInfo.FormatScore(time - 30000, true), Popup()[1]);
            GameDriver.Frames(30);
            Assert.Equal(time, GameDriver.Score(0));

            // The next player's clock waits for their first putt.
            GameDriver.Press(Buttons.A);
            GameDriver.WaitUntil(() => GameManager.Instance.CurrentBall == 1);
            GameDriver.Claim();
            Assert.Equal(0, GameDriver.Score(1));
            GameDriver.EndCourse();
        }

        [Fact]
        public void StrokesAreRatedAgainstPar()
        {
            GameDriver.BeginHole(CupHole, 4);
            // 1 stroke; then 2, 3 and 4 strokes on the par 3.
            Assert.Equal(new[] { "Hole-In-One!!", "" }, InCup(Putt(Full)));
            Miss();
            Miss();
            Miss();
            string[] under = InCup(Putt(Full));
            Miss();
            Miss();
            string[] at = InCup(Putt(Full));
            Miss();
            string[] over = InCup(Putt(Full));
            HoleEnded();

            Assert.Contains(under[0], Good);
            Assert.Equal("Birdie", under[1]);
            Assert.Contains(at[0], OK);
            Assert.Equal("Par", at[1]);
            Assert.Contains(over[0], Bad);
            Assert.Equal("Bogey", over[1]);
            Assert.Equal(new[] { 1, 2, 3, 4 }, Enumerable.Range(0, 4).Select(p => GameModeInfo.PlayerScore[p][CupHole]));
            GameDriver.EndCourse();
        }

        [Fact]
        public void RaceTimesAreRatedAgainstPar()
        {
            GameDriver.BeginHole(CupHole, 4, GameMode.Race);
            // In on the first putt; then well under par, within 5% under par, and over par (30 s).
            string[] first = InCup(Putt(Full));
            Miss();
            string[] under = InCup(Putt(Full));
            Miss();
            string[] within = InCup(Putt(Full, 29000));
            Miss();
            string[] over = InCup(Putt(Full, 31000));
            HoleEnded();

            Assert.Equal("Hole-In-One!!", first[0]);
            Assert.Contains(under[0], Good);
            Assert.StartsWith("-2", under[1]);
            Assert.Contains(within[0], OK);
            Assert.StartsWith("-0.", within[1]);
            Assert.Contains(over[0], Bad);
            Assert.StartsWith("+1.", over[1]);
            GameDriver.EndCourse();
        }

        [Fact]
        public void TwelveStrokesOrTwoMinutesOfRaceEndAPlayersHole()
        {
            BallModeComponent ball = GameDriver.BeginHole(CupHole);
            for (int i = 0; i < 11; i++)
                Miss();
            ball = Putt(Light);
            GameDriver.WaitUntil(() => ball.Mode == GolfBallMode.InCupMode, 20000);
            Assert.Equal(new[] { "Max Strokes!", "+9" }, Popup());
            Assert.True(GameDriver.Run(() => GameDriver.Physics(ball).Position.Y) < 16.5f);
            GameDriver.Press(Buttons.A);
            HoleEnded();
            Assert.Equal(12, GameModeInfo.PlayerScore[0][CupHole]);

            ball = GameDriver.BeginHole(CupHole, 1, GameMode.Race);
            Miss();
            GameDriver.WaitUntil(() => ball.Mode == GolfBallMode.AimMode);
            RaceClock(120000);
            GameDriver.WaitUntil(() => ball.Mode == GolfBallMode.InCupMode);
            string[] text = Popup();
            Assert.Equal("Max Time!", text[0]);
            Assert.StartsWith("+1:30", text[1]);
            GameDriver.Press(Buttons.A);
            HoleEnded();
            Assert.InRange(GameModeInfo.PlayerScore[0][CupHole], 120000, 121000);
            GameDriver.EndCourse();
        }
    }
}
