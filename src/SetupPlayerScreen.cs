/*
 * Builds the player-setup screen, where the user picks how many players (one to four) will play
 * and then opens ball selection for each player. The constructor assembles a GUI tree under
 * `_root` and then registers eight buttons in order: four player-count buttons, then four ball
 * buttons whose indices are kept in `_mbMode`. `OnMove` moves focus within one group only;
 * releasing a count button jumps focus into the ball group, and the back button returns it.
 * `_updateScreen` re-syncs visibility, enabled buttons, names and ball skins with `GameModeInfo`
 * whenever the player count or focus group changes. The static `_lastBall` carries state across
 * instances, so a screen rebuilt after ball selection reopens focused on that player.
 */
using GarageGames.Torque.GUI;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

using System.Reflection;

namespace NsMinigolf
{
    ///////////////////////////////////////////////////////////////////////////////
    /// \brief This class is the first screen after the Main Menu when you hit
    /// Start Game.
    /// 
    /// This gives you the opportunity to pick how many players will be playing
    /// and lets you choose a ball for each player
    public class SetupPlayerScreen : Menu
    {
        /// <summary>
        /// Static so the value outlives this screen; `OnChooseBall` sets it before switching menus,
        /// and the next `SetupPlayerScreen` constructor reads it to restore focus. Both LT and RT
        /// reset it to -1 before leaving.
        /// </summary>
        private static int _lastBall = -1;      ///< Player whose ball was last
                                                ///  chosen, so we return to
                                                ///  ball selection (-1 if none)

        /// this is a list that tells us what each button number means in the 
        /// button collection. start by labeling all the buttons in order, then
        /// saving _mbMode[0] for the first ball button. need to do this b/c
        /// different numbers appear on the *way back* from mode select
        private int[] _mbMode;                  

        private GUIBitmap[] _numPlayersSel;     ///< The "number of players"
                                                ///  labels 1..4.
        private GUIControl[] _playerFolder;     ///< An array of GUIControls
                                                ///  holding each set of
                                                ///  ball/label
        private GUIBitmap[] _playerNameFrame;   ///< Frame around player label 
                                                ///  (highlights when selected)
        private GUIBitmap[] _ballFrame;         ///< Frame around ball 
                                                ///  (highlights when selected)
        private GUIText[] _playerName;          ///< Text of player labels 1..4
        private GUIObjectView[] _ballShape;     ///< 3D view of each player's
                                                ///  ball
        private GUIText _helpText;              ///< Help line at the bottom
        private GUIBitmap _buttonLt;            ///< "Quit" in upper left
        private GUIBitmap _buttonRt;            ///< "Mode Select" in up. rt.
        

