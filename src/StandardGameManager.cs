using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using Microsoft.Xna.Framework;

namespace NsMinigolf
{
    /// <summary>
    /// This class controls game flow of play (who has the turn, enter cup
    /// sequences, etc.)
    /// </summary>
    public class StandardGameManager : GameManager
    {
        /// <summary>
        /// Called when a ball goes OOB.
        /// </summary>
        /// <param name="ball">The ball object that has gone OOB.</param>
        /// <param name="contact">Normal at the point the OOB was detected.
        ///   Not relevant on this game.</param>
        public override void OnOOB(TorqueObject ball, SpherePhysicsContact contact)
        {
            // Standard rules (increments stroke count and respawns ball).
            base.OnOOB(ball, contact);

            // The penalty stroke goes only to the ball whose turn it is; other balls going out of
            // bounds keep their count.
            if (ball == GetCurrentBall())
            {
                // This stroke is added on top of whatever the base call already did, and the
                // display is refreshed right after so it matches the stored score.
                _playerScore[_currentBall]++;
                
                _gameplayScreen.SetPlayerScore(_currentBall, _playerScore[_currentBall]);
            }
        }

        /// <summary>
        /// Returns the maximum number of strokes allowed before a ball must be taken out of play.
        /// </summary>
        /// <returns>The maximum number of strokes.</returns>
        protected override int _GetMaxScore()
        {
            return sMaxStrokes;
        }

        /// <summary>
        /// Calculates the enter cup status and associated text (when the ball drops in the hole).
        /// </summary>
        /// <param name="enterCupStatus">[out] Enter cup status (good, bad, ok).</param>
        /// <param name="enterCupText">[out] The text to be displayed.</param>
        protected override void _CalculateEnterCupInformation(out EnterCupEnum enterCupStatus, out string enterCupText)
        {
            int actualScore = _playerScore[_currentBall];
            int parScore = GameModeInfo.GetCurrentHolePar();
            int diff = actualScore - parScore;
            
            // A single stroke counts as a hole-in-one whatever the par, so this is tested before
            // the par comparison; its text is left empty.
            if (actualScore == 1)
            {
                enterCupStatus = EnterCupEnum.HoleInOne;
                enterCupText = "";
            }
            else
            {
                if (diff > 0)
                    enterCupStatus = EnterCupEnum.Bad;
                else if (diff == 0)
                    enterCupStatus = EnterCupEnum.OK;
                else
                    enterCupStatus = EnterCupEnum.Good;
                
                // The par text table is indexed by diff + 3, so it covers only -3..+3 (seven
                // entries, index 0..6); anything outside prints the raw number, e.g. diff 5 gives
                // "+5", diff -4 gives "-4".
                if (diff < -3)
                    enterCupText = diff.ToString();
                else if (diff > 3)
                    enterCupText = "+" + diff;
                else
                    enterCupText = sParText[diff + 3];
            }
        }

        /// <summary>
        /// Plays sounds based on what happens when the ball enters the cup.
        /// </summary>
        /// <param name="obj">-not used-</param>
        /// <param name="args">Parameters, indicating enterCupStatus.</param>
        protected override void _PlayEnterCupSounds(object obj, ScheduledEventArguments args)
        {
            EnterCupEnum statusToUse = (EnterCupEnum)args.DataToSend;
            bool alreadyPlayedSound = false;
            if (statusToUse == EnterCupEnum.Bad)
            {
                int actualScore = _playerScore[_currentBall];
                int parScore = GameModeInfo.GetCurrentHolePar();
                // Only scores at least three over par get the tuba, e.g. par 3 needs 6 or more; a
                // Bad of one or two over falls through to the base sounds.
                if (actualScore > parScore + 2)
                {
                    Game.Instance.Play2DSound("Tuba Over Par");
                    alreadyPlayedSound = true;
                }
            }

            // The base sounds play only when the tuba did not, so two sounds never overlap.
            if (!alreadyPlayedSound)
                base._PlayEnterCupSounds(obj, args);
        }

        /// <summary>
        /// Called when the player has exceeded the max # of strokes
        /// </summary>
        protected override void _OnMaxStrokes()
        {
            // Difference from par is a whole number, so the cast to int loses nothing; e.g. 8
            // strokes on par 3 formats +5.
            float differenceFromParScrore =
                _playerScore[_currentBall] - GameModeInfo.GetCurrentHolePar();
            string strMaxStrokesMessage = 
                GameModeInfo.FormatScore((int)differenceFromParScrore, true);

            GameplayPopupMessage.Display(new string[] { "Max Strokes!", strMaxStrokesMessage },
                        PopupAppearance.FromCorners, 0.8f, PopupShow.BlackOutBackground, 2.0f, 0.8f);

            // Assumes the current ball carries a BallModeComponent; without one the next call
            // fails.
            BallModeComponent bmcComponent = GetCurrentBall().Components.FindComponent<BallModeComponent>();
            bmcComponent.OnMaxStrokes();
        }

        /// <summary>
        /// Called when the ball enters the cup.
        /// </summary>
        protected override void _OnEnterCup()
        {
        }

        /// <summary>
        /// Called when a player putts the ball.
        /// </summary>
        protected override void _OnBeginPutt()
        {
            // The stroke is counted when the putt begins, so the score already includes it while
            // the ball is moving.
            _playerScore[_currentBall]++;
            _gameplayScreen.SetPlayerScore(_currentBall, _playerScore[_currentBall]);
        }

        /// <summary>
        /// Called after a player's shot has completed.
        /// </summary>
        /// <param name="obj">-not used-</param>
        /// <param name="args">-not used-</param>
        protected override void _OnEndPutt(object obj, ScheduledEventArguments args)
        {
            // Advance to the next player.
            _AdvanceToNext();
        }
    }
}
