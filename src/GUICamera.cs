/*
 * A GUI camera that keeps a center, a height and a field of view, and rebuilds its transform each
 * time the center or height changes, or the FOV is set. The transform holds only a translation,
 * with no rotation. SetSceneGraph points the given graph's Camera back at this object.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.GFX;
using GarageGames.Torque.GUI;
using GarageGames.Torque.XNA;

namespace NsMinigolf
{
    /// <summary>
    /// This is a GUI camera which isn't controlled by networking.
    /// </summary>
    public class GUICamera:ISceneCamera
    {
        protected float _fov;
        protected float _farDistance;
        protected BaseSceneGraph _sceneGraph;
        protected Vector2 _center;
        protected float _height;
        protected Matrix _transform;
        protected int _worldViewIndex = 0;

        public GUICamera()
        {
            // Pi/4 divided by 3 is pi/12 radians, or 15 degrees.
            _fov = MathHelper.PiOver4 / 3.0f;
            _farDistance = 1000.0f;
            _transform = Matrix.Identity;
            _center = new Vector2(0.0f, 0.0f);
            _height = 2.0f;
            // With these defaults the transform becomes a translation to (0, -2, 0).
            _recalculateTransform();
        }
	
        public float FOV 
        { 
            get 
            { 
                return _fov; 
            }
            set 
            { 
                _fov = value; 
                _recalculateTransform();
            }
        }
        public float FarDistance
        {
            get 
            {
                return _farDistance;
            }
        }
        public BaseSceneGraph SceneGraph 
        {
            get 
            {
                return _sceneGraph;
            }
        }
        public Matrix Transform 
        {
            get 
            {
                return _transform;
            }
        }
        public int WorldViewIndex 
        {
            get 
            {
                return _worldViewIndex;
            }
        }
        public Vector2 Center
        {
            get
            {
                return _center;
            }
            set
            {
                _center = value;
                _recalculateTransform();
            }
        }
        public float Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
                _recalculateTransform();
            }
        }
        public bool SetSceneGraph( BaseSceneGraph sceneGraph )
        {
            _sceneGraph = sceneGraph;
            // A null graph is accepted and only clears the reference here; the previously set
            // graph keeps this camera as its Camera. The method returns true in every case.
            if (_sceneGraph != null)
                _sceneGraph.Camera = this;
            return true;
        }
        /// <summary>
        /// Set the center position and height of the camera.
        /// </summary>
        public void SetBounds(Vector2 center, float height)
        {
            // Both fields are set first so the transform is rebuilt once, not once per property
            // setter.
            _center = center;
            _height = height;
            _recalculateTransform();
        }

        protected void _recalculateTransform()
        {
            // Height maps to negative Y and center.Y maps to Z. For example, center (3, 4) and
            // height 10 give a translation of (3, -10, 4).
            Vector3 cameraPosition = new Vector3(_center.X, -_height, _center.Y);

            // Resetting to identity first leaves a pure translation; FOV and far distance do not
            // enter this matrix.
            _transform = Matrix.Identity;
            _transform.Translation = cameraPosition;
        }
    }
}