        /// \brief constructor
        public SetupPlayerScreen() : base()
        {
            _autoFocus = true;

            // Style for plain containers and the 3D ball views; they are not focusable because
            // navigation goes through the registered `MenuButton` list, not GUI focus.
            GUIStyle root = new GUIStyle();
            root.Focusable = false;
            
            GUIBitmapStyle bm = new GUIBitmapStyle();
            bm.SizeToBitmap = true;

            // Sets up the text for the ball/number labels
            GUITextStyle ballLabel = new GUITextStyle();
            ballLabel.FontType = "data\\fonts\\Tahoma Bold 20";
            ballLabel.TextColor[CustomColor.ColorBase] = new Color((byte)206, 
                (byte)211, (byte)111);
            ballLabel.Alignment = TextAlignment.JustifyCenter;
            ballLabel.SizeToText = false;

            // Sets up the text for the player labels
            GUITextStyle buttLabel = new GUITextStyle();
            buttLabel.FontType = "data\\fonts\\FG Klara 32";
            buttLabel.TextColor[CustomColor.ColorBase] = new Color((byte)255, 
                (byte)250, (byte)200);
            buttLabel.SizeToText = false;
            
            GUIButtonStyle buttonSty = new GUIButtonStyle();
            buttonSty.FontType = "data\\fonts\\Engravers MT 18";
            buttonSty.TextColor[CustomColor.ColorBase] = new Color((byte)255, 
                (byte)250, (byte)200);
            buttonSty.Alignment = TextAlignment.JustifyCenter;

            // stuff that goes into the root element

            GUIBitmap rootBG = new GUIBitmap();
            // Uses a fresh default style rather than `bm`, so the backdrop keeps its explicit size
            // instead of sizing to the bitmap; it is resized to `_root` later.
            rootBG.Style = new GUIBitmapStyle();
            rootBG.Bitmap = "data\\ui\\backdrop";
            rootBG.Visible = true;
            rootBG.Size = new Vector2(800, 600);
            rootBG.HorizSizing = HorizSizing.Relative;
            rootBG.VertSizing = VertSizing.Relative;

            // stuff that goes into backPanel

            GUIBitmap backPanel = new GUIBitmap();
            backPanel.Style = bm;
            backPanel.Position = new Vector2(120, 90);
            backPanel.Bitmap = "data\\ui\\panel-full";
            backPanel.Visible = true;
            backPanel.Size = new Vector2(560, 420);
            backPanel.HorizSizing = HorizSizing.Center;
            backPanel.VertSizing = VertSizing.Center;
            backPanel.Folder = rootBG;

    
            // Set up the ball choice items
            GUIBitmap[] ballFrameSel = new GUIBitmap[4];
            // The count labels sit in a column at x 80 of the back panel, with rows 60 pixels
            // apart starting at y 114. The player rows below use the same y values, so count label
            // i lines up with player row i; for example, i = 2 lands at y 234.
            GUIBitmap[] playerNum = new GUIBitmap[4];
            _numPlayersSel = new GUIBitmap[4];
            for (int i = 0; i < 4; i++) 
            {
                playerNum[i] = new GUIBitmap();
                playerNum[i].Style = bm;
                playerNum[i].Visible = true;
                playerNum[i].Bitmap = "data\\ui\\setup\\numPlayers" + (i+1);
                playerNum[i].Position = new Vector2(80, 114 + 60 * i);
                playerNum[i].Size = new Vector2(60, 60);
                playerNum[i].Folder = backPanel;
    
                // This red frame is not shown directly; it is passed to a count `MenuButton` as
                // its highlight, and that button shows or hides it on focus.
                ballFrameSel[i] = new GUIBitmap();
                ballFrameSel[i].Style = bm;
                ballFrameSel[i].Visible = false;
                ballFrameSel[i].Bitmap = "data\\ui\\hiliteRed";
                ballFrameSel[i].Position = new Vector2(80, 114 + 60 * i);
                ballFrameSel[i].Size = new Vector2(60, 59);
                ballFrameSel[i].Folder = backPanel;
    
                _numPlayersSel[i] = new GUIBitmap();
                _numPlayersSel[i].Style = bm;
                _numPlayersSel[i].Visible = false;
                _numPlayersSel[i].Bitmap = "data\\ui\\setup\\numPlayersHilite";
                _numPlayersSel[i].Position = new Vector2(0, 0);
                _numPlayersSel[i].Size = new Vector2(60, 59);
                // Parented to the label at offset (0,0), so the highlight overlays its own count
                // label; `_updateScreen` decides when it shows.
                _numPlayersSel[i].Folder = playerNum[i];
    
            }
    
            _helpText = new GUIText();
            _helpText.Style = ballLabel;
            _helpText.Visible = true;
            _helpText.Position = new Vector2(0, 358);
            _helpText.Size = new Vector2(560, 22);
            _helpText.Folder = backPanel;

            _playerFolder = new GUIControl[4];
            _ballShape = new GUIObjectView[4];
            _ballFrame = new GUIBitmap[4];
            // Local only: each of these frames ends up as the highlight of a ball `MenuButton`, so
            // the button keeps the only reference.
            GUIBitmap[] ballFrameHighlight = new GUIBitmap[4];
            _playerNameFrame = new GUIBitmap[4];
            _playerName = new GUIText[4];

            // construct the labels for ball selection plus associated frames
            for (int i = 0; i < 4; i++)
            {

                // Each player row is a container, so `_updateScreen` can hide a player's ball,
                // frames and name with one `Visible` flag.
                _playerFolder[i] = new GUIControl();
                _playerFolder[i].Style = root;
                _playerFolder[i].Visible = true;
                _playerFolder[i].Position = new Vector2(150, 114 + 60 * i);
                _playerFolder[i].Size = new Vector2(304, 44);
                _playerFolder[i].Folder = backPanel;

                _ballFrame[i] = new GUIBitmap();
                _ballFrame[i].Style = bm;
                _ballFrame[i].Visible = true;
                _ballFrame[i].Bitmap = "data\\ui\\setup\\ballbox_n";
                _ballFrame[i].Position = new Vector2(38, 0);
                _ballFrame[i].Size = new Vector2(44, 44);
                _ballFrame[i].Folder = _playerFolder[i];

                _ballShape[i] = new GUIObjectView();
                _ballShape[i].Style = root;
                _ballShape[i].Visible = true;
                // Drawn at the same position and size as `_ballFrame[i]`, so the spinning ball
                // sits inside its box.
                _ballShape[i].Position = new Vector2(38, 0);
                _ballShape[i].Size = new Vector2(44, 44);
                _ballShape[i].ShapeName = "data\\shapes\\balls\\golfball.dts";
                _ballShape[i].PitchOffset = .8f; 
                _ballShape[i].RotateRate = -2f;
                _ballShape[i].Distance = .32f;
                _ballShape[i].Folder = _playerFolder[i];

                ballFrameHighlight[i] = new GUIBitmap();
                ballFrameHighlight[i].Style = bm;
                ballFrameHighlight[i].Visible = false;
                ballFrameHighlight[i].Bitmap = "data\\ui\\hiliteRed";
                // A child of the ball box at (1,1), 42x42 inside the 44x44 box. Its absolute
                // rectangle, which the `MenuButton` constructor builds by adding the positions of
                // every parent folder, is therefore the inside of that player's ball box.
                ballFrameHighlight[i].Position = new Vector2(1, 1);
                ballFrameHighlight[i].Size = new Vector2(42, 42);
                ballFrameHighlight[i].Folder = _ballFrame[i];

                _playerNameFrame[i] = new GUIBitmap();
                _playerNameFrame[i].Style = bm;
                _playerNameFrame[i].Visible = true;
                _playerNameFrame[i].Bitmap = "data\\ui\\setup\\namebox_n";
                _playerNameFrame[i].Position = new Vector2(90, 0);
                _playerNameFrame[i].Size = new Vector2(210, 44);
                _playerNameFrame[i].Folder = _playerFolder[i];

                _playerName[i] = new GUIText();
                _playerName[i].Style = buttLabel;
                _playerName[i].Visible = true;
                // Placeholder only; `_updateScreen` replaces it with
                // `GameModeInfo.GetPlayerName(i)` for every active player.
                _playerName[i].Text = "(Choose Name)";
                _playerName[i].Position = new Vector2(8, 9);
                _playerName[i].Size = new Vector2(202, 32);
                _playerName[i].Folder = _playerNameFrame[i];

            }

            // bottom bar

            GUIBitmap lowerBar = new GUIBitmap();
            lowerBar.Style = bm;
            lowerBar.Bitmap = "data\\ui\\lowerFull";
            lowerBar.Visible = true;
            lowerBar.Position = new Vector2(0, 380);
            lowerBar.Size = new Vector2(560, 40);
            lowerBar.Folder = backPanel;

            GUIBitmap upperLeftBar = new GUIBitmap();
            upperLeftBar.Style = bm;
            upperLeftBar.Bitmap = "data\\ui\\upperLeft";
            upperLeftBar.Visible = true;
            upperLeftBar.Position = new Vector2(0, 40);
            upperLeftBar.Size = new Vector2(130,40);
            upperLeftBar.Folder = backPanel;

            GUIBitmap upperRightBar = new GUIBitmap();
            upperRightBar.Style = bm;
            upperRightBar.Bitmap = "data\\ui\\upperRight";
            upperRightBar.Visible = true;
            upperRightBar.Position = new Vector2(430, 40);
            upperRightBar.Size = new Vector2(130, 40);
            upperRightBar.Folder = backPanel;

            // Sets up the LT/RT buttons

            _buttonLt = new GUIBitmap();
            _buttonLt.Style = bm;
            _buttonLt.Bitmap = "data\\ui\\setup\\icon_lt";
            _buttonLt.Visible = true;
            _buttonLt.Position = new Vector2(4, 10);
            _buttonLt.Size = new Vector2(96, 32);
            _buttonLt.Folder = backPanel;

            _buttonRt = new GUIBitmap();
            _buttonRt.Style = bm;
            _buttonRt.Bitmap = "data\\ui\\setup\\icon_rt";
            _buttonRt.Visible = true;
            _buttonRt.Position = new Vector2(456, 10);
            _buttonRt.Size = new Vector2(96, 32);
            _buttonRt.Folder = backPanel;

            // This `GUIButton` is never registered with the button list; it only labels the lower
            // bar, with `hilite` drawn behind it.
            GUIButton title = new GUIButton();
            title.Style = buttonSty;
            title.Visible = true;
            title.ButtonText = "Ball Selection";
            title.Position = new Vector2(220, 385);
            title.Size = new Vector2(120, 30);
            title.Folder = backPanel;

            GUIBitmap hilite = new GUIBitmap();
            hilite.Style = bm;
            hilite.Bitmap = "data\\ui\\hilite";
            hilite.Visible = true;
            hilite.Position = new Vector2(213, 385);
            hilite.Size = new Vector2(135, 30);
            hilite.Folder = backPanel;

            GUIButton side = new GUIButton();
            side.Style = buttonSty;
            side.Visible = true;
            side.ButtonText = "Quit";
            side.Position = new Vector2(4, 44);
            side.Size = new Vector2(120, 30);
            side.Folder = backPanel;

            GUIButton side3 = new GUIButton();
            side3.Style = buttonSty;
            side3.Visible = true;
            side3.ButtonText = "Mode Selection";
            side3.Position = new Vector2(436, 44);
            side3.Size = new Vector2(120, 30);
            side3.Folder = backPanel;

            // Hooks the tree into the menu's root and stretches the backdrop to it; the centered
            // back panel follows. This must happen before the buttons are created below, because
            // each `MenuButton` fixes its rectangle from the folder chain at construction.
            rootBG.Folder = _root;
            rootBG.Size = _root.Size;

            // Setup the buttons

            // the buttons that tell us how many players there are
            _mbMode = new int[4];
            for(int i = 0; i < 4; i++)
            {
                // The method is found by name through reflection, so renaming `OnSetPlayerNumber`
                // or making it non-public leaves the command null, and `MenuButton.Call` then does
                // nothing. The boxed `i+1` is non-null, so the call passes (value, player count)
                // and needs a (bool, int) signature.
                AddButton(new MenuButton(ballFrameSel[i],
                    this.GetType().GetMethod("OnSetPlayerNumber"), i+1));

                // Focus starts on the count button that matches the current player count;
                // `_buttonList.Count - 1` is the index of the button just added.
                if ((i+1) == GameModeInfo.PlayerCount)
                {
                    SetButton(_buttonList.Count - 1);
                }
            }

            // The button to associate with each ball
            for (int i = 0; i < 4; i++)
            {
                // Ball buttons are added after all four count buttons, and `_mbMode[i]` records
                // the index for player i; the extra variable is the 0-based player index passed to
                // `OnChooseBall`.
                _mbMode[i] = AddButton(new MenuButton(ballFrameHighlight[i],
                    this.GetType().GetMethod("OnChooseBall"), i));
            }

            // Coming back from ball selection, focus is placed on the same player's ball button
            // and its frames are set to their highlighted bitmaps, overriding the count-button
            // focus set above.
            if (_lastBall != -1)
            {
                SetButton(_mbMode[_lastBall]);
                _playerNameFrame[_lastBall].Bitmap = "data\\ui\\setup\\namebox_h";
                _ballFrame[_lastBall].Bitmap = "data\\ui\\setup\\ballbox_h";
                _helpText.Text = "(Press A to Choose Your Ball)";
            }
            else
            {
                _helpText.Text = 
                    "(Use Left-Stick to Change Number of Players)";
            }
            // Runs once after focus is set, so the count highlight and the disabled ball buttons
            // match the starting player count.
            _updateScreen();
            ToggleMenu();
        }

