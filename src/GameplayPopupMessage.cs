using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;
using GarageGames.Torque.XNA;
using GarageGames.Torque.GUI;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Materials;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.Platform;

namespace NsMinigolf
{
	/// <summary>
	/// A GameplayPopupMessage is a class for displaying a (poorly named) high-level message.
	/// This is used for "Level Cleared", "Lo Score!" "New rank!" etc.
	/// Message characters are drawn onto screen with a specified animation, appear-speed,
	/// and show-speed.
	/// NB: This is a weird class, because I accidentally wrote it to be a Menu, and then
	/// realized I wasn't using it in the standard way, and used it only as an XNA font renderer.
	/// (A menu wasn't actually being rendered to the screen...)
	/// </summary>
	public class GameplayPopupMessage : Menu
	{
		#region Members
		/// <summary>
		/// Message singleton.
		/// </summary>
		protected static GameplayPopupMessage _message = null;
		/// <summary>
		/// Method for appearing.
		/// </summary>
		private PopupAppearance _appear;
		/// <summary>
		/// Time spent lerping in the letter.
		/// </summary>
		private float _appearTime;
		/// <summary>
		/// Method for showing the letter.
		/// </summary>
		private PopupShow _show;
		/// <summary>
		/// Time spent showing the letter (slow bob, multiples of 2pi)
		/// </summary>
		private float _showTime;
		/// <summary>
		/// Time a full cycle takes (multiples of 2pi). Say, for example, that you want
		/// your letter to do a full bob up and down 3 times, then _showCycle should be
		/// (appearanceTime / 3f).
		/// </summary>
		private float _showCycle;
		/// <summary>
		/// The current time that has passed in Calculation.
		/// </summary>
		private float _currentTime;
		/// <summary>
		/// Update schedule ID, used to remove the scheduled update.
		/// </summary>
		private int _updateSchId;
		/// <summary>
		/// Width of each line (used for centering purposes)
		/// </summary>
		private float[] _totalWidth;
		/// <summary>
		/// All character bitmaps. Length = number of lines. Width = length of lines.
		/// </summary>
		private GUIBitmap[][] _characters;
		/// <summary>
		/// Position at the end of appearance for each character.
		/// </summary>
		private Vector2[][] _charFinalPos;
		/// <summary>
		/// Position at the beginning of appearance for each character.
		/// </summary>
		private Vector2[][] _charStartPos;
		/// <summary>
		/// The middle position for the character, mainly used for CircleIn
		/// </summary>
		private Vector2[][] _charMiddlePos;
		#endregion
		#region Properties
		/// <summary>
		/// Read only property for the currently active Popup Message.
		/// </summary>
		public static GameplayPopupMessage Instance
		{
			get { return _message; }
		}
		#endregion
		#region Public Methods
		/// <summary>
		/// Static method for displaying this message. This is really the
		/// static constructor.
		/// </summary>
		/// <param name="lines">
		/// An array of strings. Note that they are all the same size when displayed.
		/// That is "  a" will have the "a" be twice as far over as "a" with no spaces.
		/// It's an important design consideration, so be aware.
		/// </param>
		/// <param name="appearanceMethod">The method (preset) for a character to appear.</param>
		/// <param name="appearanceTime">The time a character takes to appear.</param>
		/// <param name="showMethod">The method (preset) for a character to display.</param>
		/// <param name="showTime">The total time (not a cycle) a character shows.</param>
		/// <param name="showCycle">The total time it takes to cycle through a single display action once. (i.e. y = Math.Sin(x) has a show cycle of Math.Pi!)</param>
		public static void Display(string[] lines, PopupAppearance appearanceMethod,
			float appearanceTime, PopupShow showMethod, float showTime, float showCycle)
		{
			new GameplayPopupMessage(
				lines, appearanceMethod, appearanceTime, showMethod, showTime, showCycle);
		}
		/// <summary>
		/// Static method for displaying this message. This is really the
		/// static constructor.
		/// </summary>
		/// <param name="line">
		/// The information to display in the message!
		/// </param>
		/// <param name="appearanceMethod">The method (preset) for a character to appear.</param>
		/// <param name="appearanceTime">The time a character takes to appear.</param>
		/// <param name="showMethod">The method (preset) for a character to display.</param>
		/// <param name="showTime">The total time (not a cycle) a character shows.</param>
		/// <param name="showCycle">The total time it takes to cycle through a single display action once. (i.e. y = Math.Sin(x) has a show cycle of Math.Pi!)</param>
		public static void Display(string line, PopupAppearance appearanceMethod,
			float appearanceTime, PopupShow showMethod, float showTime, float showCycle)
		{
			Display(new string[] { line }, appearanceMethod, appearanceTime,
				showMethod, showTime, showCycle);
		}
		/// <summary>
		/// Replacement for a static constructor.
		/// </summary>
		/// <param name="lines">
		/// An array of strings. Note that they are all the same size when displayed.
		/// That is "  a" will have the "a" be twice as far over as "a" with no spaces.
		/// It's an important design consideration, so be aware.
		/// </param>
		/// <param name="appearanceMethod">The method (preset) for a character to appear.</param>
		/// <param name="appearanceTime">The time a character takes to appear.</param>
		/// <param name="showMethod">The method (preset) for a character to display.</param>
		/// <param name="showTime">The total time (not a cycle) a character shows.</param>
		/// <param name="showCycle">The total time it takes to cycle through a single display action once. (i.e. y = Math.Sin(x) has a show cycle of Math.Pi!)</param>
		public GameplayPopupMessage(string[] lines, PopupAppearance appearanceMethod,
			float appearanceTime, PopupShow showMethod, float showTime, float showCycle)
		{
			// Only one message is live at a time: a new message disposes the previous one before
			// taking the static slot, so Instance and IsActive always refer to the newest.
			if (_message != null) _message.Dispose();
			_message = this;
			// Random is replaced by a concrete preset drawn from enum values 1 to 7 (Next excludes
			// 8), so later code never sees Random itself.
			if (appearanceMethod == PopupAppearance.Random)
				_appear = (PopupAppearance)(new Random().Next(1, (int)PopupAppearance.Count));
			else
				_appear = appearanceMethod;
			_appearTime = appearanceTime;
			_show = showMethod;
			_showTime = showTime;
			_showCycle = showCycle;
			GUIBitmapStyle style = new GUIBitmapStyle();
			style.SizeToBitmap = true;
			// The layout is done in two passes: this pass sizes every glyph and sums each line's
			// width, and the second pass needs those totals to center the lines.
			_totalWidth = new float[lines.Length];
			_characters = new GUIBitmap[lines.Length][];
			for (int curLine = 0; curLine < lines.Length; curLine++)
			{
				_totalWidth[curLine] = 0f;
				_characters[curLine] = new GUIBitmap[lines[curLine].Length];
				for (int i = 0; i < lines[curLine].Length; i++)
				{
					float currentWidth = 0f;
					// A space gets no bitmap, only a 40 pixel advance, half of an 80 pixel glyph,
					// so every null entry in _characters must be skipped when drawing.
					if (lines[curLine][i] == ' ')
					{
						_characters[curLine][i] = null;
						currentWidth = 40f;
					}
					else
					{
						_characters[curLine][i] = new GUIBitmap();
						_characters[curLine][i].Style = style;
						_characters[curLine][i].Visible = true;
						// Bitmaps start off screen at x = -100 until the first update places them,
						// so nothing flashes at the origin.
						_characters[curLine][i].Position = new Vector2(-100f, 0f);
						_characters[curLine][i].Size = new Vector2(80f, 48f);
						_characters[curLine][i].Bitmap = this._getCharacterBitmap(lines[curLine][i]);
						_characters[curLine][i].Folder = _root;
						currentWidth = _characters[curLine][i].Size.X;
					}
					_totalWidth[curLine] += currentWidth;
				}
			}
			// These arrays have the same jagged shape as _characters, and entries for spaces stay
			// at Vector2.Zero.
			_charFinalPos = new Vector2[lines.Length][];
			_charStartPos = new Vector2[lines.Length][];
			_charMiddlePos = new Vector2[lines.Length][];
			// The block is centered vertically with a 120 pixel line step. Example: a 720 high
			// root and two lines give 360 - 80 - 120 = 160, and the loop adds 120 before each
			// line, so the lines sit at y = 280 and 400.
			int y = (int)((_root.Size.Y / 2f) - 80f - (lines.Length * 60f));
			for (int curLine = 0; curLine < lines.Length; curLine++)
			{
				// Line start x centers the summed width. Example: a 1280 wide root and a 400 wide
				// line give x = 640 - 200 = 440.
				int x = (int)((_root.Size.X / 2f) - (_totalWidth[curLine] / 2f));
				y += 120;
				_charFinalPos[curLine] = new Vector2[lines[curLine].Length];
				_charStartPos[curLine] = new Vector2[lines[curLine].Length];
				_charMiddlePos[curLine] = new Vector2[lines[curLine].Length];
				for (int i = 0; i < lines[curLine].Length; i++)
				{
					int advanceWidth = 40;
					if (_characters[curLine][i] != null)
					{
						_charFinalPos[curLine][i] = new Vector2(x, y);
						// The final position must be stored before this call, because
						// _CalculateStartPosition reads _charFinalPos for the same character.
						_charStartPos[curLine][i] = this._CalculateStartPosition(curLine, i);
						_charMiddlePos[curLine][i] = new Vector2(_root.Size.X / 2f, _charStartPos[curLine][i].Y);
						advanceWidth = (int)(_characters[curLine][i].Size.X);
					}
					x += advanceWidth;
				}
			}
			// The first update runs synchronously with a fixed 25 ms step. That places every
			// letter at once, and each update then reschedules itself with the same step.
			ToggleMenu();
			ScheduledEventArguments args = new ScheduledEventArguments();
			args.DataToSend = 25;
			_Update(null, args);
		}
		/// <summary>
		/// Set whether this menu is visible or not.
		/// </summary>
		/// <param name="visible">True for making it visible.</param>
		public override void SetVisible(bool visible)
		{
			base.SetVisible(visible);
			if (!visible)
			{
				// The schedule id is cleared to -1 so a second hide does not remove an id twice,
				// and _message is released so IsActive turns false.
				if (_updateSchId != -1)
					Game.Instance.Engine.RealTimeSchedule.Remove(_updateSchId);
				_updateSchId = -1;
				_message = null;
			}
		}
		/// <summary>
		/// Helper function to determine if we are active or not.
		/// </summary>
		/// <returns>True if we are active.</returns>
		public static bool IsActive()
		{
			return _message != null;
		}
		#endregion
		#region Protected Methods
		/// <summary>
		/// Helper method to get the character bitmap filename for this char.
		/// </summary>
		/// <param name="c">The char whose bitmap we want.</param>
		/// <returns>The path to the bitmap.</returns>
		protected string _getCharacterBitmap(char c)
		{
			string charName;
			switch (c)
			{
				case '!':
					charName = "ep";
					break;
				case '.':
					charName = "period";
					break;
				case '?':
					charName = "question";
					break;
				case ':':
					charName = "colon";
					break;
				case '-':
					charName = "minus";
					break;
				case ',':
					charName = "comma";
					break;
				case '"':
					charName = "doublequote";
					break;
				case '=':
					charName = "equal";
					break;
				case '+':
					charName = "plus";
					break;
				case '\'':
					charName = "quote";
					break;
				case ';':
					charName = "semicolon";
					break;
				// Letters and digits map straight to a file with the same name; punctuation needs
				// a spelled-out name, and any other character builds a path that may not exist.
				default:
					charName = c.ToString();
					break;
			}
			return @"data\ui\alpha\" + charName;
		}
		/// <summary>
		/// Based on the Appearance variable, run an algorithm to find the starting
		/// position for a character at the given position in the message.
		/// </summary>
		/// <param name="curLine">The line of the character.</param>
		/// <param name="i">The position of the character to calculate the start position of.</param>
		/// <returns>The position the given character should start at during appearance stage.</returns>
		protected Vector2 _CalculateStartPosition(int curLine, int i)
		{
			// Start positions come from the root size, so every preset starts relative to the
			// whole screen, not to the line.
			Vector2 res = _root.Size;
			Vector2 finPos = _charFinalPos[curLine][i];
			switch (_appear)
			{
				case PopupAppearance.None:
					return new Vector2(finPos.X, finPos.Y);
				case PopupAppearance.FromBottom:
					return new Vector2(finPos.X, res.Y + i * 80);
				case PopupAppearance.FromLeft:
					// The offset from the line's left edge is taken past its left end by one extra
					// half glyph, then tripled. This spreads the letters so the later ones start
					// farther out.
					int left = (int)(finPos.X - (res.X / 2f) - (_totalWidth[curLine] / 2f) - 40f);
					return new Vector2(left * 3, finPos.Y);
				case PopupAppearance.FromTop:
					// Each later letter starts 80 pixels higher, so letters enter one after
					// another although they all lerp over the same time.
					return new Vector2(finPos.X, -i * 80 - 80);
				case PopupAppearance.FromRight:
					int right = (int)(finPos.X - (res.X / 2f) + (_totalWidth[curLine] / 2f));
					return new Vector2(res.X + right * 3, finPos.Y);
				case PopupAppearance.Diagonal:
					// x is the final x reflected and doubled about the screen center. Example: on
					// a 1280 wide root, finPos.X 540 gives 640 - 200 = 440.
					int mid = (int)(res.X / 2f - 2f * ((res.X / 2f) - finPos.X));
					return new Vector2(mid, res.Y - i * 80 - 80f);
				case PopupAppearance.FromCorners:
					// Index modulo 8 cycles through the corners. x below 4 starts at the right
					// edge and i % 4 below 2 starts at the bottom; the odd and the selected
					// indices are pulled back by the glyph size so they start at the edge.
					int x = i % 8;
					int strtX = ((i % 8) < 4) ? (int)res.X : 0;
					int strtY = ((i % 4) < 2) ? (int)res.Y : 0;
					switch (x)
					{
						case 1:
						case 3:
						case 5:
						case 7:
							strtX -= (int)(_characters[curLine][i].Size.X);
							break;
					}
					switch (x)
					{
						case 0:
						case 3:
						case 5:
						case 6:
							strtY -= (int)(_characters[curLine][i].Size.Y);
							break;
					}
					return new Vector2(strtX, strtY);
				case PopupAppearance.CircleIn:
					// CircleIn starts every letter at the same point; the per-letter spread is the
					// time delay applied in _CalculateAppearancePosition.
					return new Vector2(res.X, res.Y / 4f);
			}
			
			return finPos;
		}
		/// <summary>
		/// Helper method to calculate the character bitmap position during the appearance stage.
		/// </summary>
		/// <param name="curLine">The line of the character.</param>
		/// <param name="i">The index of the character we are working on.</param>
		/// <param name="baseAppearPercent">The current percentage of the appearance stage that we're in.</param>
		/// <returns>The position of the character during the appearance stage.</returns>
		protected Vector2 _CalculateAppearancePosition(int curLine, int i, float baseAppearPercent)
		{
			Vector2 start = _charStartPos[curLine][i];
			Vector2 final = _charFinalPos[curLine][i];
			if (_appear == PopupAppearance.CircleIn)
			{
				Vector2 mid = _charMiddlePos[curLine][i];
				// Each letter's CircleIn timeline is delayed by 4% of the appear time per index,
				// so later letters can need more than 100% of the appear time to land.
				float timeOverAllot = Math.Max(0f, baseAppearPercent - (.04f * i));
				// The phases are 0 to 25% moving to the middle point, 25 to 90% one full circle
				// around the screen center with radius mid.Y, and 90 to 100% moving to the final
				// position.
				if (timeOverAllot <= .25f)
				{
					float ratio = timeOverAllot / .25f;
					return Vector2.Lerp(start, mid, ratio);
				}
				else if (timeOverAllot < .9f)
				{
					float ratio = (timeOverAllot - .25f) / (.65f);
					float angle = ratio * 2f * (float)Math.PI;
					Vector2 unit = new Vector2((float)Math.Sin(angle), (float)Math.Cos(angle));
					return _root.Size / 2f - unit * mid.Y;
				}
				else
				{
					float ratio = (timeOverAllot - .9f) / (.1f);
					return Vector2.Lerp(mid, final, Math.Min(1f, ratio));
				}
			}
			// The ratio is clamped to 1 so letters hold at their final position during the show
			// phase, when basePercent goes above 1.
			return Vector2.Lerp(start, final, Math.Min(1f, baseAppearPercent));
		}
		/// <summary>
		/// Helper method to determine the show adjustment vector for the given character.
		/// </summary>
		/// <param name="curLine">The line of the character.</param>
		/// <param name="i">The index of the character we are working on.</param>
		/// <param name="baseShowPercent">The base show percent.</param>
		/// <returns>A decent vector to go +- each X,Y coord.</returns>
		protected Vector2 _CalculateShowingAdjustment(int curLine, int i, float baseShowPercent)
		{
			Vector2 dir = new Vector2(0f, 0f);
			// The bit flags are as follows: 1 and 2 are a per-letter phased vertical and
			// horizontal wobble, offset by a tenth of a cycle per index; 4 and 8 are the same
			// motion for all letters. Each adds up to 12 pixels.
			if (((int)_show & 3) > 0)
			{
				float radicalPercent = baseShowPercent + i / 10f;
				if (((int)_show & (int)PopupShow.LetterSin) > 0)
					dir.Y += 12f * (float)Math.Sin(2.0 * Math.PI * radicalPercent);
				if (((int)_show & (int)PopupShow.LetterCos) > 0)
					dir.X += 12f * (float)Math.Cos(2.0 * Math.PI * radicalPercent);
			}
			if (((int)_show & (int)PopupShow.WordSin) > 0)
			{
				dir.Y += 12f * (float)Math.Sin(2.0 * Math.PI * baseShowPercent);
			}
			if (((int)_show & (int)PopupShow.WordCos) > 0)
			{
				dir.X += 12f * (float)Math.Cos(2.0 * Math.PI * baseShowPercent);
			}
			return dir;
		}
		/// <summary>
		/// Update: keeps track of time passed, runs a Lerp based on the appearance method.
		/// </summary>
		/// <param name="obj">Unused.</param>
		/// <param name="args">Carries the milliseconds between updates.</param>
		protected void _Update(object obj, ScheduledEventArguments args)
		{
			int ms = (int)(args.DataToSend);
			float seconds = ms / 1000f;
			_currentTime += seconds;
			// Percentages are fractions of the appear time and of one show cycle, so showPercent
			// counts cycles and can go far above 1.
			float basePercent = _currentTime / _appearTime;
			float showPercent = _currentTime / _showCycle;
			// The show motion is negative, and so skipped, until appearance ends, then it fades in
			// over the next 20% of the appear time. Flag 16 turns it on at full strength from the
			// start.
			float showAdjust = Math.Min(1f, (basePercent - 1f) / .2f);
			if (((int)_show & (int)PopupShow.AlwaysShow) > 0) showAdjust = 1f;
			for (int curLine = 0; curLine < _characters.Length; curLine++)
			{
				for (int i = 0; i < _characters[curLine].Length; i++)
				{
					if (_characters[curLine][i] != null)
					{
						Vector2 appearPos = _CalculateAppearancePosition(curLine, i, basePercent);
						Vector2 showPos = new Vector2(0f, 0f);
						if (showAdjust > 0f)
							showPos = this._CalculateShowingAdjustment(curLine, i, showPercent) * showAdjust;
						_characters[curLine][i].Position = appearPos + showPos;
					}
				}
			}
			
			// The message lives for appearTime plus showTime. After that it disposes itself and
			// frees the static slot; it is not rescheduled.
			if (_currentTime < _showTime + _appearTime)
				_updateSchId = Game.Instance.Engine.RealTimeSchedule.Schedule(ms,
					_Update, ms);
			else
			{
				Dispose();
				_message = null;
			}
		}
		#endregion
	}
}
