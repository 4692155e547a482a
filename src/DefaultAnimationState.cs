/*
 * Animation state whose only behaviour is to report the name "Default" each time it runs.
 */
using GarageGames.Torque.T3D;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Materials;
using GarageGames.Torque.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.RenderManager;
using GarageGames.Torque.Util;
using GarageGames.Torque.T2D;

namespace NsMinigolf
{
    internal class DefaultAnimationState : AnimationState
    {
        /// <summary>
        /// Ignores obj and has no side effects, so every call returns the same string.
        /// </summary>
        public override string Execute( IFSMObject obj)
        {
            return "Default";
        }
    }
}