        /////////////////////// BUTTON FUNCTIONS

        public override void OnSpecialClick(SpecialButton button, bool value)
        {
            // The base handler runs first; this override only adds the LT/RT artwork and the
            // screen changes.
            base.OnSpecialClick(button, value);

            if (button == SpecialButton.LT)
            {
                // The icon shows its highlighted bitmap while held and its normal one otherwise;
                // the action fires only on release.
                _buttonLt.Bitmap = (value ? "data\\ui\\setup\\icon_lt_h" : 
                    "data\\ui\\setup\\icon_lt");
    
                if (!value)
                {
                    // Cleared so that a later visit to this screen starts in the player-count
                    // group instead of a stale ball row.
                    _lastBall = -1;
                    Game.Instance.SetMenu(new ExitMenu(false));
                }
            }
            else if (button == SpecialButton.RT)
            {
                _buttonRt.Bitmap = (value ? "data\\ui\\setup\\icon_rt_h" : 
                    "data\\ui\\setup\\icon_rt");
                
                if (!value)
                {
                    _lastBall = -1;
                    Game.Instance.SetMenu(new SetupModeScreen());    // next screen
                }
            }
        }

        /// \brief handle back button (return to player count selection)
        /// \param value whether button is pressed
        public override void OnBackClick(bool value)
        {
            base.OnBackClick(value);

            // Only acts when focus is in the ball group, meaning any index at or above the first
            // ball button. In the count group, back does nothing beyond the base handler.
            int oldbutton = GetButtonNumber();
            int ref0 = _mbMode[0]; 
            if (oldbutton >= ref0)
            {
                int oldplayer = oldbutton - ref0;
                
                // The focused player's row is un-highlighted before focus leaves it; otherwise its
                // frames would stay lit.
                _playerNameFrame[oldplayer].Bitmap =
                    "data\\ui\\setup\\namebox_n";
                _ballFrame[oldplayer].Bitmap = "data\\ui\\setup\\ballbox_n";

                // Count buttons sit at indices 0 to 3, so player count N maps back to button N-1.
                SetButton(GameModeInfo.PlayerCount - 1);
                _helpText.Text = 
                    "(Use Left-Stick to Change Number of Players)";

                // Called after focus has moved into the count group, so the player-count highlight
                // is hidden again.
                _updateScreen();
            }
        }

