// Stand-in for the engine's GUI (GarageGames.Torque.GUI): the control tree, the canvas with its
// dialog layers, styles and fonts. Positions and sizes are real and are laid out again by the
// sizing rules when a parent is resized, since menu navigation is computed from them. Nothing is
// drawn; fonts are blank placeholder SpriteFonts sized from the size in their name.
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Materials;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.SceneGraph;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GarageGames.Torque.GUI
{
	/// <summary>
	/// The text colour slots; the game uses only the first.
	/// </summary>
	public enum CustomColor
	{
		ColorBase
	}

	public enum TextAlignment
	{
		JustifyLeft,
		JustifyCenter,
		JustifyRight
	}

	/// <summary>
	/// How a control follows its parent's width: Right keeps position and width, Left keeps the
	/// distance to the right edge, Width stretches, Center stays centred, Relative scales position
	/// and width, RelativeWidth scales the width.
	/// </summary>
	public enum HorizSizing
	{
		Right,
		Left,
		Width,
		Center,
		Relative,
		RelativeWidth
	}

	/// <summary>
	/// As HorizSizing, for the height: Bottom keeps, Top follows the bottom edge.
	/// </summary>
	public enum VertSizing
	{
		Bottom,
		Top,
		Height,
		Center,
		Relative,
		RelativeHeight
	}

	public class CustomColorCollection
	{
		readonly Dictionary<CustomColor, Color> _colors = new Dictionary<CustomColor, Color>();

		public Color this[CustomColor index]
		{
			get { Color c; return _colors.TryGetValue(index, out c) ? c : Color.Black; }
			set { _colors[index] = value; }
		}
	}

	public class GUIStyle
	{
		public bool Focusable { get; set; }
	}

	public class GUIBitmapStyle : GUIStyle
	{
		public bool SizeToBitmap { get; set; }
	}

	public class GUITextStyle : GUIStyle
	{
		readonly CustomColorCollection _textColor = new CustomColorCollection();
		string _fontType;
		Resource<SpriteFont> _font;

		public TextAlignment Alignment { get; set; }
		public string Bitmap { get; set; }
		public bool HasBorder { get; set; }
		public bool IsOpaque { get; set; }
		public RenderMaterial Material { get; set; }
		public bool SizeToText { get; set; }
		public CustomColorCollection TextColor { get { return _textColor; } }

		/// <summary>
		/// "data\fonts\&lt;face&gt; &lt;size&gt;".
		/// </summary>
		public string FontType
		{
			get { return _fontType; }
			set { _fontType = value; _font = null; }
		}

		public Resource<SpriteFont> Font
		{
			get
			{
				if (_font == null)
					_font = new Resource<SpriteFont>(() => PlaceholderFont.Create(_fontType));
				return _font;
			}
		}
	}

	public class GUIButtonStyle : GUITextStyle { }

	public class GUIMLTextStyle : GUITextStyle
	{
		public bool AutoSizeHeightOnly { get; set; }
	}

	public class GUISplashStyle : GUIStyle
	{
		public string Bitmap { get; set; }
		public float FadeInSec { get; set; }
		public float FadeWaitSec { get; set; }
		public float FadeOutSec { get; set; }
		public bool PreserveAspectRatio { get; set; }
	}

	/// <summary>
	/// Blank placeholder fonts: every printable character is a blank glyph of 0.55 em, lines are
	/// 1.2 em, the em taken from the number at the end of the font name.
	/// </summary>
	static class PlaceholderFont
	{
		internal static SpriteFont Create(string fontType)
		{
			int size = 16;
			if (fontType != null)
				int.TryParse(fontType.Substring(fontType.LastIndexOf(' ') + 1), out size);
			int width = (int)System.Math.Ceiling(size * 0.55f);
			List<Rectangle> glyphs = new List<Rectangle>();
			List<Rectangle> cropping = new List<Rectangle>();
			List<char> characters = new List<char>();
			List<Vector3> kerning = new List<Vector3>();
			for (char c = ' '; c <= '~'; c++)
			{
				characters.Add(c);
				glyphs.Add(new Rectangle(0, 0, width, size));
				cropping.Add(new Rectangle(0, 0, width, size));
				kerning.Add(new Vector3(0, width, 0));
			}
			return new SpriteFont(null, glyphs, cropping, characters, (int)(size * 1.2f), 0, kerning, '?');
		}
	}

	/// <summary>
	/// A GUI control: a rectangle in its parent (its Folder), with children laid out again by their
	/// sizing rules when it is resized.
	/// </summary>
	public class GUIControl : TorqueFolder
	{
		Vector2 _position;
		Vector2 _size;
		GUIStyle _style;

		public GUIControl()
		{
			Visible = true;
		}

		public Vector2 Position
		{
			get { return _position; }
			set { SetBounds(value, _size); }
		}

		public Vector2 Size
		{
			get { return _size; }
			set { SetBounds(_position, value); }
		}

		public HorizSizing HorizSizing { get; set; }
		public VertSizing VertSizing { get; set; }
		public bool Visible { get; set; }
		public int Layer { get; set; }

		public GUIStyle Style
		{
			get { return _style; }
			set { _OnNewStyle(value); }
		}

		public virtual void SetBounds(Vector2 position, Vector2 size)
		{
			Vector2 oldSize = _size;
			_position = position;
			_size = size;
			if (oldSize != size)
				foreach (TorqueObject child in Children)
					if (child is GUIControl)
						(child as GUIControl)._ParentResized(oldSize, size);
		}

		public virtual void OnAddToFolder() { }

		public virtual void OnRemoveFromFolder() { }

		public virtual void OnRender(Vector2 offset, RectangleF updateRect) { }

		protected virtual bool _OnNewStyle(GUIStyle style)
		{
			_style = style;
			return true;
		}

		protected virtual void _OnSleep() { }

		/// <summary>
		/// Puts this control and its children to sleep, children first.
		/// </summary>
		internal void Sleep()
		{
			foreach (TorqueObject child in Children)
				if (child is GUIControl)
					(child as GUIControl).Sleep();
			_OnSleep();
		}

		internal override void _OnLeaveFolder() { OnRemoveFromFolder(); }

		internal override void _OnEnterFolder() { OnAddToFolder(); }

		void _ParentResized(Vector2 oldParent, Vector2 newParent)
		{
			Vector2 pos = _position;
			Vector2 size = _size;
			_Resize(HorizSizing, (int)HorizSizing.Left, oldParent.X, newParent.X, ref pos.X, ref size.X);
			_Resize((HorizSizing)(int)VertSizing, (int)VertSizing.Top, oldParent.Y, newParent.Y, ref pos.Y, ref size.Y);
			SetBounds(pos, size);
		}

		/// <summary>
		/// One axis of the sizing rules; the vertical rules share the horizontal values.
		/// </summary>
		static void _Resize(HorizSizing rule, int farAnchor, float oldExtent, float newExtent, ref float pos, ref float size)
		{
			float scale = oldExtent != 0 ? newExtent / oldExtent : 1.0f;
			switch (rule)
			{
				case HorizSizing.Left:
					pos += newExtent - oldExtent;
					break;
				case HorizSizing.Width:
					size += newExtent - oldExtent;
					break;
				case HorizSizing.Center:
					pos = (newExtent - size) * 0.5f;
					break;
				case HorizSizing.Relative:
					pos *= scale;
					size *= scale;
					break;
				case HorizSizing.RelativeWidth:
					size *= scale;
					break;
			}
		}
	}

	public class GUIBitmap : GUIControl
	{
		public string Bitmap { get; set; }
	}

	public class GUIText : GUIControl
	{
		string _text;

		public virtual string Text
		{
			get { return _text; }
			set { _text = value; }
		}
	}

	public class GUIMLText : GUIControl
	{
		public string Text { get; set; }
	}

	public class GUIButton : GUIControl
	{
		public string ButtonText { get; set; }
	}

	public class GUISplash : GUIControl { }

	public class GUISceneview : GUIControl
	{
		public ISceneCamera Camera { get; set; }
	}

	/// <summary>
	/// The screen: a content scene view named "DefaultSceneView" under dialog layers.
	/// </summary>
	public class GUICanvas : GUIControl
	{
		static GUICanvas _instance;
		readonly List<GUIControl> _dialogs = new List<GUIControl>();

		public static GUICanvas Instance { get { return _instance; } }

		internal GUICanvas(Vector2 size)
		{
			_instance = this;
			Size = size;
			GUISceneview content = new GUISceneview();
			content.Name = "DefaultSceneView";
			content.Size = size;
			content.Folder = this;
			TorqueObjectDatabase.Instance.Register(content);
		}

		public void PushDialogControl(GUIControl control, int layer)
		{
			_dialogs.Remove(control);
			control.Layer = layer;
			int i = _dialogs.Count;
			while (i > 0 && _dialogs[i - 1].Layer > layer)
				i--;
			_dialogs.Insert(i, control);
		}

		public void PopDialogControl(GUIControl control)
		{
			if (_dialogs.Remove(control))
				control.Sleep();
		}
	}
}
