/*
 * Presents four game modes as a 2 by 2 grid of tiles inside a centred panel, with a multi-line
 * description of the focused mode below and shoulder-button icons for moving to neighbouring setup
 * screens. Each tile is registered as a menu button whose extra value is its mode index. Moving
 * focus writes that index into the shared GameModeInfo.GameMode, then redraws the red marker and
 * the description through _updateScreen. Releasing a tile or RT opens SetupCourseHoleScreen, while
 * releasing LT or pressing back opens SetupPlayerScreen.
 */
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GarageGames.Torque.Util;
using GarageGames.Torque.Materials;
using GarageGames.Torque.Platform;
using GarageGames.Torque.XNA;
using GarageGames.Torque.SceneGraph;
using NsMinigolf;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.GUI;
namespace NsMinigolf
{
    public class SetupModeScreen : Menu
    {

        /// <summary>
        /// Holds the id that AddButton returned for each mode tile, indexed by mode. _updateScreen
        /// compares these ids with GetButtonNumber to find the focused tile.
        /// </summary>
        private int[] _mbMode;

        /// <summary>
        /// One red overlay per tile, shown only on the tile that matches GameModeInfo.GameMode.
        /// </summary>
        private GUIBitmap[] _modeOver;
        private GUIMLText _modeExplanation;
        private GUIBitmap _buttonRt;
        private GUIBitmap _buttonLt;
        