        /// \brief handle choosing the number of players
        /// \param value whether button is pressed
        public void OnSetPlayerNumber(bool value, int number)
        {
            // Acts on release. The count is not read from `number`, because `OnMove` has already
            // stored it in `GameModeInfo.PlayerCount` while the stick moved over the buttons.
            if (!value)
            {
                // Player 0 always exists, because the count is at least one, so the first ball
                // button is always a valid and enabled target.
                SetButton(_mbMode[0]);
                _playerNameFrame[0].Bitmap = "data\\ui\\setup\\namebox_h";
                _ballFrame[0].Bitmap = "data\\ui\\setup\\ballbox_h";
                _helpText.Text = "(Press A to Choose Your Ball)";

                // Refreshes with focus now in the ball group, so the highlight on the chosen count
                // label becomes visible.
                _updateScreen();
            }
        }

        /// \brief handle choosing a player's ball
        /// \param value whether button is pressed
        public void OnChooseBall(bool value, int number)
        {
            if (!value)
            {
                // Remembered before switching menus so that the next `SetupPlayerScreen` built for
                // this flow reopens on this player.
                _lastBall = number;
                Game.Instance.SetMenu(new SetupChooseBallScreen(number));
            }
        }

        /// \brief handle up/down arrows.
        public override void OnMove(int x, int y, bool value)
        {
            // don't allow left or right
            if (x != 0)
                return;

            // don't allow releasing the stick
            if (!value)
                return;

            int oldbutton = GetButtonNumber();
            // Subtracting y makes a positive y move focus toward lower indices, which are higher
            // on screen. For example, focus on button 1 with y = -1 gives button 2.
            int newbutton = oldbutton - y;

            // `_mbMode[3]` is the last registered button, so this keeps focus inside the eight
            // buttons.
            if ((newbutton < 0) || (newbutton > _mbMode[3]))
                return;
            
            // can't jump mode
            if ((newbutton >= _mbMode[0]) != (oldbutton >= _mbMode[0]))
                return;

            // make sure button is enabled
            if (!GetButtonEnabled(newbutton))
                return;

            Game.Instance.Play2DSound("Menu Button Over");
            SetButton(newbutton);

            if (GetButtonNumber() >= _mbMode[0])
            {
                // set unhilite last player
                int oldplayer = oldbutton - _mbMode[0];
                _playerNameFrame[oldplayer].Bitmap = 
                    "data\\ui\\setup\\namebox_n";
                _ballFrame[oldplayer].Bitmap = "data\\ui\\setup\\ballbox_n";

                int newplayer = GetButtonNumber() - _mbMode[0];
                _playerNameFrame[newplayer].Bitmap = 
                    "data\\ui\\setup\\namebox_h";
                _ballFrame[newplayer].Bitmap = "data\\ui\\setup\\ballbox_h";
            }
            else
            {
                // In the count group, merely moving the stick changes the player count: button 2
                // gives 3 players. The screen is then refreshed at once to show or hide rows.
                GameModeInfo.PlayerCount = GetButtonNumber() + 1;
                _updateScreen();
            }
        }

