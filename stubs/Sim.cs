// Stand-in for the engine's simulation (GarageGames.Torque.Sim): tick and animation callbacks in
// seconds with a tick order, one-shot real-time schedules on the main thread, moves, and the engine
// component of TorqueGame. The loader threads add callbacks while the main thread ticks, so lists
// are locked briefly and walked as copies.
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;

namespace GarageGames.Torque.Sim
{
	public interface ITickObject
	{
		void ProcessTick(Move move, float dt);
		void InterpolateTick(float k);
	}

	public interface IAnimatedObject
	{
		void UpdateAnimation(float dt);
	}

	public class MoveButton
	{
		public bool Pushed;
	}

	public class MoveStick
	{
		public float X;
		public float Y;
	}

	/// <summary>
	/// The input state of one map: buttons held and stick positions (+Y up), of fixed size.
	/// </summary>
	public class Move
	{
		List<MoveButton> _buttons = new List<MoveButton>();
		List<MoveStick> _sticks = new List<MoveStick>();

		public Move()
		{
			for (int i = 0; i < 8; i++)
				_buttons.Add(new MoveButton());
			for (int i = 0; i < 2; i++)
				_sticks.Add(new MoveStick());
		}

		public List<MoveButton> Buttons { get { return _buttons; } }

		public List<MoveStick> Sticks { get { return _sticks; } }
	}

	public enum MoveMapTypes
	{
		Button,
		StickAnalogHorizontal,
		StickAnalogVertical
	}

	/// <summary>
	/// Keeps the move of one input map; Update hands back the current state without consuming it.
	/// </summary>
	public class MoveManager
	{
		readonly Move _move = new Move();

		internal Move Current { get { return _move; } }

		public Move Update(float dt)
		{
			return _move;
		}
	}

	public class ScheduledEventArguments
	{
		public object DataToSend { get; set; }
	}

	public delegate void ScheduledEventDelegate(object sender, ScheduledEventArguments args);

	/// <summary>
	/// One-shot callbacks after a number of milliseconds of real time, fired from the main loop.
	/// Ids grow and are never reused; removing an unknown or fired id does nothing.
	/// </summary>
	public class TorqueSchedule
	{
		class Entry
		{
			public int Id;
			public double Due;
			public ScheduledEventDelegate Callback;
			public object Data;
		}

		readonly object _lock = new object();
		readonly List<Entry> _entries = new List<Entry>();
		int _nextId;
		double _now;

		public int Schedule(int ms, ScheduledEventDelegate callback)
		{
			return Schedule(ms, callback, null);
		}

		public int Schedule(int ms, ScheduledEventDelegate callback, object data)
		{
			lock (_lock)
			{
				Entry e = new Entry { Id = _nextId++, Due = _now + ms, Callback = callback, Data = data };
				_entries.Add(e);
				return e.Id;
			}
		}

		public void Remove(int id)
		{
			lock (_lock)
				_entries.RemoveAll(e => e.Id == id);
		}

		/// <summary>
		/// Moves the clock to nowMs and fires what is due, earliest first; what is scheduled while
		/// this runs waits for the next frame. A callback that blocks holds nothing that another
		/// thread needs.
		/// </summary>
		internal void Advance(double nowMs)
		{
			_now = nowMs;
			int end;
			lock (_lock)
				end = _nextId;
			while (true)
			{
				Entry next = null;
				lock (_lock)
				{
					foreach (Entry e in _entries)
						if (e.Id < end && e.Due <= _now && (next == null || e.Due < next.Due))
							next = e;
					if (next == null)
						return;
					_entries.Remove(next);
				}
				next.Callback(this, new ScheduledEventArguments { DataToSend = next.Data });
			}
		}
	}

	/// <summary>
	/// The engine's clocks and schedule, as TorqueGame.Engine.
	/// </summary>
	public class TorqueEngineComponent
	{
		readonly TorqueSchedule _realTimeSchedule = new TorqueSchedule();

		public TorqueSchedule RealTimeSchedule { get { return _realTimeSchedule; } }

		/// <summary>
		/// Milliseconds of game time.
		/// </summary>
		public float TorqueTime { get; internal set; }
	}

	/// <summary>
	/// Tick callbacks run in order of their key (0 first, 1 last, 0.5 by default), then animation
	/// callbacks; both lists are copied before they are walked. An owner's tick object is held once.
	/// </summary>
	public class ProcessList
	{
		class Callback
		{
			public TorqueObject Owner;
			public ITickObject Tick;
			public IAnimatedObject Animation;
			public float Order;
			public bool Removed;
		}

		static readonly ProcessList _instance = new ProcessList();
		readonly object _lock = new object();
		readonly List<Callback> _callbacks = new List<Callback>();

		public static ProcessList Instance { get { return _instance; } }

		public float CurrentTimeMS { get; private set; }

		public void AddTickCallback(TorqueObject owner)
		{
			AddTickCallback(owner, owner as ITickObject);
		}

		public void AddTickCallback(TorqueObject owner, ITickObject tick)
		{
			AddTickCallback(owner, tick, 0.5f);
		}

		public void AddTickCallback(TorqueObject owner, ITickObject tick, float order)
		{
			_Add(new Callback { Owner = owner, Tick = tick, Order = order });
		}

		public void AddAnimationCallback(TorqueObject owner, IAnimatedObject animation)
		{
			_Add(new Callback { Owner = owner, Animation = animation });
		}

		public void RemoveObject(TorqueObject owner)
		{
			lock (_lock)
			{
				foreach (Callback c in _callbacks)
					c.Removed |= c.Owner == owner;
				_callbacks.RemoveAll(c => c.Removed);
			}
		}

		void _Add(Callback callback)
		{
			lock (_lock)
			{
				if (callback.Tick != null && _callbacks.Exists(c => c.Owner == callback.Owner && c.Tick == callback.Tick))
					return;
				int i = _callbacks.Count;
				while (i > 0 && _callbacks[i - 1].Order > callback.Order)
					i--;
				_callbacks.Insert(i, callback);
			}
		}

		/// <summary>
		/// Advances the clock by dt seconds and runs every tick, then every animation, skipping
		/// callbacks removed while the pass runs.
		/// </summary>
		internal void Advance(float dt)
		{
			CurrentTimeMS += dt * 1000.0f;
			Callback[] copy;
			lock (_lock)
				copy = _callbacks.ToArray();
			foreach (Callback c in copy)
				if (c.Tick != null && !c.Removed)
					c.Tick.ProcessTick(null, dt);
			foreach (Callback c in copy)
				if (c.Animation != null && !c.Removed)
					c.Animation.UpdateAnimation(dt);
		}
	}
}
