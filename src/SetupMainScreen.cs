/*
 * Builds the main game-setup menu: a centred panel that summarises the players, the game mode and
 * the course and holes, with Play, Help, Buy Now and Quit buttons along the bottom. The
 * constructor builds the control tree and registers each button's red highlight bitmap as a menu
 * entry. Each entry is bound by reflection to a public OnClick handler. It then calls
 * _updateScreen to fill the placeholder texts and bitmap names from GameModeInfo, and starts the
 * shell music. Every handler acts only on its false call. OnBuyFullGame moves the selection to
 * Play and refreshes the screen, because _updateScreen decides which buttons are shown and enabled
 * from Guide.IsTrialMode.
 */
using System;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Materials;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Sim;
using GarageGames.Torque.XNA;
using GarageGames.Torque.RenderManager;
using GarageGames.Torque.Util;
using GarageGames.Torque.SceneGraph;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace NsMinigolf
{
    /// <summary>
    /// Setup hub screen built on the Menu base; its handlers switch to other screens through
    /// Game.Instance.SetMenu or start the course.
    /// </summary>
    public class SetupMainScreen : Menu
    {
        /// <summary>
        /// Index returned by AddButton for Play, kept so OnBuyFullGame can select this entry with
        /// SetButton.
        /// </summary>
        private int _mbPlay;
        /// <summary>
        /// Index of the first Help entry, enabled by _updateScreen only outside trial mode.
        /// </summary>
        private int _mbHelp1;
        /// <summary>
        /// Index of the second Help entry, enabled by _updateScreen only in trial mode.
        /// </summary>
        private int _mbHelp2;
        /// <summary>
        /// Index of the Buy Now entry, enabled by _updateScreen only in trial mode.
        /// </summary>
        private int _mbBuyNow;

        private GUIBitmap _playerImage;
        /// <summary>
        /// One row per player slot, four in all; _updateScreen hides the rows past the current
        /// player count by hiding their folder.
        /// </summary>
        private GUIControl[] _playerFolder;
        /// <summary>
        /// Name labels, one inside each row of _playerFolder at the same index.
        /// </summary>
        private GUITextShadow[] _playerName;
        /// <summary>
        /// Starts hidden and covers the whole 280x170 player image; the "Change Players" caption is
        /// placed inside it.
        /// </summary>
        private GUIBitmap _playerHighlight;
        
        private GUIBitmap _modeImage;
        private GUIText _modeSummary;
        private GUIBitmap _modeHighlight;

        private GUIButton _buttonHelp;
        private GUIButton _buttonHelp2;
        private GUIButton _buttonBuyNow;

        private GUIBitmap _courseSummaryImage;
        private GUIText _courseSummaryText1;
        private GUIText _courseSummaryText2;
        private GUIBitmap _courseHighlight;
        
        /// <summary>
        /// Bitmap swapped between the plain and the "_h" icon by OnSpecialClick while LT is held.
        /// </summary>
        private GUIBitmap _buttonLt;

        public SetupMainScreen()
        {
            _autoFocus = true;

            // Styles
            GUIStyle emptyStyle = new GUIStyle() { Focusable = false };
            // Shared by most bitmaps here; with SizeToBitmap off, each control keeps the Size
            // given in its initializer.
            GUIBitmapStyle bitmapStyle = new GUIBitmapStyle() { SizeToBitmap = false };
            GUITextStyle guiMenu2 = new GUITextStyle() { FontType = "data\\fonts\\Tahoma Bold 24", SizeToText = false };
            guiMenu2.TextColor[CustomColor.ColorBase] = new Color(206, 211, 111);
            GUITextStyle guiMenu3 = new GUITextStyle() { FontType = "data\\fonts\\Tahoma Bold 24", SizeToText = false };
            guiMenu3.TextColor[CustomColor.ColorBase] = new Color(224, 192, 0);
            GUITextStyle guiMenu4 = new GUITextStyle() { FontType = "data\\fonts\\Tahoma Bold 24", Alignment = TextAlignment.JustifyCenter, SizeToText = false };
            guiMenu4.TextColor[CustomColor.ColorBase] = new Color(224, 192, 0);
            GUITextStyle guiMenu1 = new GUITextStyle() { FontType = "data\\fonts\\Tahoma Bold 28", SizeToText = false };
            guiMenu1.TextColor[CustomColor.ColorBase] = new Color(224, 192, 0);
            GUITextStyle guiBottomMenuYellow = new GUITextStyle() { FontType = "data\\fonts\\Joint by Pizzadude 28", Alignment = TextAlignment.JustifyRight, SizeToText = false };
            guiBottomMenuYellow.TextColor[CustomColor.ColorBase] = new Color(255, 255, 0);
            GUIButtonStyle guiButton1 = new GUIButtonStyle() { FontType = "data\\fonts\\Engravers MT 22", Alignment = TextAlignment.JustifyRight };
            guiButton1.TextColor[CustomColor.ColorBase] = new Color(206, 211, 111);
            GUIButtonStyle guiButton2 = new GUIButtonStyle() { FontType = "data\\fonts\\Engravers MT 20", Alignment = TextAlignment.JustifyRight };
            guiButton2.TextColor[CustomColor.ColorBase] = new Color(255, 250, 200);

            // Background
            GUIBitmap background = new GUIBitmap()
            {
                Style = new GUIBitmapStyle(),
                Bitmap = "data\\ui\\backdrop",
                Visible = true,
                Size = new Vector2(800.0f, 600.0f),
                HorizSizing = HorizSizing.Width,
                VertSizing = VertSizing.Height,
            };
            // Centred panel that holds the three summaries and the buttons: with the 800x600
            // backdrop, 120 + 560 + 120 = 800 and 90 + 420 + 90 = 600.
            GUIBitmap popup = new GUIBitmap()
            {
                Style = bitmapStyle,
                Bitmap = "data\\ui\\panel-quad",
                Visible = true,
                Position = new Vector2(120.0f, 90.0f),
                Size = new Vector2(560.0f, 420.0f),
                HorizSizing = HorizSizing.Center,
                VertSizing = VertSizing.Center,
                Folder = background
            };

            // Players
            _playerImage = new GUIBitmap()
            {
                Style = bitmapStyle,
                Bitmap = "data\\ui\\setup\\players_1",
                Visible = true,
                Position = new Vector2(0.0f, 40.0f),
                Size = new Vector2(280.0f, 170.0f),
                Folder = popup
            };

            // Both arrays are fixed at four entries, matching the four-pass loop in _updateScreen.
            _playerFolder = new GUIControl[4];
            _playerName = new GUITextShadow[4];
            for (int i = 0; i < 4; i++)
            {
                // Rows are stacked 30 apart from y = 35, so they sit at 35, 65, 95 and 125 inside
                // the player image.
                _playerFolder[i] = new GUIControl()
                {
                    Style = emptyStyle,
                    Visible = true,
                    Position = new Vector2(16.0f, 35.0f + 30.0f * i),
                    Size = new Vector2(272.0f, 32.0f),
                    Folder = _playerImage
                };
                // "Player 1" is only a placeholder; _updateScreen writes the real name into each
                // visible row.
                _playerName[i] = new GUITextShadow()
                {
                    Style = guiMenu2,
                    Visible = true,
                    Text = "Player 1",
                    Position = new Vector2(2.0f, 0.0f),
                    Size = new Vector2(280.0f, 32.0f),
                    ShadowColor = new Color(0, 0, 0, 96),
                    Folder = _playerFolder[i]
                };
            }

            // Fixed heading at the top-left of the player image.
            GUIText playerText1 = new GUIText()
            {
                Style = guiMenu3,
                Visible = true,
                Text = "Players",
                Position = new Vector2(8.0f, 0.0f),
                Size = new Vector2(280.0f, 32.0f),
                Folder = _playerImage
            };
            _playerHighlight = new GUIBitmap()
            {
                Style = bitmapStyle,
                Bitmap = "data\\ui\\setup\\setupHilitePlayer",
                Visible = false,
                Position = new Vector2(0.0f, 0.0f),
                Size = new Vector2(280.0f, 170.0f),
                Folder = _playerImage
            };
            // Caption along the bottom of the highlight: y 140 plus height 34 reaches 174, just
            // past the 170-high image.
            GUITextShadow playerText2 = new GUITextShadow()
            {
                Style = guiBottomMenuYellow,
                Visible = true,
                Text = "Change Players",
                Position = new Vector2(0.0f, 140.0f),
                Size = new Vector2(280.0f, 34.0f),
                Folder = _playerHighlight
            };
            
            // Mode Type
            _modeImage = new GUIBitmap()
            {
                Style = bitmapStyle,
                Bitmap = "data\\ui\\setup\\mode_normal",
                Visible = true,
                Position = new Vector2(280.0f, 40.0f),
                Size = new Vector2(280.0f, 170.0f),
                Folder = popup
            };
            // Placeholder; _updateScreen sets it from GameModeInfo.GameModeText.
            _modeSummary = new GUIText()
            {
                Style = guiMenu4,
                Visible = true,
                Text = "Mode Name",
                Position = new Vector2(9.0f, 5.0f),
                Size = new Vector2(262.0f, 24.0f),
                Folder = _modeImage
            };
            // Hidden highlight the same size as the mode image, holding the "Change Game Type"
            // caption.
            _modeHighlight = new GUIBitmap()
            {
                Style = bitmapStyle,
                Bitmap = "data\\ui\\setup\\setupHiliteMode",
                Visible = false,
                Position = new Vector2(0.0f, 0.0f),
                Size = new Vector2(280.0f, 170.0f),
                Folder = _modeImage
            };
            GUITextShadow modeText1 = new GUITextShadow()
            {
                Style = guiBottomMenuYellow,
                Visible = true,
                Text = "Change Game Type",
                Position = new Vector2(0.0f, 140.0f),
                Size = new Vector2(280.0f, 34.0f),
                Folder = _modeHighlight
            };

            // Courses
            GUIControl courseCtrl = new GUIControl()
            {
                Style = emptyStyle,
                Visible = true,
                Position = new Vector2(0.0f, 210.0f),
                Size = new Vector2(560.0f, 170.0f),
                Folder = popup
            };

            // Placeholder for the course line; _updateScreen replaces it with the course name and,
            // in single-hole mode, the hole number.
            _courseSummaryText1 = new GUIText()
            {
                Style = guiMenu1,
                Visible = true,
                Text = "Golden Hills (Hole 1)",
                Position = new Vector2(9.0f, 5.0f),
                Size = new Vector2(400.0f, 24.0f),
                Folder = courseCtrl
            };
            // Starts at the same position as the course line, but is 84 high; _updateScreen sets
            // it to the hole name or the course-mode text.
            _courseSummaryText2 = new GUIText()
            {
                Style = guiMenu2,
                Visible = true,
                Text = "\"Windmill\"",
                Position = new Vector2(9.0f, 5.0f),
                Size = new Vector2(400.0f, 84.0f),
                Folder = courseCtrl
            };
            // Centred within the 560-wide course strip: 140 + 280 + 140 = 560.
            _courseSummaryImage = new GUIBitmap()
            {
                Style = bitmapStyle,
                Bitmap = "data\\ui\\setup\\holes_full",
                Visible = true,
                Position = new Vector2(140.0f, 0.0f),
                Size = new Vector2(280.0f, 170.0f),
                Folder = courseCtrl
            };
            // Hidden highlight spanning the full course strip, holding the "Change Course & Holes
            // to Play" caption.
            _courseHighlight = new GUIBitmap()
            {
                Style = bitmapStyle,
                Bitmap = "data\\ui\\hilite",
                Visible = false,
                Position = new Vector2(0.0f, 0.0f),
                Size = new Vector2(560.0f, 170.0f),
                Folder = courseCtrl
            };
            GUITextShadow courseText = new GUITextShadow()
            {
                Style = guiBottomMenuYellow,
                Visible = true,
                Text = "Change Course & Holes to Play",
                Position = new Vector2(0.0f, 140.0f),
                Size = new Vector2(560.0f, 34.0f),
                Folder = _courseHighlight
            };

            // Buttons
            _buttonLt = new GUIBitmap()
            {
                Style = bitmapStyle,
                Bitmap = "data\\ui\\setup\\icon_lt",
                Visible = true,
                Position = new Vector2(4.0f, 10.0f),
                Size = new Vector2(96.0f, 32.0f),
                Folder = popup
            };

            // Bottom-right button: 436 + 120 = 556, inside the 560-wide panel.
            GUIButton mButtonPlay = new GUIButton()
            {
                Style = guiButton1,
                Visible = true,
                ButtonText = "Play!",
                Position = new Vector2(436.0f, 385.0f),
                Size = new Vector2(120.0f, 30.0f),
                Folder = popup
            };
            // Every bottom button has a hidden red highlight at exactly its position and size; the
            // highlight is what gets registered with AddButton.
            GUIBitmap hilitePlay = new GUIBitmap()
            {
                Style = bitmapStyle,
                Bitmap = "data\\ui\\hiliteRed",
                Visible = false,
                Position = new Vector2(436.0f, 385.0f),
                Size = new Vector2(120.0f, 30.0f),
                Folder = popup
            };

            // Shown only outside trial mode; in trial mode the second Help at x 163 and Buy Now at
            // x 307 take its place.
            _buttonHelp = new GUIButton()
            {
                Style = guiButton2,
                Visible = true,
                ButtonText = "Help",
                Position = new Vector2(235.0f, 385.0f),
                Size = new Vector2(90.0f, 30.0f),
                Folder = popup
            };
            GUIBitmap hiliteHelp1 = new GUIBitmap()
            {
                Style = bitmapStyle,
                Bitmap = "data\\ui\\hiliteRed",
                Visible = false,
                Position = new Vector2(235.0f, 385.0f),
                Size = new Vector2(90.0f, 30.0f),
                Folder = popup
            };
            // Trial-mode Help, moved left to make room for Buy Now beside it.
            _buttonHelp2 = new GUIButton()
            {
                Style = guiButton2,
                Visible = true,
                ButtonText = "Help",
                Position = new Vector2(163.0f, 385.0f),
                Size = new Vector2(90.0f, 30.0f),
                Folder = popup
            };
            GUIBitmap hiliteHelp2 = new GUIBitmap()
            {
                Style = bitmapStyle,
                Bitmap = "data\\ui\\hiliteRed",
                Visible = false,
                Position = new Vector2(163.0f, 385.0f),
                Size = new Vector2(90.0f, 30.0f),
                Folder = popup
            };
            _buttonBuyNow = new GUIButton()
            {
                Style = guiButton2,
                Visible = true,
                ButtonText = "Buy Now!",
                Position = new Vector2(307.0f, 385.0f),
                Size = new Vector2(90.0f, 30.0f),
                Folder = popup
            };
            GUIBitmap hiliteBuyNow = new GUIBitmap()
            {
                Style = bitmapStyle,
                Bitmap = "data\\ui\\hiliteRed",
                Visible = false,
                Position = new Vector2(307.0f, 385.0f),
                Size = new Vector2(90.0f, 30.0f),
                Folder = popup
            };

            // Bottom-left button at x 4, mirroring Play on the right.
            GUIButton mButtonQuit = new GUIButton()
            {
                Style = guiButton1,
                Visible = true,
                ButtonText = "Quit",
                Position = new Vector2(4.0f, 385.0f),
                Size = new Vector2(120.0f, 30.0f),
                Folder = popup
            };
            GUIBitmap hiliteQuit = new GUIBitmap()
            {
                Style = bitmapStyle,
                Bitmap = "data\\ui\\hiliteRed",
                Visible = false,
                Position = new Vector2(4.0f, 385.0f),
                Size = new Vector2(120.0f, 30.0f),
                Folder = popup
            };

            // Assign roots
            background.Folder = _root;
            // Resized after attaching to _root, so the backdrop fills the root instead of keeping
            // its fixed 800x600.
            background.Size = _root.Size;

            // Add Buttons
            _mbPlay = AddButton(new MenuButton(hilitePlay, GetType().GetMethod("OnClickPlay"), null));
            _mbHelp1 = AddButton(new MenuButton(hiliteHelp1, GetType().GetMethod("OnClickHelp"), null));
            // Both Help entries share OnClickHelp; only one of them is enabled at a time.
            _mbHelp2 = AddButton(new MenuButton(hiliteHelp2, GetType().GetMethod("OnClickHelp"), null));
            _mbBuyNow = AddButton(new MenuButton(hiliteBuyNow, GetType().GetMethod("OnClickBuyNow"), null));
            // The Quit index is not kept because nothing enables or selects this entry later.
            AddButton(new MenuButton(hiliteQuit, GetType().GetMethod("OnClickQuit"), null));

            // Update Player Information
            _updateScreen();
            ToggleMenu();

            // Music
            Game.Instance.PlayMusic("Shell");
        }

        /// <summary>
        /// The base handler runs first; this override adds only the LT behaviour, and other buttons
        /// fall through the switch.
        /// </summary>
        public override void OnSpecialClick(SpecialButton button, bool value)
        {
            base.OnSpecialClick(button, value);

            switch (button)
            {
                case SpecialButton.LT:
                    // While value is true the highlighted icon is shown; the false call restores
                    // the plain icon.
                    _buttonLt.Bitmap = (value ? "data\\ui\\setup\\icon_lt_h" : "data\\ui\\setup\\icon_lt");
                    // The screen changes only on the false call, so holding LT only lights the
                    // icon.
                    if( !value )
                        Game.Instance.SetMenu(new SetupCourseHoleScreen());
                    break;
            }
        }
        /// <summary>
        /// Back goes to the same course and hole screen as LT.
        /// </summary>
        public override void OnBackClick(bool value)
        {
            if (!value)
                Game.Instance.SetMenu(new SetupCourseHoleScreen());
        }

        /// <summary>
        /// Bound by reflection in the constructor, so it must stay public and keep this name and
        /// signature.
        /// </summary>
        public void OnClickPlay(bool value)
        {
            if (!value)
                Game.Instance.StartCourse();
        }
        public void OnClickHelp(bool value)
        {
            if (!value)
                Game.Instance.SetMenu(new HelpScreen());
        }
        /// <summary>
        /// Constructs a DemoScreen with the Default page instead of calling SetMenu as the other
        /// handlers do.
        /// </summary>
        public void OnClickBuyNow(bool value)
        {
            if (!value)
                new DemoScreen(DemoScreen.Screen.Default);
        }
        public void OnClickQuit(bool value)
        {
            if (!value)
                Game.Instance.SetMenu(new ExitMenu(true));
        }

        /// <summary>
        /// The selected entry may be Buy Now or the second Help, which _updateScreen disables once
        /// trial mode ends, so the selection is moved to Play first.
        /// </summary>
        public override void OnBuyFullGame()
        {
            SetButton(_mbPlay);
            _updateScreen();
        }

        protected void _updateScreen()
        {
            // Player Information
            for (int p = 0; p < 4; p++)
            {
                // For example, a PlayerCount of 2 shows rows 0 and 1 with their names and hides
                // rows 2 and 3.
                if (p < GameModeInfo.PlayerCount)
                {
                    _playerFolder[p].Visible = true;
                    _playerName[p].Text = GameModeInfo.GetPlayerName(p);
                }
                else
                {
                    _playerFolder[p].Visible = false;
                }
            }
            // The bitmap name is built from the count: 3 players selects "players_3".
            _playerImage.Bitmap = "data\\ui\\setup\\players_" + GameModeInfo.PlayerCount;

            // Game Mode
            _modeSummary.Text = GameModeInfo.GameModeText[(int)GameModeInfo.GameMode];
            // SafariRace uses the short "sr" key; every other mode uses its enum name, giving
            // names such as "mode_sr".
            string imgMode = (GameModeInfo.GameMode == GameMode.SafariRace) ? "sr" : GameModeInfo.GameMode.ToString();
            _modeImage.Bitmap = "data\\ui\\setup\\mode_" + imgMode;

            // Courses
            string courseText;
            string holeText;
            // Single-hole mode adds the one-based hole number: a HoleIndex of 2 gives "<course>
            // (Hole 3)", with the hole name on the second line.
            if (GameModeInfo.CourseMode == CourseMode.Single)
            {
                courseText = GameModeInfo.GetCurrentCourse().name + " (Hole " + (GameModeInfo.HoleIndex + 1) + ")";
                holeText = GameModeInfo.GetCurrentHole().name;
            }
            else
            {
                courseText = GameModeInfo.GetCurrentCourse().name;
                // Other course modes show the course name and a mode description, again indexed by
                // enum value.
                holeText = GameModeInfo.CourseModeText[(int)GameModeInfo.CourseMode];
            }
            _courseSummaryText1.Text = courseText;
            _courseSummaryText2.Text = holeText;
            string imgCourse = GameModeInfo.CourseMode.ToString();
            // The holes image name comes from the CourseMode enum name.
            _courseSummaryImage.Bitmap = "data\\ui\\setup\\holes_" + imgCourse;

            // Buttons
            SetButtonEnabled(_mbHelp1, !Guide.IsTrialMode);
            _buttonHelp.Visible = !Guide.IsTrialMode;
            SetButtonEnabled(_mbHelp2, Guide.IsTrialMode);
            SetButtonEnabled(_mbBuyNow, Guide.IsTrialMode);
            _buttonHelp2.Visible = Guide.IsTrialMode;
            _buttonBuyNow.Visible = Guide.IsTrialMode;
        }
    }

}
