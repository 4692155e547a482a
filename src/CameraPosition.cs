/*
 * Holds one camera offset as forward, side and up distances with an isChecked flag; the
 * constructor copies the three distances and starts the flag false.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.RenderManager;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace NsMinigolf {
    internal struct CameraPosition {
        public bool isChecked;
        public float forward;
        public float side;
        public float up;
        public CameraPosition(float forward_, float side_, float up_) {
            // A new position always begins unchecked.
            isChecked = false;
            forward = forward_;
            side = side_;
            up = up_;
        }
    }
}
