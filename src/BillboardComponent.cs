using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T3D;
using Microsoft.Xna.Framework;

namespace NsMinigolf
{
	/// <summary>
	/// This is a T3DComponent which is used to rotate 3D objects to always face
	/// the camera. In 3D billboards, it's an add-on. In 2D sprites, this works nicely.
	/// </summary>
	class BillboardComponent : TorqueComponent, ITickObject
	{
		#region Member Vars
		/// <summary>
		/// How far off from looking RIGHT at the camera this object should be. (Radians)
		/// </summary>
		protected float _offset = 0f;
		/// <summary>
		/// Name of the scene group.
		/// </summary>
		protected string _sceneGroupName;
		/// <summary>
		/// Helper reference to the SceneGroup component of our parent.
		/// </summary>
		protected T3DSceneComponent _sceneGroup;
		/// <summary>
		/// Helper reference to the camera component.
		/// </summary>
		protected T3DCameraComponent _camComponent;
		#endregion
		#region Properties
		/// <summary>
		/// Read/Write property for the scene group name.
		/// </summary>
		public string SceneGroupName
		{
			get { return _sceneGroupName; }
			set
			{
				// A null name is stored as an empty string, so the getter never returns null.
				if (value == null)
				{
					_sceneGroupName = string.Empty;
					return;
				}
				else
					_sceneGroupName = value;
			}
		}
		/// <summary>
		/// Read/Write property for whether the billboard is 2D only (i.e. for sprites)
		/// </summary>
		public bool Only2D
		{
			get { return _only2D; }
			set { _only2D = value; }
		}
		/// <summary>
		/// Read/Write property for the offset angle.
		/// </summary>
		public float OffsetRadians
		{
			get { return _offset; }
			set { _offset = value; }
		}
		#endregion
		#region TorqueComponent Implementation
		/// <summary>
		/// Used to store/load the information from the editor or .lvl file.
		/// </summary>
		/// <param name="dstComponent_">The destination to be copied.</param>
		public override void CopyTo(TorqueComponent dstComponent_)
		{
			base.CopyTo(dstComponent_);
			BillboardComponent dstComponent = (BillboardComponent)dstComponent_;
			dstComponent.Only2D = this.Only2D;
		}
		#endregion
		#region ITickObject Implementation
		/// <summary>
		/// Used to advance the billboard state at the current tick.
		/// </summary>
		/// <param name="move">This is the current tick's move to advance the object by.  Note that objects are not
		/// guaranteed to receive a move every tick, they can only be sure to receive the same move as many times
		/// as the client is bound to the object.  If the object receives no updates on the server, it must extrapolate
		/// what its movement would be based on past input.</param>
		/// <param name="timeStep">The ammount of time to process - for the current implementation of TGE, it will always be
		/// TickMs (32ms)</param>
		public void ProcessTick(Move move, float timeStep)
		{
			// The camera is fetched lazily because it may not exist when the component registers,
			// and ticks are skipped until it does.
			if (_camComponent == null)
			{
				_camComponent = Game.Instance.LevelCamera;
				if (_camComponent == null)
					return;
			}
			Vector3 camera = _camComponent.PositionOffset;
			Vector3 spritePos = new Vector3(_sceneGroup.Position.X, _sceneGroup.Position.Y, _sceneGroup.Position.Z);
			// In 2D mode the height difference is removed, so only the horizontal direction is
			// used.
			if (_only2D)
				spritePos.Z = camera.Z;
			Vector3 dir = camera - spritePos;
			// The object turns about Z only. Atan2(dir.X, dir.Y) measures from the +Y axis, and
			// the negation makes it face the camera; then the offset is added.
			float angle = (float)(-Math.Atan2(dir.X, dir.Y)) + _offset;
			_sceneGroup.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, angle);
		}
		/// <summary>
		/// We ignore this, because we're complicated and silly.
		/// </summary>
		/// <param name="pct"></param>
		public void InterpolateTick(float pct)
		{

		}
		#endregion
	protected override bool _OnRegister(TorqueObject owner)
		{
			if (!base._OnRegister(owner))
			{
				return false;
			}

			_sceneGroup = base.Owner.Components.FindComponent<T3DSceneComponent>();
			ProcessList.Instance.AddTickCallback(base.Owner, this);
			return true;
		}
		/// <summary>
		/// The default is true, so objects billboard in 2D mode unless this is turned off. CopyTo
		/// copies only this setting, not the offset.
		/// </summary>
		protected bool _only2D = true;
	}
}
