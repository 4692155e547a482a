/*
 * Builds and runs the ball-choosing menu for one player, with 14 ball slots on each of three pages
 * and a panel describing the super power of the focused ball. A slot number 0–13 maps to a ball
 * index through the current page (index = page * 14 + slot), and _getBallIndex and _getBallNumber
 * convert between the two. The constructor builds the widgets, registers one menu button per slot,
 * fills the in-use table and picks the starting page from the player's current ball. Page changes
 * from the shoulder buttons or from moving off a grid edge go through _updateScreen, which redraws
 * every slot and re-highlights the chosen ball, while _updatePreviewScreen refreshes the
 * description for the focused slot. Choosing an unlocked, free ball stores it in
 * GameModeInfo.PlayerBalls and returns to the player setup screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Materials;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Util;
using GarageGames.Torque.XNA;

namespace NsMinigolf
{
    public class SetupChooseBallScreen : Menu
    {
        /// <summary>
        /// Position in _buttonList of the first ball button; subtracting it from the focused button
        /// number gives the slot number 0–13.
        /// </summary>
        protected int _mbFirstHilite;
        protected int _player;
        /// <summary>
        /// Indexed by ball index, not slot; true where another player already holds that ball,
        /// built once in the constructor.
        /// </summary>
        private bool[] _ballInUseTable;
        /// <summary>
        /// Current page, kept in 0–2 by the modulo-3 wrapping wherever it changes.
        /// </summary>
        private int _pageNumber;
        /// <summary>
        /// Slot whose frame currently shows the highlighted background; it can fall outside 0–13
        /// when the chosen ball lies on another page, so every use is range-checked.
        /// </summary>
        int _currentBallNumber;

        protected GUIText       _pageNumberText;

        /// <summary>
        /// Each per-slot array holds 14 entries, one per slot on the visible page, and all of them
        /// are reused for every page.
        /// </summary>
        protected GUIBitmap[]   _ballFrame;
        protected GUIObjectView[] _ballShape;
        protected GUIBitmap[]   _ballLocked;
        protected GUIBitmap[]   _ballInUse;
        protected GUIBitmap[]   _ballNew;

        protected GUIMLText     _spDescTitle;
        protected GUIMLText     _spDescText;
        protected GUIObjectView _spBallPreview;
        protected GUIBitmap     _spBallLocked;

        protected GUIBitmap     _buttonRt;
        protected GUIBitmap     _buttonLt;

        /// <summary>
        /// Ball held when the screen opened, written back by OnBackClick.
        /// </summary>
        protected int _oldBall;

        // Constructor
        public SetupChooseBallScreen(int player)
        {
			_autoFocus = true;

            _player = player;

            GUIStyle invisibleStyle = new GUIStyle();
            invisibleStyle.Focusable = false;

            GUIBitmapStyle bitmapStyle = new GUIBitmapStyle();
            bitmapStyle.SizeToBitmap = true;

            GUITextStyle titleStyle = new GUITextStyle();
            titleStyle.FontType = "data\\fonts\\Tahoma Bold 24";
            titleStyle.TextColor[CustomColor.ColorBase] = new Color(206, 211, 111);
            titleStyle.Alignment = TextAlignment.JustifyCenter;
            titleStyle.SizeToText = false;
            
            GUIMLTextStyle mlStyle = new GUIMLTextStyle();
            mlStyle.FontType = "data\\fonts\\Arial Bold 16";
            mlStyle.TextColor[CustomColor.ColorBase] = new Color(59, 55, 12);
            mlStyle.SizeToText = false;
            mlStyle.AutoSizeHeightOnly = true;

            GUIBitmap root = new GUIBitmap();
            root.Style = new GUIBitmapStyle();
            root.Bitmap = "data\\ui\\backdrop";
            root.Visible = true;
            root.Size = new Vector2(800, 600);
            root.HorizSizing = HorizSizing.Width;
            root.VertSizing = VertSizing.Height;

            GUIBitmap panel = new GUIBitmap();
            panel.Style = bitmapStyle;
            panel.Bitmap = "data\\ui\\panel-full";
            panel.Visible = true;
            panel.Position = new Vector2(120, 90);
            panel.Size = new Vector2(560, 420);
            panel.HorizSizing = HorizSizing.Center;
            panel.VertSizing = VertSizing.Center;
            panel.Folder = root;

            GUIBitmap panelLL = new GUIBitmap();
            panelLL.Style = bitmapStyle;
            panelLL.Bitmap = "data\\ui\\lowerLeft";
            panelLL.Visible = true;
            panelLL.Position = new Vector2(0, 380);
            panelLL.Size = new Vector2(133, 40);
            panelLL.Folder = panel;

            GUIBitmap panelLR = new GUIBitmap();
            panelLR.Style = bitmapStyle;
            panelLR.Bitmap = "data\\ui\\lowerRight";
            panelLR.Visible = true;
            panelLR.Position = new Vector2(427, 380);
            panelLR.Size = new Vector2(133, 40);
            panelLR.Folder = panel;

            _buttonLt = new GUIBitmap();
            _buttonLt.Style = bitmapStyle;
            _buttonLt.Bitmap = "data\\ui\\setup\\icon_lt";
            _buttonLt.Visible = true;
            _buttonLt.Position = new Vector2(4, 10);
            _buttonLt.Size = new Vector2(96, 32);
            _buttonLt.Folder = panel;

            _buttonRt = new GUIBitmap();
            _buttonRt.Style = bitmapStyle;
            _buttonRt.Bitmap = "data\\ui\\setup\\icon_rt";
            _buttonRt.Visible = true;
            _buttonRt.Position = new Vector2(456, 10);
            _buttonRt.Size = new Vector2(96, 32);
            _buttonRt.Folder = panel;

            _pageNumberText = new GUIText();
            _pageNumberText.Style = titleStyle;
            _pageNumberText.Visible = true;
            _pageNumberText.Text = "Page 1 of 3";
            _pageNumberText.Position = new Vector2(427, 50);
            _pageNumberText.Size = new Vector2(130, 32);
            _pageNumberText.Folder = panel;



            // The hilite bitmaps are kept only as locals because the menu buttons created below
            // take them over as their visuals.
            _ballFrame = new GUIBitmap[14];
            GUIBitmap[] hiliteBitmap = new GUIBitmap[14];
            _ballLocked = new GUIBitmap[14];
            _ballInUse = new GUIBitmap[14];
            _ballNew = new GUIBitmap[14];

            _ballShape = new GUIObjectView[14];

            for (int i = 0; i < 14; i++)
            {
                float x, y;
                // Slots 0–3 form a 2x2 grid at the top right (x 345/445, y 90/160); slots 4–13
                // form two rows of five below (x 45 to 445, y 230/300), so slot 6 lands at (245,
                // 230).
                if (i < 4)
                {
                    x = 345 + (100 * (i % 2));
                    y = 90 + ((i / 2) * 70);
                }
                else
                {
                    x = 45 + (100 * ((i - 4) % 5));
                    y = 230 + (70 * ((i - 4) / 5));
                }

                Vector2 pos = new Vector2(x, y);

                _ballFrame[i] = new GUIBitmap();
                _ballFrame[i].Style = bitmapStyle;
                _ballFrame[i].Bitmap = "data\\ui\\chooseball\\ballback_n";
                _ballFrame[i].Visible = true;
                _ballFrame[i].Position = pos;
                _ballFrame[i].Size = new Vector2(68, 68);
                _ballFrame[i].Folder = panel;

                hiliteBitmap[i] = new GUIBitmap();
                hiliteBitmap[i].Style = bitmapStyle;
                hiliteBitmap[i].Bitmap = "data\\ui\\hiliteRed";
                // Hidden by default; the menu button built from it below is expected to toggle it
                // to show focus.
                hiliteBitmap[i].Visible = false;
                hiliteBitmap[i].Position = new Vector2(0,0);
                hiliteBitmap[i].Size = new Vector2(68, 68);
                hiliteBitmap[i].Folder = _ballFrame[i];

                _ballShape[i] = new GUIObjectView();
                _ballShape[i].Style = invisibleStyle;
                _ballShape[i].Visible = true;
                _ballShape[i].Position = new Vector2(0, 0);
                _ballShape[i].Size = new Vector2(68, 68);
                _ballShape[i].ShapeName = "data\\shapes\\balls\\golfball.dts";
                _ballShape[i].PitchOffset = 0.6f;
                _ballShape[i].RotateRate = 0.4f;
                _ballShape[i].Distance = 0.32f;
                _ballShape[i].Folder = _ballFrame[i];

                // Question-mark overlay shown in place of the model when the ball on this slot is
                // locked.
                _ballLocked[i] = new GUIBitmap();
                _ballLocked[i].Style = bitmapStyle;
                _ballLocked[i].Bitmap = "data\\ui\\chooseball\\question";
                _ballLocked[i].Visible = true;
                _ballLocked[i].Position = new Vector2(15, 1);
                _ballLocked[i].Size = new Vector2(44, 66);
                _ballLocked[i].Folder = _ballFrame[i];

                _ballInUse[i] = new GUIBitmap();
                _ballInUse[i].Style = bitmapStyle;
                _ballInUse[i].Bitmap = "data\\ui\\chooseball\\inuse";
                _ballInUse[i].Visible = true;
                _ballInUse[i].Position = new Vector2(0, 0);
                _ballInUse[i].Size = new Vector2(68, 68);
                _ballInUse[i].Folder = _ballFrame[i];

                // Created visible but hidden again by every _updateScreen pass, which is called
                // before the screen is shown.
                _ballNew[i] = new GUIBitmap();
                _ballNew[i].Style = bitmapStyle;
                _ballNew[i].Bitmap = "data\\ui\\chooseball\\new";
                _ballNew[i].Visible = true;
                _ballNew[i].Position = new Vector2(4, 20);
                _ballNew[i].Size = new Vector2(64, 32);
                _ballNew[i].Folder = _ballFrame[i];
            }

            //
            // SP BACKDROP
            //
            GUIBitmap spDescBitmap = new GUIBitmap();
            spDescBitmap.Style = bitmapStyle;
            spDescBitmap.Bitmap = "data\\ui\\chooseball\\spDescription";
            spDescBitmap.Visible = true;
            spDescBitmap.Position = new Vector2(45, 90);
            spDescBitmap.Size = new Vector2(285, 125);
            spDescBitmap.Folder = panel;

            _spDescTitle = new GUIMLText();
            _spDescTitle.Style = UIHelper.CreateMLTextStyle("Joint by Pizzadude", 24, new Color(59, 55, 12));
            _spDescTitle.Visible = true;
            _spDescTitle.Text = "Super Power";
            _spDescTitle.Position = new Vector2(79, 16);
            _spDescTitle.Size = new Vector2(200, 57);
            _spDescTitle.Folder = spDescBitmap;

            _spDescText = new GUIMLText();
            _spDescText.Style = mlStyle;
            _spDescText.Visible = true;
            _spDescText.Text = "No Super Power for this ball is currently available as yet.";
            _spDescText.Position = new Vector2(10, 75);
            _spDescText.Size = new Vector2(265, 45);
            _spDescText.Folder = spDescBitmap;

            _spBallPreview = new GUIObjectView();
            _spBallPreview.Style = invisibleStyle;
            _spBallPreview.Visible = true;
            _spBallPreview.Position = new Vector2(5, 5);
            _spBallPreview.Size = new Vector2(65, 65);
            _spBallPreview.ShapeName = "data\\shapes\\balls\\golfball.dts";
            _spBallPreview.PitchOffset = 0.6f;
            _spBallPreview.RotateRate = 2.0f;
            _spBallPreview.Distance = 0.32f;
            _spBallPreview.Folder = spDescBitmap;

            _spBallLocked = new GUIBitmap();
            _spBallLocked.Style = bitmapStyle;
            _spBallLocked.Bitmap = "data\\ui\\chooseball\\question";
            _spBallLocked.Visible = true;
            _spBallLocked.Position = new Vector2(25, 8);
            _spBallLocked.Size = new Vector2(40, 60);
            _spBallLocked.Folder = spDescBitmap;

            
            // The backdrop is sized to the menu root after attaching, so the 800x600 size above
            // only matters until this point.
            root.Folder = _root;
            root.Size = _root.Size;

            // Captured before the ball buttons are added, so the 14 buttons occupy _mbFirstHilite
            // through _mbFirstHilite + 13 in slot order.
            _mbFirstHilite = _buttonList.Count;
            for (int i = 0; i < 14; i++)
            {
                // The handler is looked up by name through reflection, and the slot number i is
                // bound as its second argument; renaming OnSelectBall would leave the buttons with
                // no handler.
                AddButton(new MenuButton(hiliteBitmap[i], GetType().GetMethod("OnSelectBall"),
                    i));
            }

            // Must run before _updateScreen, which reads _ballInUseTable for every slot.
            _updateInUseTable();

            // A value of -1 means no ball is chosen yet; ball 1 becomes the default.
            if (GameModeInfo.PlayerBalls[_player] == -1)
            {
                GameModeInfo.PlayerBalls[_player] = 1;
            }

            // Opens on the page holding the current ball, e.g. ball 20 gives page 1, and with that
            // page set _getBallNumber(20) yields slot 6 for the initial focus.
            _pageNumber = GameModeInfo.PlayerBalls[_player] / 14;
            SetButton(_mbFirstHilite + _getBallNumber(GameModeInfo.PlayerBalls[_player]));

            // Marks no frame as highlighted yet, so the first _selectBall has nothing to clear.
            _currentBallNumber = -1;
            _updateScreen();

            _oldBall = GameModeInfo.PlayerBalls[_player]; // used if player goes back

            ToggleMenu();
        }

        /// <summary>
        /// Shoulder buttons: a press (value true) swaps in the highlighted icon and the release
        /// restores it and flips the page.
        /// </summary>
        public override void OnSpecialClick(SpecialButton button, bool value)
        {
            base.OnSpecialClick(button, value);

            if (button == SpecialButton.LT)
            {
                _buttonLt.Bitmap = value ? "data\\ui\\setup\\icon_lt_h" : "data\\ui\\setup\\icon_lt";

                if (!value)
                {
                    // Adding 3 before the modulo keeps the result non-negative, so page 0 wraps to
                    // page 2.
                    _pageNumber = (_pageNumber - 1 + 3) % 3;
                    _updateScreen();
                }
            }
            else if (button == SpecialButton.RT)
            {
                _buttonRt.Bitmap = value ? "data\\ui\\setup\\icon_rt_h" : "data\\ui\\setup\\icon_rt";

                if (!value)
                {
                    _pageNumber = (_pageNumber + 1) % 3;
                    _updateScreen();
                }
            }
        }

        /// <summary>
        /// Moving off the left or right edge of a grid row turns the page instead of moving focus,
        /// and focus lands on the opposite edge of the same row.
        /// </summary>
        public override void OnMove(int x, int y, bool value)
        {
            // Slot number of the focused button, 0–13.
            int n = GetButtonNumber() - _mbFirstHilite;
            int page = 0;

            if (value)
            {
                // Right-edge slots are 1 and 3 in the top grid and 8 and 13 in the lower rows; for
                // slots 0–3, (n - 4) % 5 is negative in C#, so that test only matches the lower
                // rows. Left-edge slots are 0, 2, 4 and 9.
                if (x == 1 && (n == 1 || n == 3 || (n - 4) % 5 == 4))
                {
                    page = 1;
                }
                else if (x == -1 && (n == 0 || n == 2 || (n - 4) % 5 == 0))
                {
                    page = -1;
                }
            }

            if (page != 0)
            {
                /* Loop through the pages */
                _pageNumber = (_pageNumber + 3 + page) % 3;
                _updateScreen();
                // In the 2x2 grid, subtracting page moves one column (slot 1 going right becomes
                // 0); in the five-wide rows, subtracting 4 * page jumps across the row (slot 8
                // going right becomes 4, slot 9 going left becomes 13).
                if (n < 4)
                {
                    SetButton((n + _mbFirstHilite) - page);
                }
                else
                {
                    SetButton((n + _mbFirstHilite) - (4 * page));
                }
            }
            else
            // Run parent's function
            {
                base.OnMove(x, y, value);
            }
            // Runs after every move, page change or not, so the description always follows the
            // focused slot.
            _updatePreviewScreen();
        }

        
        /// <summary>
        /// Acts on release only and discards the choice by writing back the ball saved at
        /// construction.
        /// </summary>
        public override void OnBackClick(bool value)
        {
            if (!value)
            {
                GameModeInfo.PlayerBalls[_player] = _oldBall; // put ball back to what it was
                Game.Instance.SetMenu(new SetupPlayerScreen());
            }
        }

        /// <summary>
        /// Invoked through the reflected menu buttons with the slot number bound at registration;
        /// acts on release only.
        /// </summary>
        public void OnSelectBall(bool value, int number)
        {
            if (!value)
            {
                int ballIndex = _getBallIndex(number);

                // A locked ball opens the demo screen about super powers instead of being chosen.
                if (GameData.BallSkinList[ballIndex].locked)
                {
                    new DemoScreen(DemoScreen.Screen.SuperPowers);
                }
                else if (!_ballInUseTable[ballIndex])
                {
                    GameModeInfo.PlayerBalls[_player] = ballIndex;
                    Game.Instance.SetMenu(new SetupPlayerScreen());
                }
            }
        }

        /// <summary>
        /// After a purchase the locked flags can change, so both the description and all slots are
        /// redrawn.
        /// </summary>
        public override void OnBuyFullGame()
        {
            _updatePreviewScreen();
            _updateScreen();
        }

        /// <summary>
        /// Moves the highlighted frame to the given slot and records its ball as the player's,
        /// unless another player holds that ball. The slot may be off this page (negative or above
        /// 13); the frame updates are skipped then, but the ball is still recorded.
        /// </summary>
        protected void _selectBall(int number, bool goToOk)
        {
            int ballIndex = _getBallIndex(number);

            if (!_ballInUseTable[ballIndex])
            {
                // Clear previously selected ball (if valid)
                if (_currentBallNumber >= 0 && _currentBallNumber < 14)
                {
                    _ballFrame[_currentBallNumber].Bitmap = "data\\ui\\chooseball\\ballback_n";
                }

                // Set newly selected ball
                if (number >= 0 && number < 14)
                    _ballFrame[number].Bitmap = "data\\ui\\chooseball\\ballback_h";

                GameModeInfo.PlayerBalls[_player] = ballIndex;
                // Recomputed from the index rather than copied, so it yields the same slot number
                // relative to the current page.
                _currentBallNumber = _getBallNumber(ballIndex);

				 _updatePreviewScreen();
            }
        }

        /// <summary>
        /// Redraws all 14 slots for the current page, then re-highlights the player's ball, which
        /// stays unhighlighted if it lies on another page.
        /// </summary>
        protected void _updateScreen()
        {
            _pageNumberText.Text = "Page " + (_pageNumber + 1).ToString() + " of 3";

            int i;
            int ballIndex;

            // Proceed with some page calculations
            for (i = 0; i < 14; i++)
            {
                ballIndex = _getBallIndex(i);

                // Unlocked balls show the model with their material and the in-use overlay where
                // another player has them; locked balls show only the question mark.
                if (!GameData.BallSkinList[ballIndex].locked)
                {
                    _ballShape[i].Visible = true;
                    _ballShape[i].SkinName = GameData.BallSkinList[ballIndex].materialName;

                    _ballInUse[i].Visible = _ballInUseTable[ballIndex];
                    _ballLocked[i].Visible = false;
                    _ballNew[i].Visible = false;
                }
                else
                {
                    _ballShape[i].Visible = false;
                    _ballInUse[i].Visible = false;
                    _ballNew[i].Visible = false;
                    _ballLocked[i].Visible = true;
                }
            }

            // With the player's ball on another page this gives a number outside 0–13, e.g. ball 5
            // seen from page 1 gives -9, which _selectBall handles by only clearing the old frame.
            int ballNumber = _getBallNumber(GameModeInfo.PlayerBalls[_player]);
            _selectBall(ballNumber, false);
        }

        /// <summary>
        /// Fills the description panel from the focused slot and shows the locked-ball hint the
        /// first time a locked ball gets focus.
        /// </summary>
        protected void _updatePreviewScreen()
        {
            int ballNumber = GetButtonNumber() - _mbFirstHilite;
            // Focused slot 3 on page 2 gives index 31. If no ball button is focused, the player's
            // current ball is used instead.
            int ballIndex = _getBallIndex(ballNumber);

            // Verify chosen ball
            if (ballNumber < 0 || ballNumber >= 14)
            {
                // Something wrong: Default to current ball
                ballIndex = GameModeInfo.PlayerBalls[_player];
                ballNumber = _getBallNumber(ballIndex);
            }

            // Obtain power information
            int superPowerIndex = (int)GameData.BallSkinList[ballIndex].superPower;
            // The ball's superPower value is cast to an int and used as the index into
            // SuperPowerList.
            SuperPowerData superPowerData = GameData.SuperPowerList[superPowerIndex];

            if (GameData.BallSkinList[ballIndex].locked)
            {
                UIHelper.SetText(_spDescTitle, superPowerData.Name);
                UIHelper.SetText(_spDescText, "Buy the full version to unlock this super power!");

                _spBallLocked.Visible = true;
                _spBallPreview.Visible = false;
            }
            else
            {
                UIHelper.SetText(_spDescTitle, superPowerData.Name);
                UIHelper.SetText(_spDescText, superPowerData.Desc);

                _spBallLocked.Visible = false;
                _spBallPreview.SkinName = GameData.BallSkinList[ballIndex].materialName;
                _spBallPreview.Visible = true;
            }

            // Hint on first view
            if (GameData.BallSkinList[ballIndex].locked)
            {
                // Shown only while the hint's wasUsed flag is false, so it appears once per locked
                // ball viewed until that flag is set.
                HelpfulHint hint = GameData.HelpfulHintList[(int)HintReference.Locked];
                if (!hint.wasUsed)
                {
                    HelpfulHintDlg.Display(HintReference.Locked, null, null);
                }
            }
        }

        /// <summary>
        /// Rebuilds the table with one entry per ball skin, marking each ball chosen by another
        /// player; the player's own ball and unchosen players (-1) are skipped.
        /// </summary>
        protected void _updateInUseTable()
        {
            _ballInUseTable = new bool[GameData.BallSkinCount];
            for (int i = 0; i < GameData.BallSkinCount; i++)
                _ballInUseTable[i] = false;

            for (int i = 0; i < GameModeInfo.PlayerCount; i++)
            {
                if (i != _player && GameModeInfo.PlayerBalls[i] != -1)
                    _ballInUseTable[GameModeInfo.PlayerBalls[i]] = true;
            }
        }

        /// <summary>
        /// Slot to ball index on the current page, e.g. slot 3 on page 2 gives 31.
        /// </summary>
        protected int _getBallIndex(int ballNumber)
        {
            return _pageNumber * 14 + ballNumber;
        }

        /// <summary>
        /// Inverse of _getBallIndex, e.g. index 31 on page 2 gives slot 3, but on page 0 gives 31,
        /// which is not a valid slot.
        /// </summary>
        protected int _getBallNumber(int ballIndex)
        {
            return ballIndex + (_pageNumber * -14);
        }
    }
}
