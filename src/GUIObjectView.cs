using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.Core;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.RenderManager;
using GarageGames.Torque.Sim;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Materials;
using GarageGames.Torque.T3D;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Lighting;

namespace NsMinigolf
{
    /// <summary>
    /// GUI control that displays a 3D shape.
    /// </summary>
    public class GUIObjectView : GUISceneview
    {
        // control vars
        private string _shapeName;
        /// <summary>
        /// A skin set before ShapeName is cleared when ShapeName is assigned, so set SkinName after
        /// ShapeName.
        /// </summary>
        private string _skinName;
        private bool _useLight;
        private Vector3 _lightDirection;
        private Color _lightDiffuse;
        private Color _lightAmbient;
        private bool _autoSize;

        // scaling vars
        private float _heightScale;
        /// <summary>
        /// Camera distance used when auto-sizing is off. It is set through Distance and read by
        /// _positionShape.
        /// </summary>
        private float _height;
        
        // rotation vars
        private float _rotateRate;
        private float _yawOffset;
        private float _pitchOffset;
        
        // contained datablock objects
        private TorqueObject _shape;
        /// <summary>
        /// Bounding box size and center of the loaded shape, cached for fitting the camera and
        /// centering the model.
        /// </summary>
        private Vector3 _shapeExtent;
        private Vector3 _shapeOffset;
        private T3DSceneComponent _sceneComponent;
        private SkinComponent _skinComponent;
        
        // for rotation event
        private int      _rotateSchId;
        /// <summary>
        /// Seconds of spin at the current rate. It advances a fixed 25 ms per rotation tick, not by
        /// measured time.
        /// </summary>
        private float    _timer;

        private T3DLightComponent _lightComponent;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public GUIObjectView()
            : base()
        {
            // default camera
            Camera = new GUICamera();
            (Camera as GUICamera).SetSceneGraph(Game.Instance.BaseSceneGraph);
            
            // default lighting
            _useLight = true;
            // Normalized here because the value goes to the light unchanged. A vector set through
            // LightDirection is not normalized.
            _lightDirection = Vector3.Normalize(new Vector3(-0.4f, 1.0f, -1.0f));
            _lightDiffuse = new Color(0.7f, 0.7f, 0.7f);
            _lightAmbient = new Color(0.4f, 0.4f, 0.4f);
            
            // default auto-sizing
            _autoSize = true;
            _heightScale = 1.0f;
            
            // default rotation
            _rotateRate = 0.0f;
            _yawOffset = 0.0f;
            _pitchOffset = 0.0f;
            _timer = 0.0f;
            _rotateSchId = -1;
        }

        /// <summary>
        /// Called when the control sleeps. It drops the shape from the object database and cancels
        /// the queued rotation tick, so nothing updates a control that is no longer shown.
        /// </summary>
        protected override void _OnSleep()
        {
            base._OnSleep();

            // destroy objects
            if (_shape != null)
                _destroyShape();
            
            // kill rotation process
            if (_rotateSchId != -1)
                Game.Instance.Engine.RealTimeSchedule.Remove(_rotateSchId);
            _rotateSchId = -1;
        }

        #region Properties

        /// <summary>
        /// File name of the shape to display.
        /// </summary>
        public string ShapeName
        {
            get { return _shapeName; }

            set
            {
                // The name and skin are stored before the rebuild because _rebuildShape reads both
                // fields.
                _shapeName = value;
                _skinName = null;
                _rebuildShape();
            }
        }

        /// <summary>
        /// Name of the skin to use for display.
        /// </summary>
        public string SkinName
        {
            get { return _skinName; }

            set
            {
                _skinName = value;
                _reskinShape();
            }
        }

        /// <summary>
        /// Diffuse lighting color.
        /// </summary>
        public Color LightDiffuse
        {
            get { return _lightDiffuse; }

            set
            {
                _lightDiffuse = value;
                _updateLight();
            }
        }

        /// <summary>
        /// Ambient lighting color.
        /// </summary>
        public Color LightAmbient
        {
            get { return _lightAmbient; }

            set
            {
                _lightAmbient = value;
                _updateLight();
            }
        }

        /// <summary>
        /// Direction of lighting.
        /// </summary>
        public Vector3 LightDirection
        {
            get { return _lightDirection; }

            // No normalization here; callers must pass a unit vector if the shader expects one.
            set
            {
                _lightDirection = value;
                _updateLight();
            }
        }

        /// <summary>
        /// True if the camera distance is determined by the size of
        /// the control.
        /// </summary>
        public bool UseAutoDistance
        {
            get { return _autoSize; }

            set
            {
                _autoSize = value;
                _positionShape();
            }
        }

