/*
 * Builds a confirmation screen for quitting: a backdrop stretched to the root size holds a centred
 * panel with a title, a message and two labelled buttons. Each button has a hidden red highlight
 * bitmap at the same position and size. The highlights, not the buttons, are registered through
 * AddButton, each with a handler found by name through reflection. Both handlers act only when
 * value is false. Continue and Back go to a setup screen chosen by the constructor flag, and Quit
 * exits the game.
 */
using GarageGames.Torque.GUI;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Platform;
using GarageGames.Torque.T3D;
using GarageGames.Torque.Materials;
using GarageGames.Torque.XNA;
using Microsoft.Xna.Framework;
using Graph = Microsoft.Xna.Framework.Graphics;

namespace NsMinigolf
{
	public class ExitMenu : Menu
	{
		/// <summary>
		/// Set once in the constructor; decides whether Continue and Back lead to the main setup
		/// screen or the player setup screen.
		/// </summary>
		protected bool _fromMainMenu;
		public ExitMenu(bool fromMainMenu)
		{
			_fromMainMenu = fromMainMenu;
			_autoFocus = true;

			// Shared by the panel and both highlights; the backdrop gets its own default style
			// instead.
			GUIBitmapStyle bitmapStyle = new GUIBitmapStyle();
			bitmapStyle.SizeToBitmap = true;

			GUIButtonStyle buttonStyle = new GUIButtonStyle();
			buttonStyle.FontType = "data\\fonts\\Engravers MT 20";
			buttonStyle.TextColor[CustomColor.ColorBase] = new Graph.Color(255, 250, 200);
			buttonStyle.Alignment = GarageGames.Torque.GUI.TextAlignment.JustifyCenter;

			GUIBitmap backdrop = new GUIBitmap();
			backdrop.Style = new GUIBitmapStyle();
			backdrop.Bitmap = "data\\ui\\backdrop";
			backdrop.Visible = true;
			backdrop.Size = new Vector2(800f, 600f);
			backdrop.HorizSizing = HorizSizing.Width;
			backdrop.VertSizing = VertSizing.Height;

			GUIBitmap panel = new GUIBitmap();
			panel.Style = bitmapStyle;
			panel.Bitmap = "data\\ui\\panel-half-half";
			panel.Visible = true;
			// These numbers centre the panel on an 800x600 layout: (800 - 323) / 2 = 238.5 and
			// (600 - 310) / 2 = 145.
			panel.Position = new Vector2(239f, 145f);
			panel.Size = new Vector2(323f, 310f);
			panel.HorizSizing = HorizSizing.Center;
			panel.VertSizing = VertSizing.Center;
			panel.Folder = backdrop;

			GUITextShadow titleText = new GUITextShadow();
			titleText.Style = UIHelper.CreateTextStyle("Joint by Pizzadude", 32, new Graph.Color(224, 192, 0), GarageGames.Torque.GUI.TextAlignment.JustifyCenter);
			titleText.ShadowColor = new Graph.Color(0, 0, 0, 96);
			titleText.Visible = true;
			titleText.Text = "Quit Minigolf";
			titleText.Position = new Vector2(0f, 45f);
			titleText.Size = new Vector2(323f, 40f);
			titleText.Folder = panel;

			GUIMLText messageText = new GUIMLText();
			messageText.Style = UIHelper.CreateMLTextStyle("Arial Bold", 28, new Graph.Color(59, 55, 12), GarageGames.Torque.GUI.TextAlignment.JustifyCenter);
			messageText.Visible = true;
			messageText.Text = "Are you sure you want\nto quit Minigolf Mania?";
			messageText.Position = new Vector2(10f, 104f);
			messageText.Size = new Vector2(303f, 120f);
			messageText.Folder = panel;

			GUIButton quitButton = new GUIButton();
			quitButton.Style = buttonStyle;
			quitButton.Visible = true;
			quitButton.ButtonText = "Quit";
			// Quit sits at x 4 and Continue at x 200; with a width of 120, Continue ends at 320,
			// inside the 323-wide panel.
			quitButton.Position = new Vector2(4f, 275f);
			quitButton.Size = new Vector2(120f, 30f);
			quitButton.Folder = panel;

			GUIBitmap quitHighlight = new GUIBitmap();
			quitHighlight.Style = bitmapStyle;
			quitHighlight.Bitmap = "data\\ui\\hiliteRed";
			quitHighlight.Visible = false;
			// Must match the Quit button's position and size exactly, because this bitmap is what
			// gets registered as the menu entry for Quit.
			quitHighlight.Position = new Vector2(4f, 275f);
			quitHighlight.Size = new Vector2(120f, 30f);
			quitHighlight.Folder = panel;

			GUIButton continueButton = new GUIButton();
			continueButton.Style = buttonStyle;
			continueButton.Visible = true;
			continueButton.ButtonText = "Continue";
			continueButton.Position = new Vector2(200f, 275f);
			continueButton.Size = new Vector2(120f, 30f);
			continueButton.Folder = panel;

			GUIBitmap continueHighlight = new GUIBitmap();
			continueHighlight.Style = bitmapStyle;
			continueHighlight.Bitmap = "data\\ui\\hiliteRed";
			continueHighlight.Visible = false;
			continueHighlight.Position = new Vector2(200f, 275f);
			continueHighlight.Size = new Vector2(120f, 30f);
			continueHighlight.Folder = panel;
			// The backdrop is attached only after its children are built, and its 800x600 design
			// size is then replaced by the root's actual size.
			backdrop.Folder = _root;
			backdrop.Size = _root.Size;

			// GetMethod finds only public members by this exact name and returns null if none
			// matches, so renaming OnExit or OnContinue breaks these entries without a compile
			// error.
			AddButton(new MenuButton(quitHighlight, this.GetType().GetMethod("OnExit"), null));
			AddButton(new MenuButton(continueHighlight, this.GetType().GetMethod("OnContinue"), null));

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
			// Calls with true do nothing; only a false value triggers the change of screen.
			if (!value)
			{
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
			// Like OnContinue, this acts only on false, so a true call never exits.
			if (!value)
			{
				Game.Instance.Exit();
			}
		}
	}
}
