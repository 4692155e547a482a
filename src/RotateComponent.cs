/*
 * Spins the owner's scene component about _axis at _rate radians per second. Registering finds the
 * T3DSceneComponent and adds the component to the tick process list, and each tick then adds the
 * elapsed angle and sets an absolute rotation from the running total. Any other rotation on that
 * scene component is overwritten every tick while Active is true.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Core;
using GarageGames.Torque.T3D;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Util;

namespace NsMinigolf
{
    class RotateComponent : TorqueComponent, ITickObject
    {
        protected bool                      _active = true;
        public String SceneGroupName        
        { 
            get { return _sceneGroupName; }
            set 
            { 
                if(value == null) 
                    this._sceneGroupName = string.Empty;
                else
                    this._sceneGroupName = value;
            }
        }

        /// <summary>
        /// At the default of π, the object makes half a turn each second.
        /// </summary>
        protected float                     _rate = (float) Math.PI;
        /// <summary>
        /// Running angle in radians, built up tick by tick.
        /// </summary>
        protected float                     _rotation = 0.0f;
        protected Vector3                   _axis = new Vector3(0, 0, 1);
        protected string                    _sceneGroupName;
        protected T3DSceneComponent         _sceneGroup;

        #region Public Interface / Properties

        /// <summary>
        /// Whether or not the scene group is receiving updates.
        /// </summary>
        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        /// <summary>
        /// The rate in radians per second that the scene group will spin.
        /// </summary>
        public float Rate
        {
            get { return _rate; }
            set { _rate = value; }
        }

        /// <summary>
        /// The axis of the spin. Must be a normalized vector which defines
        /// the direction of the axis.
        /// </summary>
        public Vector3 Axis
        {
            get { return _axis; }
            set { _axis = value; }
        }

        /// <summary>
        /// Copies Rate and Active to the destination, which must be a RotateComponent or the cast
        /// throws.
        /// </summary>
        public override void CopyTo(TorqueComponent dstComponent_)
        {
            base.CopyTo(dstComponent_);
            RotateComponent component = (RotateComponent)dstComponent_;
            component.Rate = Rate;
            component.Active = Active;
        }
        #endregion


        #region Tick Processing
        public void ProcessTick(Move move, float timeStep)
        {
            // While inactive, the angle is held, so turning the component back on resumes from the
            // same orientation.
            if (!_active)
                return;

            // With a rate of π and a 0.032 s step, each tick adds about 0.1 rad.
            _rotation += timeStep * _rate;

            _sceneGroup.Rotation = Quaternion.CreateFromAxisAngle(_axis, _rotation);
        }

        /// <summary>
        /// Empty, so the rotation changes only on tick boundaries.
        /// </summary>
        public void InterpolateTick(float pct)
        {
        }
        #endregion

        #region Register / Unregister
        protected override bool _OnRegister(TorqueObject owner)
        {
			if (!base._OnRegister(owner))
				return false;

            // Must find a scene component, because ProcessTick writes its rotation.
            _sceneGroup = Owner.Components.FindComponent<T3DSceneComponent>();

            ProcessList.Instance.AddTickCallback(Owner, this);            

            return true;
        }
        #endregion

    }

}