        public SetupModeScreen()
            : base()
        {
            _autoFocus = true;
            GUIBitmapStyle guiBitmapStyle = new GUIBitmapStyle();
            guiBitmapStyle.SizeToBitmap = true;
            GUITextStyle guiTitleTextStyle = new GUITextStyle();
            guiTitleTextStyle.FontType = "data\\fonts\\Tahoma Bold 22";
            guiTitleTextStyle.TextColor[CustomColor.ColorBase] = new Color(224, 192, 0);
            guiTitleTextStyle.SizeToText = false;
            GUIMLTextStyle guiMlTextStyle = new GUIMLTextStyle();
            guiMlTextStyle.FontType = "data\\fonts\\Arial Bold 24";
            guiMlTextStyle.TextColor[CustomColor.ColorBase] = new Color(59, 55, 12);
            guiMlTextStyle.Alignment = TextAlignment.JustifyCenter;
            guiMlTextStyle.SizeToText = true;
            guiMlTextStyle.AutoSizeHeightOnly = true;
            GUIButtonStyle guiButton = new GUIButtonStyle();
            guiButton.FontType = "data\\fonts\\Engravers MT 18";
            guiButton.TextColor[CustomColor.ColorBase] = new Color(255, 250, 200);
            guiButton.Alignment = TextAlignment.JustifyCenter;
            GUIBitmap background = new GUIBitmap();
            background.Style = new GUIBitmapStyle();
            background.Bitmap = "data\\ui\\backdrop";
            background.Visible = true;
            background.Size = new Vector2(800f, 600f);
            background.HorizSizing = HorizSizing.Width;
            background.VertSizing = VertSizing.Height;
            // Framework for other GUI controls
            GUIBitmap frame = new GUIBitmap();
            frame.Style = guiBitmapStyle;
            frame.Bitmap = "data\\ui\\panel-full";
            frame.Visible = true;
            frame.Position = new Vector2(120, 90);
            frame.Size = new Vector2(560, 420);
            frame.HorizSizing = HorizSizing.Center;
            frame.VertSizing = VertSizing.Center;
            frame.Folder = background;

            // These arrays are locals because the tiles live on under frame. Only the red overlays
            // are needed later, so only they are kept in the _modeOver field.
            GUIBitmap[] _modeSelect = new GUIBitmap[4];
            GUIBitmap[] _modeOut = new GUIBitmap[4];
            GUITextShadow[] _modeText = new GUITextShadow[4];

            _modeOver = new GUIBitmap[4];
            for (int i = 0; i < 4; i++)
            {
                // Tile i goes to column i % 2 and row i / 2, with steps of 197 pixels across and
                // 119 down. That puts tile 0 at (83, 90), tile 1 at (280, 90), tile 2 at (83, 209)
                // and tile 3 at (280, 209).
                float xoffset = 83 + 197 * (i % 2);
                float yoffset = 90 + 119 * (i / 2);
                _modeSelect[i] = new GUIBitmap();
                _modeSelect[i].Style = guiBitmapStyle;
                // Tiles 0 to 2 build their image path from the GameMode enum name for their index,
                // while tile 3 uses a fixed path.
                if (i == 3)
                    _modeSelect[i].Bitmap = "data\\ui\\setup\\mode_sr";
                else
                    _modeSelect[i].Bitmap = "data\\ui\\setup\\mode_" + (GameMode)i;
                _modeSelect[i].Visible = true;
                _modeSelect[i].Position = new Vector2(xoffset, yoffset);
                _modeSelect[i].Size = new Vector2(198, 120);
                _modeSelect[i].Folder = frame;

                _modeOut[i] = new GUIBitmap();
                _modeOut[i].Style = guiBitmapStyle;
                _modeOut[i].Bitmap = "data\\ui\\setup\\setupHiliteOver";
                // This hidden highlight is passed to the MenuButton created later as that tile's
                // visual.
                _modeOut[i].Visible = false;
                _modeOut[i].Position = new Vector2(0, 0);
                _modeOut[i].Size = new Vector2(197, 119);
                _modeOut[i].Folder = _modeSelect[i];

                _modeOver[i] = new GUIBitmap();
                _modeOver[i].Style = guiBitmapStyle;
                _modeOver[i].Bitmap = "data\\ui\\hiliteRed";
                _modeOver[i].Visible = false;
                _modeOver[i].Position = new Vector2(0, 0);
                _modeOver[i].Size = new Vector2(198, 120);
                _modeOver[i].Folder = _modeSelect[i];
                
                
                _modeText[i] = new GUITextShadow();
                _modeText[i].Style = guiTitleTextStyle;
                _modeText[i].ShadowColor = new Color(0, 0, 0, 112);
                _modeText[i].Visible = true;
                // The label comes from GameModeInfo.GameModeText by index, so that array needs at
                // least four entries.
                _modeText[i].Text = GameModeInfo.GameModeText[i];
                _modeText[i].Position = new Vector2(4, 0);
                _modeText[i].Size = new Vector2(186, 20);
                _modeText[i].Folder = _modeSelect[i];
                
            }
            _modeExplanation = new GUIMLText();
            _modeExplanation.Style = guiMlTextStyle;
            _modeExplanation.Visible = true;
            // Placeholder text that _updateScreen replaces with the focused mode's description
            // before ToggleMenu runs.
            _modeExplanation.Text = "Normal";
            _modeExplanation.Position = new Vector2(48, 329);
            _modeExplanation.Size = new Vector2(464, 4);
            _modeExplanation.Folder = frame;

            GUIBitmap lowerFull = new GUIBitmap();
            lowerFull.Style = guiBitmapStyle;
            lowerFull.Bitmap = "data\\ui\\lowerFull";
            lowerFull.Visible = true;
            lowerFull.Position = new Vector2(0, 380);
            lowerFull.Size = new Vector2(560, 40);
            lowerFull.Folder = frame;


            GUIBitmap upperLeft = new GUIBitmap();
            upperLeft.Style = guiBitmapStyle;
            upperLeft.Bitmap = "data\\ui\\upperLeft";
            upperLeft.Visible = true;
            upperLeft.Position = new Vector2(0, 40);
            upperLeft.Size = new Vector2(130, 40);
            upperLeft.Folder = frame;

            GUIBitmap upperRight = new GUIBitmap();
            upperRight.Style = guiBitmapStyle;
            upperRight.Bitmap = "data\\ui\\upperRight";
            upperRight.Visible = true;
            upperRight.Position = new Vector2(430, 40);
            upperRight.Size = new Vector2(130, 40);
            upperRight.Folder = frame;

            _buttonLt = new GUIBitmap();
            _buttonLt.Style = guiBitmapStyle;
            _buttonLt.Bitmap = "data\\ui\\setup\\icon_lt";
            _buttonLt.Visible = true;
            _buttonLt.Position = new Vector2(4, 10);
            _buttonLt.Size = new Vector2(96, 32);
            _buttonLt.Folder = frame; 

            _buttonRt = new GUIBitmap();
            _buttonRt.Style = guiBitmapStyle;
            _buttonRt.Bitmap = "data\\ui\\setup\\icon_rt";
            _buttonRt.Visible = true;
            _buttonRt.Position = new Vector2(456, 10);
            _buttonRt.Size = new Vector2(96, 32);
            _buttonRt.Folder = frame; 

            GUIButton title = new GUIButton();
            title.Style = guiButton;
            title.Visible = true;
            title.ButtonText = "Mode Selection";
            title.Position = new Vector2(220, 385);
            title.Size = new Vector2(120, 30);
            title.Folder = frame;

            GUIBitmap titleFocus = new GUIBitmap();
            titleFocus.Style = guiBitmapStyle;
            titleFocus.Bitmap = "data\\ui\\hilite";
            titleFocus.Visible = true;
            // This highlight sits 7 pixels left of the Mode Selection label and is 15 pixels
            // wider, so it frames the label.
            titleFocus.Position = new Vector2(213, 385);
            titleFocus.Size = new Vector2(135, 30);
            titleFocus.Folder = frame;

            GUIButton ballSelectButton = new GUIButton();
            ballSelectButton.Style = guiButton;
            ballSelectButton.Visible = true;
            ballSelectButton.ButtonText = "Ball Selection";
            ballSelectButton.Position = new Vector2(4, 44);
            ballSelectButton.Size = new Vector2(120, 30);
            ballSelectButton.Folder = frame;

            GUIButton courseHoleSelectButton = new GUIButton();
            courseHoleSelectButton.Style = guiButton;
            courseHoleSelectButton.Visible = true;
            courseHoleSelectButton.ButtonText = "Hole Selection";
            courseHoleSelectButton.Position = new Vector2(436, 44);
            courseHoleSelectButton.Size = new Vector2(120, 30);
            courseHoleSelectButton.Folder = frame;

            background.Folder = _root;
            background.Size = _root.Size;

            // Buttons are registered in mode order, and each calls OnSetMode by reflection with
            // its index as the extra value. The current mode's button is focused by selecting the
            // last entry of _buttonList, which relies on AddButton having just appended it.
            _mbMode = new int[4];
            for (int i = 0; i < 4; i++)
            {
                _mbMode[i] = AddButton(new MenuButton(_modeOut[i], this.GetType().GetMethod("OnSetMode"), i));
                if (i == (int)GameModeInfo.GameMode)
                {
                    SetButton(_buttonList.Count - 1);
                }
            }
            // Runs after focus is set, so the marker and the description match the current mode
            // from the first frame.
            _updateScreen();
            ToggleMenu();
        }

