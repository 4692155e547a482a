/*
 * Times each hole as a race that starts with the first putt. _OnBeginPutt starts the clock, and
 * ProcessTick then calls _UpdateRace every tick while _isRacing, writing the elapsed time into the
 * current ball's score and onto the gameplay screen. _UpdateRace hands over to _OnMaxStrokes once
 * that time reaches _GetMaxScore. Both entering the cup and running out of time go through
 * _EndRace, which clears _isRacing before one last update so the final time is recorded without
 * the max-time check firing again.
 */
using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Materials;
using Microsoft.Xna.Framework;

namespace NsMinigolf
{
    /// <summary>
    /// Race mode: the score is the milliseconds since the first putt, not a stroke count, and the
    /// hole ends when that time reaches sMaxTime.
    /// </summary>
    public class RaceGameManager : GameManager
    {
        /// <summary>
        /// Engine time when the race began; set back to -1 once the race ends.
        /// </summary>
        protected float _beginRaceTime;
        protected bool _isRacing;
        /// <summary>
        /// True only for the putt that started the race, so a ball that drops on that putt counts
        /// as a hole in one.
        /// </summary>
        protected bool _wasFirstPutt;

        public override void ProcessTick(GarageGames.Torque.Sim.Move move, float timeStep)
        {
            base.ProcessTick(move, timeStep);
            
            // Stop if the base tick left this object deleted.
            if (_isDeleted) return;
            
            // if racing, update the timer
            if (!_isRacing)
                return;

            _UpdateRace();
        }

        protected override int _GetMaxScore()
        {
            return sMaxTime;
        }
        
        /// <summary>
        /// Here _playerScore holds elapsed milliseconds, so relativeStrokes is milliseconds over or
        /// under par, not strokes.
        /// </summary>
        protected override void _CalculateEnterCupInformation(out EnterCupEnum enterCupStatus, out string enterCupText)
        {
            int strokes = _playerScore[_currentBall];
            int par = GameModeInfo.GetCurrentHolePar();
            int relativeStrokes = strokes - par; // how bad?
            if (_wasFirstPutt)
            {
                // always give the hole in 1 message
                enterCupStatus = EnterCupEnum.HoleInOne;
            }
            else if (relativeStrokes > 0)
            {
                enterCupStatus = EnterCupEnum.Bad;
            }
            else if (20 * relativeStrokes + par > 0)
            {
                enterCupStatus = EnterCupEnum.OK;
            }
            else
            {
                enterCupStatus = EnterCupEnum.Good;
            }

            enterCupText = GameModeInfo.FormatScore(relativeStrokes, true);
        }

        protected override void _OnMaxStrokes()
        {
            _EndRace();
            
            //Convert the time to a score
            float score = (float)Math.Floor(_playerScore[_currentBall] / 10f) * 10f;
            float relScore = score - GameModeInfo.GetCurrentHolePar();
            string message = GameModeInfo.FormatScore((int)relScore, true);
            
            GameplayPopupMessage.Display(new String[] { "Max Time!", message },
                    PopupAppearance.FromCorners, 0.8f, PopupShow.Timer, 2.0f, 0.8f);
            BallModeComponent ballModeComponent = GetCurrentBall().Components.FindComponent<BallModeComponent>();
            ballModeComponent.OnMaxStrokes();
        }

        protected override void _OnEnterCup()
        {
            _EndRace();
        }

        protected override void _OnBeginPutt()
        {
            _wasFirstPutt = !_isRacing;
            if (!_isRacing)
                _BeginRace();
        }
        
        protected override void _OnEndPutt(object obj, ScheduledEventArguments args)
        {
            BallModeComponent ballModeComponent = _ballList[_currentBall].Components.FindComponent<BallModeComponent>();
            // A ball in the cup or out of putts moves play on; otherwise the putt camera returns
            // and the same ball takes another turn while the clock keeps running.
            if (ballModeComponent.Mode == GolfBallMode.InCupMode
                || ballModeComponent.Mode == GolfBallMode.MaxPuttsMode)
            {
                _AdvanceToNext();
            }
            else
            {
                ViewModeComponent viewModeComponent = ViewModeComponent.Find();
                if (viewModeComponent != null)
                {
                    viewModeComponent.SetViewMode(CameraViewMode.PuttViewMode);
                }
                ballModeComponent.BeginTurn();
            }
        }
        
        protected void _BeginRace()
        {
            _beginRaceTime = Game.Instance.Engine.TorqueTime;
            _isRacing = true;
            // The score restarts at zero and is shown at once, before the first tick updates it.
            _playerScore[_currentBall] = 0;
            _gameplayScreen.SetPlayerScore(_currentBall, _playerScore[_currentBall]);
        }
        
        protected void _UpdateRace()
        {
            // Casting truncates to whole milliseconds of the engine's clock.
            _playerScore[_currentBall] = (int)(Game.Instance.Engine.TorqueTime - _beginRaceTime);
            _gameplayScreen.SetPlayerScore(_currentBall, _playerScore[_currentBall]);
            BallModeComponent ballModeComponent = GetCurrentBall().Components.FindComponent<BallModeComponent>();
            //Check if the max time has been reached
            if (_isRacing
                && ballModeComponent.Mode != GolfBallMode.InCupMode
                && _playerScore[_currentBall] >= _GetMaxScore()) 
            {
                Game.Instance.Play2DSound("Tuba Over Par");
                Game.Instance.Play2DSound("Crowd Groan");
                _OnMaxStrokes();
            }
        }
        
        protected void _EndRace()
        {
            // Must be cleared before _UpdateRace runs, or the final update could call
            // _OnMaxStrokes again, and that method itself calls _EndRace.
            _isRacing = false;
            _UpdateRace();
            _beginRaceTime = -1;
        }

    }
}
