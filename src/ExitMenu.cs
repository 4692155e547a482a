using GarageGames.Torque.GUI;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Platform;
using GarageGames.Torque.T3D;
using GarageGames.Torque.Materials;
using GarageGames.Torque.XNA;
using GarageGames.Torque.Game;
using Microsoft.Xna.Framework;
using Graph = Microsoft.Xna.Framework.Graphics;

namespace NsMinigolf
{
	public class ExitMenu : Menu
	{
		protected bool _fromMainMenu;
		public ExitMenu(bool fromMainMenu)
		{
			_fromMainMenu = fromMainMenu;
			_autoFocus = true;

			GUIStyle defaultStyle = new GUIStyle();
			defaultStyle.Focusable = false;

			GUIBitmapStyle bitmapStyle1 = new GUIBitmapStyle();
			bitmapStyle1.SizeToBitmap = true;

			GUIButtonStyle button2style = new GUIButtonStyle();
			button2style.FontType = "data\\fonts\\Engravers MT 20";
			button2style.TextColor[CustomColor.ColorBase] = new Graph.Color(255, 250, 200);
			button2style.Alignment = GarageGames.Torque.GUI.TextAlignment.JustifyCenter;

			GUIBitmap guibitmap3 = new GUIBitmap();
			guibitmap3.Style = new GUIBitmapStyle();
			guibitmap3.Bitmap = "data\\ui\\backdrop";
			guibitmap3.Visible = true;
			guibitmap3.Size = new Vector2(800f, 600f);
			guibitmap3.HorizSizing = HorizSizing.Width;
			guibitmap3.VertSizing = VertSizing.Height;

			GUIBitmap guibitmap4 = new GUIBitmap();
			guibitmap4.Style = bitmapStyle1;
			guibitmap4.Bitmap = "data\\ui\\panel-half-half";
			guibitmap4.Visible = true;
			// 239 + 323 + 238 = 800 and 145 + 310 + 145 = 600, so the panel starts centred on an
			// 800x600 layout before Center sizing keeps it there.
			guibitmap4.Position = new Vector2(239f, 145f);
			guibitmap4.Size = new Vector2(323f, 310f);
			guibitmap4.HorizSizing = HorizSizing.Center;
			guibitmap4.VertSizing = VertSizing.Center;
			guibitmap4.Folder = guibitmap3;

			GUITextShadow guitext5 = new GUITextShadow();
			guitext5.Style = UIHelper.CreateTextStyle("Joint by Pizzadude", 32, new Graph.Color(224, 192, 0), GarageGames.Torque.GUI.TextAlignment.JustifyCenter);
			guitext5.ShadowColor = new Graph.Color(0, 0, 0, 96);
			guitext5.Visible = true;
			guitext5.Text = "Quit Minigolf";
			guitext5.Position = new Vector2(0f, 45f);
			guitext5.Size = new Vector2(323f, 40f);
			guitext5.Folder = guibitmap4;

			GUIMLText guiml6 = new GUIMLText();
			guiml6.Style = UIHelper.CreateMLTextStyle("Arial Bold", 28, new Graph.Color(59, 55, 12), GarageGames.Torque.GUI.TextAlignment.JustifyCenter);
			guiml6.Visible = true;
			guiml6.Text = "Are you sure you want\nto quit Minigolf Mania?";
			guiml6.Position = new Vector2(10f, 104f);
			guiml6.Size = new Vector2(303f, 120f);
			guiml6.Folder = guibitmap4;

			GUIButton guibutton7 = new GUIButton();
			guibutton7.Style = button2style;
			guibutton7.Visible = true;
			guibutton7.ButtonText = "Quit";
			guibutton7.Position = new Vector2(4f, 275f);
			guibutton7.Size = new Vector2(120f, 30f);
			guibutton7.Folder = guibitmap4;

			GUIBitmap guibitmap8 = new GUIBitmap();
			guibitmap8.Style = bitmapStyle1;
			guibitmap8.Bitmap = "data\\ui\\hiliteRed";
			// Hidden until the menu highlights it.
			guibitmap8.Visible = false;
			guibitmap8.Position = new Vector2(4f, 275f);
			guibitmap8.Size = new Vector2(120f, 30f);
			guibitmap8.Folder = guibitmap4;

			GUIButton guibutton9 = new GUIButton();
			guibutton9.Style = button2style;
			guibutton9.Visible = true;
			guibutton9.ButtonText = "Continue";
			guibutton9.Position = new Vector2(200f, 275f);
			guibutton9.Size = new Vector2(120f, 30f);
			guibutton9.Folder = guibitmap4;

			GUIBitmap guibitmap10 = new GUIBitmap();
			guibitmap10.Style = bitmapStyle1;
			guibitmap10.Bitmap = "data\\ui\\hiliteRed";
			guibitmap10.Visible = false;
			guibitmap10.Position = new Vector2(200f, 275f);
			guibitmap10.Size = new Vector2(120f, 30f);
			guibitmap10.Folder = guibitmap4;
			// The backdrop is attached to the root last and resized to it; with Width/Height
			// sizing it then stretches from the 800x600 layout to the real screen.
			guibitmap3.Folder = _root;
			guibitmap3.Size = _root.Size;

			// Highlight bitmaps, not the buttons, are registered as menu entries; each highlight
			// sits at the same position and size as its button so it overlays it when selected.
			AddButton(new MenuButton(guibitmap8, this.GetType().GetMethod("OnExit"), null));
			AddButton(new MenuButton(guibitmap10, this.GetType().GetMethod("OnContinue"), null));

			ToggleMenu();
		}

		public override void OnBackClick(bool value)
		{
			base.OnBackClick(value);
			// Back does what Continue does, on release: it returns to the screen that opened this
			// menu.
			OnContinue(value);
		}

		public void OnContinue(bool value)
		{
			// Acts only when value is false, so a true call does nothing; the same rule holds in
			// OnExit.
			if (!value)
			{
				// Returns to whichever screen opened this menu, as recorded by the constructor
				// flag.
				if (_fromMainMenu)
				{
					Game.Instance.SetMenu(new SetupMainScreen());
				}
				else
				{
					Game.Instance.SetMenu(new SetupPlayerScreen());
				}
			}
		}

		public void OnExit(bool value)
		{
			if (!value)
			{
				Game.Instance.Exit();
			}
		}
	}
}