        ///////////////////////////////////////////////////////////////////////
        /// Support Functions

        /// \brief updates the state of the screen based on number of players
        protected void _updateScreen()
        {
            for (int i = 0; i < 4; ++i)
            {
                // Rows for players beyond the count are hidden, their ball buttons are disabled,
                // and their count highlight is hidden.
                if (i >= GameModeInfo.PlayerCount)
                {
                    _playerFolder[i].Visible = false;
                    _numPlayersSel[i].Visible = false;
                    SetButtonEnabled(_mbMode[i], false);
                    
                }
                else
                {
                    _playerFolder[i].Visible = true;
                    SetButtonEnabled(_mbMode[i], true);
                    
                    _playerName[i].Text = GameModeInfo.GetPlayerName(i);

                    // The count highlight marks the chosen count label only while focus is in the
                    // ball group; in the count group the focused button's own red frame already
                    // shows it.
                    bool ishilite = (i+1 == GameModeInfo.PlayerCount);
                    bool inCountList = (GetButtonNumber() < _mbMode[0]);
                    _numPlayersSel[i].Visible = 
                        ishilite && !inCountList;
                    
                    // Ensures player i does not share a ball with an earlier player, comparing i
                    // against each j below it.
                    for (int j = 0; j < i; ++j)
                    {                        
                        if (GameModeInfo.PlayerBalls[i] ==
                            GameModeInfo.PlayerBalls[j])
                        {
                            int choice = -1;
                            // Picks the first unlocked skin that no active player uses. Once
                            // `choice` is set and survives the inner check, the outer loop keeps
                            // running without changing it. For example, with two players both on
                            // skin 3, skin 0 locked and skin 1 unused, player 1 gets skin 1.
                            for (int skin_id=0; skin_id<GameData.BallSkinList.Length; ++skin_id)
                            {
                                if(choice == -1)
                                {
                                    if (!GameData.BallSkinList[skin_id].locked)
                                    {
                                        choice = skin_id;
                                        // Only the first `PlayerCount` entries are checked. Player
                                        // i's own duplicate skin is among them, so it is never
                                        // chosen again.
                                        for (int k=0; k < GameModeInfo.PlayerCount; ++k)
                                        {
                                            if (skin_id ==
                                                GameModeInfo.PlayerBalls[k])
                                            {
                                                choice = -1;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            // If every unlocked skin is taken, the duplicate is kept.
                            if (choice != -1)
                                GameModeInfo.PlayerBalls[i] = choice;
                         
                        }
                    }

                    // `PlayerBalls[i]` is used as an index into `BallSkinList`, so it must be in
                    // range; this runs for every active player, whether or not its ball was
                    // reassigned.
                    _ballShape[i].SkinName =
                        GameData.BallSkinList[GameModeInfo.PlayerBalls[i]].materialName;
                }
            }
        }
    }
}
