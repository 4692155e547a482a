// Stand-in for the gamepad device (this machine has no pad): virtual SDL game controllers, attached
// through the SDL2 library MonoGame already loads, so MonoGame's GamePad.GetState sees them as real
// pads. Pad 0 is fed from the keyboard (so a person can play); tests set any pad's state directly.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GarageGames.Torque.Platform
{
	/// <summary>
	/// Up to four virtual game controllers. Attach them once SDL is up (from inside the running Game);
	/// a state set here shows in GamePad.GetState after MonoGame next pumps SDL events, i.e. in the
	/// next frame's Update.
	/// </summary>
	public static class VirtualGamePad
	{
		// The name MonoGame loads SDL2 by on Linux: its own copy under runtimes/linux-x64/native, else
		// the system's (Arm). The loader hands back the already loaded library, so state is shared.
		const string SdlLib = "libSDL2-2.0.so.0";
		const int MaxPads = 4;

		// SDL_VirtualJoystickDesc (SDL_joystick.h, SDL 2.24+); callbacks stay null.
		[StructLayout(LayoutKind.Sequential)]
		struct VirtualJoystickDesc
		{
			public ushort Version, Type, NAxes, NButtons, NHats, VendorId, ProductId, Padding;
			public uint ButtonMask, AxisMask;
			public IntPtr Name, UserData, Update, SetPlayerIndex, Rumble, RumbleTriggers, SetLed, SendEffect;
		}

		[DllImport(SdlLib)] static extern int SDL_JoystickAttachVirtualEx(ref VirtualJoystickDesc desc);
		[DllImport(SdlLib)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
		[DllImport(SdlLib)] static extern int SDL_JoystickInstanceID(IntPtr joystick);
		[DllImport(SdlLib)] static extern IntPtr SDL_JoystickFromInstanceID(int instanceId);
		[DllImport(SdlLib)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
		[DllImport(SdlLib)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
		[DllImport(SdlLib)] static extern uint SDL_WasInit(uint flags);
		[DllImport(SdlLib)] static extern int SDL_SetHint(string name, string value);
		[DllImport(SdlLib)] static extern IntPtr SDL_GetError();

		static readonly IntPtr[] _pads = new IntPtr[MaxPads];
		static readonly int[] _ids = new int[MaxPads];
		static readonly IntPtr _name = Marshal.StringToHGlobalAnsi("Virtual Pad");
		static readonly object _lock = new object();
		static KeyboardState _lastKeys;

		// Keys fed to pad 0's buttons; several keys may share a button.
		static readonly (Keys Key, Buttons Button)[] _keyButtons =
		{
			(Keys.Enter, Buttons.A), (Keys.Space, Buttons.A),
			(Keys.Escape, Buttons.B), (Keys.Back, Buttons.B),
			(Keys.Tab, Buttons.Start),
			(Keys.Q, Buttons.LeftShoulder), (Keys.E, Buttons.RightShoulder),
			(Keys.Z, Buttons.LeftTrigger), (Keys.C, Buttons.RightTrigger),
			(Keys.W, Buttons.DPadUp), (Keys.S, Buttons.DPadDown),
			(Keys.A, Buttons.DPadLeft), (Keys.D, Buttons.DPadRight),
		};

		/// <summary>
		/// Attaches pads 0..count-1 (1..4) if not attached yet. Call after MonoGame has started SDL
		/// (from Initialize, BeginRun or Update); GamePad reports them connected from the next frame.
		/// </summary>
		public static void Attach(int count)
		{
			if (count < 1 || count > MaxPads)
				throw new ArgumentOutOfRangeException(nameof(count));

			// Attached before SDL_Init, a pad is never announced to MonoGame.
			if (SDL_WasInit(0x2000) == 0) // SDL_INIT_GAMECONTROLLER
				throw new InvalidOperationException("Attach virtual pads after MonoGame has started SDL (after new Game()).");

			lock (_lock)
			{
				// Joystick input is otherwise dropped while the window lacks keyboard focus.
				SDL_SetHint("SDL_JOYSTICK_ALLOW_BACKGROUND_EVENTS", "1");

				for (int i = 0; i < count; i++)
				{
					// Still attached? (A disposed Game quits SDL, which removes every virtual pad.)
					if (_pads[i] != IntPtr.Zero && SDL_JoystickFromInstanceID(_ids[i]) == _pads[i])
						continue;

					var desc = new VirtualJoystickDesc
					{
						Version = 1, // SDL_VIRTUAL_JOYSTICK_DESC_VERSION
						Type = 1, // SDL_JOYSTICK_TYPE_GAMECONTROLLER
						NAxes = 6,
						NButtons = 15,
						ButtonMask = 0x7FFF,
						AxisMask = 0x3F,
						Name = _name,
					};
					int device = SDL_JoystickAttachVirtualEx(ref desc);
					IntPtr pad = device < 0 ? IntPtr.Zero : SDL_JoystickOpen(device);
					if (pad == IntPtr.Zero)
						throw new InvalidOperationException("Virtual pad not attached: " + Marshal.PtrToStringAnsi(SDL_GetError()));

					_pads[i] = pad;
					_ids[i] = SDL_JoystickInstanceID(pad);
				}
			}
		}

		/// <summary>
		/// Presses or releases a button; LeftTrigger/RightTrigger pull the trigger fully or let it go.
		/// </summary>
		public static void SetButton(int pad, Buttons button, bool down)
		{
			IntPtr joystick = _Pad(pad);

			if (button == Buttons.LeftTrigger || button == Buttons.RightTrigger)
			{
				// Virtual trigger axes span the full range: at rest -32768, fully pulled 32767.
				SDL_JoystickSetVirtualAxis(joystick, button == Buttons.LeftTrigger ? 4 : 5, down ? short.MaxValue : short.MinValue);
				return;
			}

			SDL_JoystickSetVirtualButton(joystick, _SdlButton(button), (byte)(down ? 1 : 0));
		}

		/// <summary>
		/// Sets the left or right stick, XNA style: -1..1 with +Y up. (GamePad.GetState(PlayerIndex)
		/// applies MonoGame's dead zone, so only 0 and full deflection read back unchanged.)
		/// </summary>
		public static void SetStick(int pad, bool right, Vector2 value)
		{
			IntPtr joystick = _Pad(pad);
			int axis = right ? 2 : 0;
			SDL_JoystickSetVirtualAxis(joystick, axis, _SdlAxis(value.X));
			SDL_JoystickSetVirtualAxis(joystick, axis + 1, _SdlAxis(-value.Y)); // SDL's Y is positive down
		}

		/// <summary>
		/// Feeds the keyboard to pad 0; call once a frame. Only keys that changed since the last call
		/// touch the pad, so states set by tests stay while no key is used. Arrows: left stick;
		/// I/J/K/L: right stick; W/A/S/D: D-pad; Enter/Space: A; Escape/Backspace: B; Tab: Start;
		/// Q/E: shoulders; Z/C: triggers.
		/// </summary>
		public static void FeedKeyboard(KeyboardState keys)
		{
			KeyboardState last = _lastKeys;
			_lastKeys = keys;
			if (_pads[0] == IntPtr.Zero)
				return;

			foreach (var pair in _keyButtons)
			{
				bool now = _AnyDown(keys, pair.Button), before = _AnyDown(last, pair.Button);
				if (now != before)
					SetButton(0, pair.Button, now);
			}

			Vector2 left = _KeyStick(keys, Keys.Up, Keys.Down, Keys.Left, Keys.Right);
			if (left != _KeyStick(last, Keys.Up, Keys.Down, Keys.Left, Keys.Right))
				SetStick(0, false, left);

			Vector2 right = _KeyStick(keys, Keys.I, Keys.K, Keys.J, Keys.L);
			if (right != _KeyStick(last, Keys.I, Keys.K, Keys.J, Keys.L))
				SetStick(0, true, right);
		}

		static IntPtr _Pad(int pad)
		{
			if (pad < 0 || pad >= MaxPads || _pads[pad] == IntPtr.Zero)
				throw new InvalidOperationException("Virtual pad " + pad + " is not attached.");

			return _pads[pad];
		}

		static int _SdlButton(Buttons button)
		{
			switch (button)
			{
				case Buttons.A: return 0;
				case Buttons.B: return 1;
				case Buttons.X: return 2;
				case Buttons.Y: return 3;
				case Buttons.Back: return 4;
				case Buttons.BigButton: return 5;
				case Buttons.Start: return 6;
				case Buttons.LeftStick: return 7;
				case Buttons.RightStick: return 8;
				case Buttons.LeftShoulder: return 9;
				case Buttons.RightShoulder: return 10;
				case Buttons.DPadUp: return 11;
				case Buttons.DPadDown: return 12;
				case Buttons.DPadLeft: return 13;
				case Buttons.DPadRight: return 14;
				default: throw new ArgumentOutOfRangeException(nameof(button), button, "Not a single pad button.");
			}
		}

		// -1..1 to SDL's -32768..32767, scaled the way MonoGame scales back.
		static short _SdlAxis(float value)
		{
			value = MathHelper.Clamp(value, -1f, 1f);
			return (short)System.Math.Round(value < 0 ? value * 32768f : value * 32767f);
		}

		static bool _AnyDown(KeyboardState keys, Buttons button)
		{
			foreach (var pair in _keyButtons)
			{
				if (pair.Button == button && keys.IsKeyDown(pair.Key))
					return true;
			}

			return false;
		}

		static Vector2 _KeyStick(KeyboardState keys, Keys up, Keys down, Keys left, Keys right)
		{
			return new Vector2(
				(keys.IsKeyDown(right) ? 1f : 0f) - (keys.IsKeyDown(left) ? 1f : 0f),
				(keys.IsKeyDown(up) ? 1f : 0f) - (keys.IsKeyDown(down) ? 1f : 0f));
		}
	}
}