        /// <summary>
        /// Fixed distance of the camera from the center of the shape.
        /// Turns off auto-distance.
        /// </summary>
        public float Distance
        {
            get { return _height; }

            set
            {
                _height = value;
                _autoSize = false;
                _positionShape();
            }
        }

        /// <summary>
        /// Scale of the automatically calculated camera distance.
        /// Turns on auto-distance.
        /// </summary>
        public float DistanceScale
        {
            get { return _heightScale; }

            set
            {
                _heightScale = value;
                _autoSize = true;
                _positionShape();
            }
        }

        /// <summary>
        /// Rate of shape spin in radians / second.
        /// </summary>
        public float RotateRate
        {
            get { return _rotateRate; }

            // The angle turned so far is folded into _yawOffset and the timer is reset, so
            // changing speed keeps the shape where it is. Example: rate 2 for 1.5 s adds 3 radians
            // of yaw.
            set
            {
                _yawOffset += _rotateRate * _timer;
                _rotateRate = value;
                _timer = 0.0f;
                _updateRotation();
            }
        }

        /// <summary>
        /// Yaw offset.
        /// </summary>
        public float YawOffset
        {
            get { return _yawOffset; }

            set
            {
                _yawOffset = value;
                _updateRotation();
            }
        }

        /// <summary>
        /// Pitch offset.
        /// </summary>
        public float PitchOffset
        {
            get { return _pitchOffset; }

            set
            {
                _pitchOffset = value;
                _updateRotation();
            }
        }

        #endregion

        #region GUIControl Overrides

        /// <summary>
        /// Set the position and dimensions of this control
        /// </summary>
        /// <param name="newPosition">New position of control</param>
        /// <param name="newSize">New size of control</param>
        public override void SetBounds(Vector2 newPosition, Vector2 newSize)
        {
            // check the base first
            base.SetBounds(newPosition, newSize);
            
            // position the shape to fit the control
            _positionShape();
        }

        /// <summary>
        /// OnAddToFolder override: position the shape.
        /// </summary>
        public override void OnAddToFolder()
        {
            base.OnAddToFolder();
            _positionShape();
        }

        /// <summary>
        /// OnRemoveFromFolder override: position the shape.
        /// </summary>
        public override void OnRemoveFromFolder()
        {
            base.OnRemoveFromFolder();
            _positionShape();
        }

        /// <summary>
        /// Render process override.
        /// </summary>
        /// <param name="offset">Vector to offset render</param>
        /// <param name="updateRect">Clip rectangle for rendering</param>
        public override void OnRender(Vector2 offset, GarageGames.Torque.MathUtil.RectangleF updateRect)
        {
            // if we're rendering a 3D shape, temporarily activate the lights
            if (_useLight && _lightComponent != null)
                Camera.SceneGraph.AddLight(_lightComponent.LightList[0]);
            
            // render as usual
            base.OnRender(offset, updateRect);
            
            // turn lights back off
            if (_useLight && _lightComponent != null)
                Camera.SceneGraph.RemoveLight(_lightComponent.LightList[0]);
        }
        #endregion

        #region Object Replication

        /// <summary>
        /// Object Event: process the continuous rotation.
        /// </summary>
        /// <param name="obj">Schedule object</param>
        /// <param name="args">Schedule arguments</param>
        protected void _processRotate(object obj, ScheduledEventArguments args)
        {
            _rotateSchId = -1;

            // apply the current offset
            if (_rotateRate != 0.0f)
                _timer += 25.0f / 1000.0f;
            _updateRotation();
        }

        /// <summary>
        /// Updates the rotation of the shape.
        /// </summary>
        protected void _updateRotation()
        {
            // bail if no shape
            if (_sceneComponent == null)
                return;

            float yaw = _rotateRate * _timer + _yawOffset;
            // The spin goes into the roll argument because the shape's up axis is not the one
            // CreateFromYawPitchRoll treats as yaw.
            _sceneComponent.Rotation = Quaternion.CreateFromYawPitchRoll(0.0f, _pitchOffset, yaw);
            
            // schedule the continuous animation (only while rotateRate != 0)
            if (_rotateSchId == -1 && _rotateRate != 0.0f)
                _rotateSchId = Game.Instance.Engine.RealTimeSchedule.Schedule(25, _processRotate);
        }

        /// <summary>
        /// Destroy the shape and all datablock components.
        /// </summary>
        protected void _destroyShape()
        {
            if (_shape == null)
                return;
            
            TorqueObjectDatabase.Instance.Unregister(_shape);
            _shape = null;
        }

