// Stand-in for the engine's input (GarageGames.Torque.Platform): the devices "keyboard", "mouse" and
// "gamepad0".."gamepad3", read through MonoGame's GamePad, and the stack of input maps that turns
// pad events into moves and commands. A press goes to the topmost map that binds it; its release
// goes back to every map that took the press; a stick goes to the topmost map that binds it and is
// zeroed in the maps below.
using System;
using System.Collections.Generic;
using GarageGames.Torque.Sim;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GarageGames.Torque.Platform
{
	public delegate void MakeDelegate();

	public delegate void BreakDelegate();

	public class XGamePadDevice
	{
		public enum GamePadObjects
		{
			LeftThumbX,
			LeftThumbY,
			RightThumbX,
			RightThumbY,
			A,
			B,
			Start,
			LeftShoulder,
			RightShoulder,
			LeftTrigger,
			RightTrigger,
			Up,
			Down,
			Left,
			Right
		}
	}

	/// <summary>
	/// Bindings of (device, object) to move slots and to make/break commands.
	/// </summary>
	public class InputMap
	{
		class Binding
		{
			public MoveMapTypes Type;
			public int Index;
			public bool IsCommand;
			public MakeDelegate Make;
			public BreakDelegate Break;
		}

		readonly Dictionary<int, List<Binding>> _bindings = new Dictionary<int, List<Binding>>();
		readonly HashSet<int> _down = new HashSet<int>();

		public MoveManager MoveManager { get; set; }

		public void BindMove(int device, int obj, MoveMapTypes type, int index)
		{
			_Bind(device, obj, new Binding { Type = type, Index = index });
		}

		public void BindCommand(int device, int obj, MakeDelegate make, BreakDelegate brk)
		{
			_Bind(device, obj, new Binding { IsCommand = true, Make = make, Break = brk });
		}

		void _Bind(int device, int obj, Binding binding)
		{
			int key = InputManager.Key(device, obj);
			if (!_bindings.ContainsKey(key))
				_bindings[key] = new List<Binding>();
			_bindings[key].Add(binding);
		}

		internal bool Binds(int key) { return _bindings.ContainsKey(key); }

		internal bool IsDown(int key) { return _down.Contains(key); }

		internal void ForgetPresses() { _down.Clear(); }

		/// <summary>
		/// Applies a button's new state: sets the move slots and calls make or break.
		/// </summary>
		internal void Button(int key, bool pressed)
		{
			if (pressed)
				_down.Add(key);
			else
				_down.Remove(key);
			foreach (Binding b in _bindings[key])
			{
				if (b.IsCommand)
				{
					if (pressed && b.Make != null)
						b.Make();
					else if (!pressed && b.Break != null)
						b.Break();
				}
				else if (MoveManager != null && b.Type == MoveMapTypes.Button)
					MoveManager.Current.Buttons[b.Index].Pushed = pressed;
			}
		}

		internal void Axis(int key, float value)
		{
			if (MoveManager == null)
				return;
			foreach (Binding b in _bindings[key])
			{
				if (b.Type == MoveMapTypes.StickAnalogHorizontal)
					MoveManager.Current.Sticks[b.Index].X = value;
				else if (b.Type == MoveMapTypes.StickAnalogVertical)
					MoveManager.Current.Sticks[b.Index].Y = value;
			}
		}
	}

	/// <summary>
	/// Polls the pads once a frame and sends each change through the input map stack.
	/// </summary>
	public class InputManager
	{
		const int _gamepad0 = 2;
		static readonly InputManager _instance = new InputManager();
		readonly List<InputMap> _stack = new List<InputMap>();
		readonly float[,] _last = new float[4, 15];

		public static InputManager Instance { get { return _instance; } }

		internal static int Key(int device, int obj) { return device * 100 + obj; }

		public int FindDevice(string name)
		{
			if (name == "keyboard")
				return 0;
			if (name == "mouse")
				return 1;
			if (name.StartsWith("gamepad"))
				return _gamepad0 + int.Parse(name.Substring(7));
			return -1;
		}

		public void PushInputMap(InputMap map)
		{
			_stack.Remove(map);
			_stack.Add(map);
		}

		/// <summary>
		/// Takes the map off the stack; presses it took are forgotten, so their releases go nowhere.
		/// </summary>
		public void PopInputMap(InputMap map)
		{
			_stack.Remove(map);
			map.ForgetPresses();
		}

		/// <summary>
		/// Reads the four pads and dispatches every object whose value changed since the last poll.
		/// </summary>
		internal void Poll()
		{
			for (int pad = 0; pad < 4; pad++)
			{
				GamePadState s = GamePad.GetState((PlayerIndex)pad);
				float[] values =
				{
					s.ThumbSticks.Left.X, s.ThumbSticks.Left.Y, s.ThumbSticks.Right.X, s.ThumbSticks.Right.Y,
					_B(s.Buttons.A), _B(s.Buttons.B), _B(s.Buttons.Start),
					_B(s.Buttons.LeftShoulder), _B(s.Buttons.RightShoulder),
					s.Triggers.Left, s.Triggers.Right,
					_B(s.DPad.Up), _B(s.DPad.Down), _B(s.DPad.Left), _B(s.DPad.Right)
				};
				for (int obj = 0; obj < values.Length; obj++)
				{
					float old = _last[pad, obj];
					_last[pad, obj] = values[obj];
					int key = Key(_gamepad0 + pad, obj);
					if (obj <= (int)XGamePadDevice.GamePadObjects.RightThumbY)
					{
						if (values[obj] != old)
							_DispatchAxis(key, values[obj]);
					}
					else if ((values[obj] > 0.5f) != (old > 0.5f))
						_DispatchButton(key, values[obj] > 0.5f);
				}
			}
		}

		static float _B(ButtonState state) { return state == ButtonState.Pressed ? 1.0f : 0.0f; }

		void _DispatchAxis(int key, float value)
		{
			bool handled = false;
			InputMap[] maps = _stack.ToArray();
			for (int i = maps.Length - 1; i >= 0; i--)
			{
				if (!maps[i].Binds(key))
					continue;
				maps[i].Axis(key, handled ? 0.0f : value);
				handled = true;
			}
		}

		void _DispatchButton(int key, bool pressed)
		{
			InputMap[] maps = _stack.ToArray();
			for (int i = maps.Length - 1; i >= 0; i--)
			{
				if (pressed && maps[i].Binds(key))
				{
					maps[i].Button(key, true);
					return;
				}
				if (!pressed && maps[i].IsDown(key))
					maps[i].Button(key, false);
			}
		}
	}
}
