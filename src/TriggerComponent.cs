using System;
using System.Collections.Generic;
using System.Reflection;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T3D;
using Microsoft.Xna.Framework;
using GarageGames.Torque.MathUtil;

namespace NsMinigolf
{
	/// <summary>
	/// A Trigger that's activated when a golf ball enters it.
	/// </summary>
	public class TriggerComponent : TorqueComponent, ITickObject
	{
		#region Static Vars
		/// <summary>
		/// Used to determine if new balls were added to the game that die be the
		/// trigger.
		/// </summary>
		protected static bool _needReset = false;
		/// <summary>
		/// Used to determine when to destroy all balls that died by the trigger.
		/// </summary>
		protected static bool _clearReset = false;
		#endregion
		#region Member Vars
		/// <summary>
		/// Center of the trigger space.
		/// </summary>
		protected Vector3 _center;
		/// <summary>
		/// Size of the trigger space.
		/// </summary>
		protected Vector3 _extent;
		/// <summary>
		/// Whether the center vector is set.
		/// </summary>
		protected bool _hasCenter = false;
		/// <summary>
		/// Whether the extent vector is set.
		/// </summary>
		protected bool _hasExtent = false;
		/// <summary>
		/// The name of the target for the trigger.
		/// </summary>
		protected string _targetName;
		/// <summary>
		/// The name of the 'on enter' method for the target.
		/// </summary>
		protected string _onEnterName;
		/// <summary>
		/// The name of the 'on leave' method for the target.
		/// </summary>
		protected string _onLeaveName;
		/// <summary>
		/// The target of the trigger.
		/// </summary>
		protected TorqueObject _target;
		/// <summary>
		/// The 'on enter' method for the target.
		/// </summary>
		protected MethodInfo _onEnter;
		/// <summary>
		/// The 'on leave' method for the target.
		/// </summary>
		protected MethodInfo _onLeave;
		/// <summary>
		/// A variable name used to differentiate between balls (optional).
		/// </summary>
		protected string _variable;
		/// <summary>
		/// The box in world coordinates making up the volume of the trigger.
		/// </summary>
		protected Box3F _worldBox;
		/// <summary>
		/// A list of balls that are contained by the trigger.
		/// </summary>
		protected List<TorqueObject> _contained;
		/// <summary>
		/// A list of boxes in world coordinates making up the volume of the ball
		/// at the last clock tick.
		/// </summary>
		protected List<Box3F> _ballOldBox;
		/// <summary>
		/// Whether this trigger subcomponent is active or not.
		/// </summary>
		protected bool _primed = true;
		/// <summary>
		/// Used to determine whether this method reset once.
		/// </summary>
		protected bool _didReset = false;
		/// <summary>
		/// The scene component of the owner.
		/// </summary>
		protected T3DSceneComponent _sceneGroup;
		#endregion
		#region Properties
		/// <summary>
		/// Read/Write property for needReset.
		/// </summary>
		public static bool NeedReset
		{
			get
			{
				return _needReset;
			}
			set
			{
				_needReset = value;
			}
		}
		/// <summary>
		/// Read/Write property for the trigger center.
		/// </summary>
		public Vector3 Center
		{
			get { return _center; }
			set
			{
				_hasCenter = true;
				this._BuildWorldBox(value, _extent);
			}
		}
		/// <summary>
		/// Read/Write property for trigger box.
		/// </summary>
		public Vector3 Extent
		{
			get { return _extent; }
			set
			{
				_hasExtent = true;
				this._BuildWorldBox(_center, value);
			}
		}
		/// <summary>
		/// Read/Write property for target name.
		/// </summary>
		public string TargetName
		{
			get { return _targetName; }
			set { this._SetTarget(value); }
		}
		/// <summary>
		/// Read/Write property for variable name.
		/// </summary>
		public string Variable
		{
			get { return _variable; }
			set { _variable = value; }
		}
		/// <summary>
		/// Read/Write property for priming the trigger.
		/// </summary>
		public bool Primed
		{
			get { return _primed; }
			set { _primed = value; }
		}
		/// <summary>
		/// Read/Write property for onEnter name.
		/// </summary>
		public string OnEnter
		{
			get { return _onEnterName; }
			set { _onEnterName = value; }
		}
		/// <summary>
		/// Read/Write property for onLeave name.
		/// </summary>
		public string OnLeave
		{
			get { return _onLeaveName; }
			set { _onLeaveName = value; }
		}
		#endregion
		#region ITickObject Interface
		/// <summary>
		/// Used to advance the triggers state at the current tick.
		/// </summary>
		/// <param name="move">This is the current tick's move to advance the object by.  Note that objects are not
		/// guaranteed to receive a move every tick, they can only be sure to receive the same move as many times
		/// as the client is bound to the object.  If the object receives no updates on the server, it must extrapolate
		/// what its movement would be based on past input.</param>
		/// <param name="timeStep">The ammount of time to process - for the current implementation of TGE, it will always be
		/// TickMs (32ms)</param>
		public virtual void ProcessTick(Move move, float timeStep)
		{
			if (!GameManager.Instance.BallListCreated)
				return;
			if (!_primed)
				return;
			// A reset drops the stored previous ball boxes, because the balls' indices may have
			// changed. _didReset makes a second reset in a row raise _clearReset.
			if (_needReset)
			{
				_ballOldBox.Clear();
				if (_didReset)
				{
					_clearReset = true;
					_didReset = false;
				}
				else
					_didReset = true;
			}
			if (_clearReset)
			{
				if (!_didReset)
					_clearReset = false;
				else
					_didReset = false;
			}

			// When Center or Extent is not set, it falls back to the owner's world box, with the
			// extent scaled by 1.25. Example: an owner 4 units wide gives a trigger 5 units wide.
			if (!_hasCenter || !_hasExtent)
			{
				if (!_hasCenter) _center = this._sceneGroup.WorldBox.Center;
				if (!_hasExtent) _extent = (this._sceneGroup.WorldBox.Max - this._sceneGroup.WorldBox.Min) * 1.25f;
				this._BuildWorldBox(_center, _extent);
				_hasCenter = _hasExtent = true;
			}
			// Methods are looked up by name once, on the first tick, against the target's runtime
			// type. A name that does not match leaves the method null, so no callback is made.
			if (_onEnterName != null && _onEnter == null)
				_onEnter = _target.GetType().GetMethod(_onEnterName);
			if (_onLeaveName != null && _onLeave == null)
				_onLeave = _target.GetType().GetMethod(_onLeaveName);

			// GolfBallSceneList and GolfBallList are read with the same index, so the two lists
			// must stay in step.
			for (int i = 0; i < GameManager.Instance.GolfBallSceneList.Count; i++)
			{
				T3DSceneComponent ballScene = GameManager.Instance.GolfBallSceneList[i];
				TorqueObject ball = GameManager.Instance.GolfBallList[i];
				bool wasContained = (_contained.IndexOf(ball) >= 0);
				Box3F newBox = new Box3F(
					ballScene.ObjectBox.Min + ballScene.Position,
					ballScene.ObjectBox.Max + ballScene.Position);
				if (i >= _ballOldBox.Count)
					_ballOldBox.Add(newBox);
				Box3F oldBox = _ballOldBox[i];
				_ballOldBox[i] = newBox;
				// The box swept between last tick and this one is tested, so a fast ball that
				// passes through a thin trigger within one tick still counts as entering.
				Box3F minkowskiBox = new Box3F(newBox.Min, newBox.Max);
				minkowskiBox.Extend(oldBox.Min);
				minkowskiBox.Extend(oldBox.Max);
				bool overlaps = minkowskiBox.Overlaps(ref _worldBox);
				// Enter and leave fire only on a change of state, so a ball that stays inside does
				// not trigger again every tick.
				if (!wasContained && overlaps)
				{
					_contained.Add(ball);
					this._Trigger(_onEnter, ball);
				}
				else if (wasContained && !overlaps)
				{
					_contained.Remove(ball);
					this._Trigger(_onLeave, ball);
				}
			}
		}
		/// <summary>
		/// We ignore this, because we're complicated and silly.
		/// </summary>
		/// <param name="pct"></param>
		public virtual void InterpolateTick(float pct)
		{

		}
		#endregion
		#region Protected Methods
		/// <summary>
		/// Used to register the trigger with the process scheduler.
		/// </summary>
		/// <param name="owner">The owner of the object shown at a scene.</param>
		/// <returns>True if registering is successful.</returns>
		protected override bool _OnRegister(TorqueObject owner)
		{
			if (!base._OnRegister(owner))
			{
				return false;
			}
			// Registration fails when the target was not found. ProcessTick calls GetType on
			// _target, so it must not be null.
			if (_target == null)
				return false;
			_sceneGroup = base.Owner.Components.FindComponent<T3DSceneComponent>();
			ProcessList.Instance.AddTickCallback(base.Owner, this);
			_contained = new List<TorqueObject>();
			_ballOldBox = new List<Box3F>(4);
			return true;
		}
		/// <summary>
		/// Used to build the bounding box.
		/// </summary>
		/// <param name="center">The center of the volume the ball needs
		/// to hit before it's activated.</param>
		/// <param name="extent">The full size of the volume along each axis.</param>
		protected void _BuildWorldBox(Vector3 center, Vector3 extent)
		{
			_center = center;
			_extent = extent;
			// Extent is the full size, so the box spans half of it on each side of the center.
			_worldBox = new Box3F(_center - 0.5f * _extent, _center + 0.5f * _extent);
		}
		/// <summary>
		/// Used to update targetId using its name.
		/// </summary>
		/// <param name="name">The name of the target.</param>
		protected void _SetTarget(string name)
		{
			_targetName = name;
			_target = TorqueObjectDatabase.Instance.FindObject(_targetName) as TorqueObject;
		}
		/// <summary>
		/// Used to trigger any response when a trigger field overlaps
		/// with the golf ball.
		/// </summary>
		/// <param name="method">Method invoke.</param>
		/// <param name="ball">Golf ball.</param>
		protected virtual void _Trigger(MethodInfo method, TorqueObject ball)
		{
			if (method != null)
			{
				// Callbacks get (trigger, ball) or (trigger, ball, variable), so the target
				// method's parameters must match whichever form is used.
				if (_variable != null)
					method.Invoke(_target, new object[] { this, ball, _variable });
				else
					method.Invoke(_target, new object[] { this, ball });
			}
		}
		#endregion
	}
}