        /// <summary>
        /// Destroy and recreate the object.
        /// </summary>
        protected void _rebuildShape()
        {
            // first kill the old shape and all components
            if (_shape != null)
                _destroyShape();
            
            // bail if no name
            if (_shapeName == null || _shapeName.Length == 0)
                return;
            
            // create the object
            _shape = new TorqueObject();
            // The object name, scene group and light group all come from the control's Name. This
            // ties the three components together, so two controls with the same Name share groups.
            string shapeName = Name + "_Shape";
            _shape.Name = shapeName;

            // add scene component
            _sceneComponent = new T3DSceneComponent();
            _sceneComponent.SceneGroup = shapeName;
            _shape.Components.AddComponent(_sceneComponent);
            
            // add render component
            T3DTSRenderComponent rend = new T3DTSRenderComponent();
            rend.SceneGroupName = shapeName;
            rend.ShapeName = _shapeName;
            _shape.Components.AddComponent(rend);
            
            // save the bounds of the new shape
            _shapeExtent = rend.Shape.Bounds.Max - rend.Shape.Bounds.Min;
            _shapeOffset = rend.Shape.Bounds.Center;
            
            // add skin component
            _skinComponent = new SkinComponent();
            if (_skinName != null && _skinName.Length != 0)
                _skinComponent.SetSkin(_skinName);
            _shape.Components.AddComponent(_skinComponent);

            // add light component
            _lightComponent = new T3DLightComponent();
            DirectionalLight light = new DirectionalLight();
            light.ConstantAttenuation = 1.0f;
            _lightComponent.LightList.Add(light);
            _lightComponent.SceneGroupName = shapeName;
            _shape.Components.AddComponent(_lightComponent);
            
            // The light is positioned and set up before Register so it starts with the right
            // values.
            _positionShape();
            _updateLight();

            TorqueObjectDatabase.Instance.Register(_shape);
            // The light is taken out of the shared scene graph after registering. OnRender adds it
            // back only while this control draws.
            Camera.SceneGraph.RemoveLight(light);
        }

        /// <summary>
        /// Change the shape's skin.
        /// </summary>
        protected void _reskinShape()
        {
            // bail if no object
            if (_shape == null || _skinComponent == null)
                return;
            
            // bail if reset
            if (_skinName == null || _skinName.Length == 0)
                return;
            
            _skinComponent.SetSkin(_skinName);
        }

        /// <summary>
        /// Position the object to fill the view.
        /// </summary>
        protected void _positionShape()
        {
            // bail if no shape
            if (_shape == null || _sceneComponent == null)
                return;

            // determine the screen center of the sceneview
            Vector2 screenPos = new Vector2(0.0f, 0.0f);
            GUIControl ptr = this;
            // Adds up the positions of the parent controls to get this control's absolute screen
            // position. The scene uses screen coordinates as its X/Z plane.
            while (ptr != null)
            {
                screenPos += ptr.Position;
                ptr = ptr.Folder as GUIControl;
            }
            Vector2 center = screenPos + Size * 0.5f;
            
            // put the object at the center with its own center there
            _sceneComponent.Position = new Vector3(center.X, 0.0f, center.Y) - _shapeOffset;
            
            // refresh object rotation
            _updateRotation();
            
            // position the camera so that the object will just barely fit in the center of the sceneview
            float tanHalfFOV = (float)Math.Tan(0.5f * (Camera as GUICamera).FOV);
            float dist;
            if (!_autoSize)
                dist = (_height * 0.5f * (float)Math.Sqrt(2.0)) / tanHalfFOV;
            else
            {
                // This divides by zero when the control has zero height, so auto-size needs a
                // non-zero Size.Y.
                float aspectRatio = Size.X / Size.Y;
                float distX = _shapeExtent.X / tanHalfFOV;
                float distY = aspectRatio * (_shapeExtent.Y / tanHalfFOV);
                // The larger of the two distances is used so both width and height fit. Example:
                // extent 2x1, aspect 2, tan 1 gives distX 2 and distY 2, so dist = 2 * 0.5 * 1.414
                // = 1.414 before the scale.
                dist = Math.Max(distX, distY) * 0.5f * (float)Math.Sqrt(2.0) * _heightScale;
            }
            
            // install the result
            (Camera as GUICamera).SetBounds(center, dist);
        }

        /// <summary>
        /// Update the parameters of the light.
        /// </summary>
        protected void _updateLight()
        {
            // bail if no light yet; _rebuildShape applies the values when it makes one
            if (_lightComponent == null)
                return;

            (_lightComponent.LightList[0] as DirectionalLight).Direction = _lightDirection;
            (_lightComponent.LightList[0] as DirectionalLight).DiffuseColor = _lightDiffuse.ToVector3();
            (_lightComponent.LightList[0] as DirectionalLight).AmbientColor = _lightAmbient.ToVector3();
        }
        #endregion
    }
}
