using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;

namespace NsMinigolf
{
    /// <summary>
    /// The camera controller of a hole.
    /// </summary>
    public class ViewModeComponent : TorqueComponent
    {
        protected static ViewModeComponent _instance;

        public CameraViewMode ViewMode { get; protected set; }
        public int CameraDistanceIndex { get; set; }

        public static ViewModeComponent Find()
        {
            return _instance;
        }

        public void SetViewMode(CameraViewMode mode)
        {
            ViewMode = mode;
        }

        public void SetCupView()
        {
        }

        public void SetGolfBall(int ball)
        {
        }

        public void PrimeView(int view, bool primed)
        {
        }

        public bool IsPrimed(int view)
        {
            return false;
        }

        public void SetFixedView(int view, bool hold)
        {
        }

        public void ForceFixedView(int view, bool hold)
        {
        }
    }
}
