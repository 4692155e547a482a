/*
 * Names six camera view modes: putting, rolling with or without a free camera, overview, fixed and
 * flyby.
 */
using GarageGames.Torque.Sim;
using GarageGames.Torque.Core;
using GarageGames.Torque.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.T3D;
namespace NsMinigolf
{
    public enum CameraViewMode
    {
        PuttViewMode,
        RollingViewMode,
        RollingFreeCamViewMode,
        OverviewMode,
        FixedViewMode,
        FlybyViewMode
    }
}