        /// <summary>
        /// value is true while the button is held, which shows the highlighted icon. It is false on
        /// release, which restores the plain icon and switches screens. Base handling runs first.
        /// </summary>
        public override void OnSpecialClick(SpecialButton button, bool value)
        {
            base.OnSpecialClick(button, value);
            // Check button type
            if (button == SpecialButton.LT)
            {
                _buttonLt.Bitmap = value ? "data\\ui\\setup\\icon_lt_h" : "data\\ui\\setup\\icon_lt";
                if (!value) 
                {
                    Game.Instance.SetMenu(new SetupPlayerScreen());
                }
            }
            if (button == SpecialButton.RT)
            {
                _buttonRt.Bitmap = value ? "data\\ui\\setup\\icon_rt_h" : "data\\ui\\setup\\icon_rt";
                if (!value)
                {
                    Game.Instance.SetMenu(new SetupCourseHoleScreen());
                }
            }
        }

        public override void OnBackClick(bool value)
        {
            base.OnBackClick(value);
            // Switches to SetupPlayerScreen for either value, whereas the shoulder buttons wait
            // for release.
            Game.Instance.SetMenu(new SetupPlayerScreen());
        }
      
        public override void OnMove(int x, int y, bool value)
        {
            base.OnMove(x, y, value);
            // Once base handling has moved focus, the focused button's extra value (its mode
            // index) becomes the global mode. So browsing alone changes the selected mode, and no
            // confirmation is needed.
            GameModeInfo.GameMode = (GameMode)(int)GetButton().extravariable;
            _updateScreen();
        }

        /// <summary>
        /// Called by reflection for each tile. On release it moves on to SetupCourseHoleScreen; the
        /// mode itself is stored by OnMove, not here.
        /// </summary>
        public void OnSetMode(bool value, int number)
        {
            if (!value)
                Game.Instance.SetMenu(new SetupCourseHoleScreen());
        }
        protected void _updateScreen()
        {
            // n starts as the stored mode and is replaced by the index of the tile whose id
            // matches the focused button. For example, with focus on the third tile, n becomes 2
            // and GameModeDesc[2] is shown.
            int n = (int)GameModeInfo.GameMode;
            for (int i = 0; i < 4; i++)
            {
                _modeOver[i].Visible = (i == (int)GameModeInfo.GameMode);
                if (GetButtonNumber() == _mbMode[i])
                    n = i;
                
            }
            UIHelper.SetText(_modeExplanation, GameModeInfo.GameModeDesc[n]);
        }

    }
}
