/*
 * Attaches a separate putter model to an owning object and places it relative to that object's
 * scene group. On registration it finds the owner's scene component by SceneGroupName, builds a
 * new TorqueObject named after that group with its own scene and shape render components,
 * registers it for cleanup and positions it. The Offset, Rotation and Visible setters store their
 * value and, once the putter object exists, push the change to its scene component. The pose is
 * the owner's position plus the offset, with the offset turned by the same rotation applied to the
 * model.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GarageGames.Torque.XNA;
using GarageGames.Torque.Core;
using GarageGames.Torque.T3D;
using GarageGames.Torque.MathUtil;

namespace NsMinigolf
{
    class PutterComponent : TorqueComponent
    {
        protected string _putterShapeName;
        protected Vector3 _putterOffset;
        protected float _putterRotation;
        /// <summary>
        /// Starts false, so the putter is created hidden until Visible is set.
        /// </summary>
        protected bool _putterVisible = false;
        protected TorqueObject _putterObject;

        protected string _sceneGroupName;
        protected T3DSceneComponent _sceneGroup;
        protected TorqueObject _sceneObject;

        public string SceneGroupName
        {
            get
            {
                return _sceneGroupName;
            }
            set
            {
                // Null is stored as an empty string, so the lookup in _OnRegister always receives
                // a non-null group name.
                if (value == null)
                {
                    _sceneGroupName = string.Empty;
                    return;
                }
                _sceneGroupName = value;
            }
        }

        public T3DSceneComponent SceneGroup
        {
            get
            {
                return _sceneGroup;
            }
        }

        public string ShapeName
        {
            get
            {
                return _putterShapeName;
            }
            set
            {
                _putterShapeName = value;
            }
        }

        public Vector3 Offset
        {
            get
            {
                return _putterOffset;
            }
            set
            {
                // Offset and Rotation both go through _SetPutterTransform, which stores both
                // values and moves the putter if it exists.
                _SetPutterTransform(value, _putterRotation);
            }
        }

        public float Rotation
        {
            get
            {
                return _putterRotation;
            }
            set
            {
                _SetPutterTransform(_putterOffset, value);
            }
        }

        public bool Visible
        {
            get
            {
                return _putterVisible;
            }
            set
            {
                _SetPutterVisible(value);
            }
        }

        public override void CopyTo(TorqueComponent dstComponent_)
        {
            base.CopyTo(dstComponent_);

            PutterComponent copy = (PutterComponent)dstComponent_;
            copy.ShapeName = ShapeName;
            // These go through the setters; on a copy with no putter object yet they only store
            // the values until it registers.
            copy.Offset = Offset;
            copy.Rotation = Rotation;
            copy.Visible = Visible;
            copy.SceneGroupName = SceneGroupName;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            // Cleared first so that a registration which fails early leaves no old putter for the
            // setters to move.
            _putterObject = null;

            if (!base._OnRegister(owner))
                return false;

            // Without a shape name there is nothing to draw, and registration fails.
            if (_putterShapeName == null || _putterShapeName.Length == 0)
                return false;

            _sceneObject = Owner;
            // The owner's scene component for the configured group supplies the base position for
            // the putter and the name it is built from.
            var sceneGroup = Owner.Components.GetInterface<TorqueInterfaceWrap<T3DSceneComponent>>("sceneComponent", _sceneGroupName);
            _sceneGroup = sceneGroup.Wrap;

            // Create the putter
            _putterObject = new TorqueObject();
            // The putter's object and its scene group are both named "Putter_" plus the owner's
            // group name, and the render component binds to that same group.
            _putterObject.Name = "Putter_" + _sceneGroup.Name;

            T3DSceneComponent putterSceneComp = new T3DSceneComponent();
            putterSceneComp.SceneGroup = "Putter_" + _sceneGroup.Name;
            putterSceneComp.Visible = _putterVisible;
            _putterObject.Components.AddComponent(putterSceneComp);

            T3DTSRenderComponent putterRenderComp = new T3DTSRenderComponent();
            putterRenderComp.ShapeName = _putterShapeName;
            putterRenderComp.SceneGroupName = "Putter_" + _sceneGroup.Name;
            _putterObject.Components.AddComponent(putterRenderComp);

            // Registration fails if the game does not accept the putter for cleanup.
            if (!Game.Instance.RegisterCleanup(_putterObject))
                return false;

            // Applies the stored offset and rotation now that there is an object to move.
            _SetPutterTransform(_putterOffset, _putterRotation);

            return true;
        }

        protected void _SetPutterVisible(bool visible)
        {
            // An unchanged visibility does nothing, which also skips repositioning.
            if (_putterVisible == visible)
                return;
            _putterVisible = visible;

            if (_putterObject == null)
                return;

            T3DSceneComponent sceneComp = _putterObject.Components.FindComponent<T3DSceneComponent>();
            sceneComp.Visible = visible;
            // Showing the putter repositions it, picking up any movement of the owner since it was
            // last placed.
            if (visible)
                _SetPutterTransform(_putterOffset, _putterRotation);
        }

        protected void _SetPutterTransform(Vector3 offset, float rotation)
        {
            _putterOffset = offset;
            _putterRotation = rotation;

            if (_putterObject == null)
                return;

            // The turn about +Z is about pi plus _putterRotation, so a rotation of 0 still turns
            // the putter roughly half a turn.
            Quaternion quat = Quaternion.CreateFromAxisAngle(new Vector3(0.0f, 0.0f, 1.0f), 3.1415f + _putterRotation);
            Matrix rotMat = Matrix.CreateFromQuaternion(quat);
            // The offset is turned by the same matrix and then added to the group's position: an
            // offset of (1, 0, 0) with rotation 0 lands about one unit along -X from the owner.
            Vector3 loc = MatrixUtil.MatMulV(ref _putterOffset, ref rotMat);
            T3DSceneComponent sceneComp = _putterObject.Components.FindComponent<T3DSceneComponent>();
            sceneComp.Position = loc + _sceneGroup.Position;
            sceneComp.Rotation = quat;
        }
    } /* PutterComponent */
} /* NsMinigolf */
