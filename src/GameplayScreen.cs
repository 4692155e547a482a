/*
 * Builds the in-game heads-up display: course name, hole number and par at the top left, a
 * right-aligned score row for each of up to four players, the super-power name and description at
 * the bottom left, and a centred Press Start prompt. The constructor lays every control out in an
 * 800x600 design space under one container. It then attaches that container to the menu root,
 * sizes it to the screen and fills the texts from GameModeInfo through _updateScreen. Update
 * repeats that refresh, which also resets every shown score to 0 and hides the power labels.
 * SetPlayerScore and SetPlayerPower must therefore be called after Update for their values to
 * remain.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Core;

namespace NsMinigolf
{
    public class GameplayScreen : Menu
    {
        GUITextShadow _courseName;
        GUITextShadow _holeNumber;
        GUITextShadow _holePar;

        GUITextShadow[] _parText;

        GUIText _superPowerName;
        GUIText _superPowerDesc;

        GUITextShadow _pressStart;

        public GameplayScreen()
        {
            // pos is the top-left margin and pos2 the bottom-right corner of the usable area, both
            // in the 800x600 design space.
            Vector2 pos = new Vector2(78, 62);
            Vector2 pos2 = new Vector2(700, 560);

            // adjust UI to screen resolution
            if (_root.Size.X > 1000)
            {
                // On wide screens the margin becomes 10% of the root size; e.g. a 1280x720 root
                // gives pos (128,72) and pos2 (672,528).
                pos = _root.Size * 0.1f;
                pos2 = new Vector2(800, 600) - pos;
            }

            // Invisible style for placement.
            GUIStyle invisibleStyle = new GUIStyle();
            invisibleStyle.Focusable = false;

            GUITextStyle courseNameStyle = new GUITextStyle();
            courseNameStyle.FontType = "data\\fonts\\Joint by Pizzadude 40";
            courseNameStyle.TextColor[CustomColor.ColorBase] = new Color(255, 255, 0);
            courseNameStyle.SizeToText = false;

            GUITextStyle holeTextStyle = new GUITextStyle();
            holeTextStyle.FontType = "data\\fonts\\Arial Bold 40";
            holeTextStyle.TextColor[CustomColor.ColorBase] = new Color(255, 255, 0);
            holeTextStyle.SizeToText = false;

            // create gui control and add it to the screen
            GUIControl gameplayScreen = new GUIControl();
            gameplayScreen.Style = invisibleStyle;
            // Sized to the design space first so the children can be placed in it; it is resized
            // to the root near the end of the constructor.
            gameplayScreen.Size = new Vector2(800, 600);
            gameplayScreen.Visible = true;
            gameplayScreen.HorizSizing = HorizSizing.Width;
            gameplayScreen.VertSizing = VertSizing.Height;

            // add course name gui to the screen
            _courseName = new GUITextShadow();
            _courseName.Style = courseNameStyle;
            // The starting texts here are overwritten by _updateScreen at the end of the
            // constructor.
            _courseName.Text = "Golden Hills";
            _courseName.Visible = true;
            _courseName.Position = new Vector2(pos.X, pos.Y);
            _courseName.Size = new Vector2(400, 40);
            _courseName.ShadowColor = new Color(0, 0, 0, 160);
            _courseName.Folder = gameplayScreen;

            // add hole name gui to the screen
            _holeNumber = new GUITextShadow();
            _holeNumber.Style = holeTextStyle;
            _holeNumber.Text = "Hole 1";
            _holeNumber.Visible = true;
            // The hole and par lines sit 32 and 68 pixels below the course name.
            _holeNumber.Position = new Vector2(pos.X, pos.Y + 32);
            _holeNumber.Size = new Vector2(400, 40);
            _holeNumber.ShadowColor = new Color(0, 0, 0, 160);
            _holeNumber.Folder = gameplayScreen;

            // add hole par gui to the screen
            _holePar = new GUITextShadow();
            _holePar.Style = holeTextStyle;
            _holePar.Text = "Par 3";
            _holePar.Visible = true;
            _holePar.Position = new Vector2(pos.X, pos.Y + 68);
            _holePar.Size = new Vector2(200, 40);
            _holePar.ShadowColor = new Color(0, 0, 0, 160);
            _holePar.Folder = gameplayScreen;

            // add par list
            _parText = new GUITextShadow[4];
            // One row for each possible player, four in all; _updateScreen shows only as many as
            // GameModeInfo.PlayerCount.
            for (int i = 0; i < 4; i++)
            {
                _parText[i] = new GUITextShadow();
                _parText[i].Style = UIHelper.CreateTextStyle("Arial Bold", 32, new Color(255, 255, 0),
                        TextAlignment.JustifyRight);
                // Each row is 310 wide and starts 310 left of pos2.X, so its right edge sits on
                // pos2.X (700 by default); rows are 30 apart, starting at pos.Y.
                _parText[i].Position = new Vector2(pos2.X-310, pos.Y + i * 30);
                _parText[i].Text = "Newbot: 2";
                _parText[i].Visible = false;
                _parText[i].Size = new Vector2(310, 32);
                _parText[i].ShadowColor = new Color(0, 0, 0, 224);
                _parText[i].HorizSizing = HorizSizing.Left;
                _parText[i].Folder = gameplayScreen;
            }

            // add super power gui to the screen
            GUIControl superPower = new GUIControl();
            superPower.Style = invisibleStyle;
            superPower.Visible = true;
            superPower.Position = new Vector2(pos.X, pos2.Y-70);
            superPower.Size = new Vector2(400, 60);
            superPower.HorizSizing = HorizSizing.Right;
            superPower.VertSizing = VertSizing.Top;
            superPower.Folder = gameplayScreen;

            _superPowerName = new GUIText();
            _superPowerName.Style = UIHelper.CreateTextStyle("Arial Bold", 28, new Color(255, 255, 0),
                null);
            _superPowerName.Text = "Explosive Backspin";
            // Hidden until SetPlayerPower receives a value.
            _superPowerName.Visible = false;
            _superPowerName.Position = new Vector2(2, 2);
            _superPowerName.Size = new Vector2(400, 40);
            _superPowerName.Folder = superPower;

            _superPowerDesc = new GUIText();
            _superPowerDesc.Style = UIHelper.CreateTextStyle("Arial Bold", 24, new Color(255, 255, 0), null);
            _superPowerDesc.Text = "(Always Active)";
            _superPowerDesc.Visible = false;
            _superPowerDesc.Position = new Vector2(2, 30);
            _superPowerDesc.Size = new Vector2(400, 40);
            _superPowerDesc.Folder = superPower;

            // add press start to the screen
            _pressStart = new GUITextShadow();
            _pressStart.Style = UIHelper.CreateTextStyle("Arial Bold", 40, new Color(255, 255, 0),
                TextAlignment.JustifyCenter);
            _pressStart.Text = "Press Start";
            _pressStart.Visible = false;
            // At (200,280) with a size of 400x40 the prompt is centred in 800x600, with its middle
            // at (400,300).
            _pressStart.Position = new Vector2(200, 280);
            _pressStart.Size = new Vector2(400, 40);
            _pressStart.ShadowColor = new Color(0, 0, 0, 160);
            _pressStart.HorizSizing = HorizSizing.Center;
            _pressStart.VertSizing = VertSizing.Center;
            _pressStart.Folder = gameplayScreen;

            // Attached to the root and resized to it only after every child has been placed in
            // design coordinates.
            gameplayScreen.Folder = _root;
            gameplayScreen.Size = _root.Size;

            _updateScreen();

            // Called last, once the whole layout exists and is attached to the root.
            ToggleMenu();
        }

        /// <summary>
        /// player indexes _parText directly, so it must be 0 to 3 or the array access throws; the
        /// text is the player's name, a colon and the formatted score.
        /// </summary>
        public void SetPlayerScore(int player, int score)
        {
            _parText[player].Text = GameModeInfo.GetPlayerName(player) + ": " +
                GameModeInfo.FormatScore(score, false);
        }

        /// <summary>
        /// A null argument hides both labels; otherwise the description shows whether the power
        /// needs a button press (NeedsTrigger) or is always on.
        /// </summary>
        public void SetPlayerPower(SuperPowerData? data)
        {
            bool hasPower = data.HasValue;
            _superPowerName.Visible = hasPower;
            _superPowerDesc.Visible = hasPower;
           
            if (hasPower)
            {
                _superPowerName.Text = data.Value.Name;
                if (data.Value.NeedsTrigger)
                    _superPowerDesc.Text = "(Click A to Activate)";
                else
                    _superPowerDesc.Text = "(Always Active)";
            }
        }
        public void EnablePressStart(bool enable)
        {
            _pressStart.Visible = enable;
        }

        public void Update()
        {
            _updateScreen();
        }

        protected void _updateScreen()
        {
            _courseName.Text = GameModeInfo.GetCurrentCourse().name;
            // HoleIndex counts from 0, so index 0 shows as Hole 1.
            _holeNumber.Text = "Hole " + (GameModeInfo.HoleIndex + 1);
            _holePar.Text = "Par " + GameModeInfo.GetCurrentHole().GetParString(GameModeInfo.GameMode);

            // The power labels are hidden on every refresh, so SetPlayerPower has to be called
            // again afterwards.
            _superPowerName.Visible = false;
            _superPowerDesc.Visible = false;

            for (int i = 0; i < 4; i++)
            {
                // Rows beyond PlayerCount are hidden, and shown rows restart at a score of 0; with
                // more than four players, only the first four get a row.
                _parText[i].Visible = (i < GameModeInfo.PlayerCount);
                if (i < GameModeInfo.PlayerCount)
                    SetPlayerScore(i, 0);
            }

        }
    }

    
}
