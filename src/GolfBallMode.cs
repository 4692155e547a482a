using GarageGames.Torque.Sim;
using GarageGames.Torque.Util;
using GarageGames.Torque.Core;
using Microsoft.Xna.Framework;
using GarageGames.Torque.XNA;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.T3D;

namespace NsMinigolf
{
    /// <summary>
    /// Modes the golf ball may be in during gameplay. Inactive means not active,
    /// NeedControl means waiting on a manual start (physics engine workaround),
    /// Camera means adjusting the camera, Waiting means waiting for users to get ready,
    /// Position means adjusting teh ball's position, Aim means selecting direction,
    /// Backswing means winding up to shoot, Swing means waiting on physics engine to
    /// have the command be issued, and Rolling means ball is in rolling phase.
    /// </summary>
    public enum GolfBallMode
    {
        /// <summary>
        /// Declaration order follows the turn from setup to finish; members past RollingMode cover
        /// a ball that has sunk or run out of putts.
        /// </summary>
        InactiveMode,
        NeedControlMode,
        CameraMode,
        WaitingMode,
        PositionMode,
        AimMode,
        BackswingMode,
        SwingMode,
        RollingMode,
        InCupMode,
        MaxPuttsMode
    }
}
