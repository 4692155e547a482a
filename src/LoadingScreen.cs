/*
 * Builds a loading screen that shows the course name and hole name over a progress strip in which
 * a bar grows and a ball slides as loading goes on. The constructor assembles a control tree
 * (backdrop, centred frame, title, progress container, overlay), attaches it to the menu root,
 * draws zero progress and then calls ToggleMenu. After that, callers report progress through
 * UpdateProgress, which moves only the two fields kept for that purpose.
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
    public class LoadingScreen :Menu
    {
        /// <summary>
        /// Container 280 pixels wide that holds the hole name, the bar and the ball, so their
        /// positions are relative to it rather than to the frame.
        /// </summary>
        private GUIControl _loadingProgress;
        private GUIBitmap _loadingBall;

        private GUIBitmap _loadingBar;

        public LoadingScreen(string courseName, string holeName)
            : base()
        {
            _autoFocus = true;
            GUIStyle guiNoFocusStyle = new GUIStyle();
            guiNoFocusStyle.Focusable = false;
            GUIBitmapStyle guiBitmapStyle = new GUIBitmapStyle();
            guiBitmapStyle.SizeToBitmap = true;
            GUIBitmap background = new GUIBitmap();
            background.Style = new GUIBitmapStyle();
            background.Bitmap = "data\\ui\\backdrop";
            background.Visible = true;
            // This 800 by 600 size is replaced with the root's size once the backdrop is attached
            // at the end of the constructor.
            background.Size = new Vector2(800f, 600f);
            background.HorizSizing = HorizSizing.Width;
            background.VertSizing = VertSizing.Height;
            // Framework for other GUI controls
            GUIBitmap frame = new GUIBitmap();
            frame.Style = guiBitmapStyle;
            frame.Bitmap = "data\\ui\\loading\\loadingGui";
            frame.Visible = true;
            frame.Position = new Vector2(166, 80);
            frame.Size = new Vector2(468, 205);
            frame.HorizSizing = HorizSizing.Center;
            frame.VertSizing = VertSizing.Center;
            frame.Folder = background;

            GUITextShadow _title = new GUITextShadow();
            _title.Style = UIHelper.CreateTextStyle("Joint by Pizzadude", 42, new Color(255, 255, 0), TextAlignment.JustifyCenter);
            _title.ShadowColor = new Color(0, 0, 0, 128);
            _title.Visible = true;
            _title.Text = courseName;
            _title.Position = new Vector2(0, 50);
            _title.Size = new Vector2(468, 44);
            _title.Folder = frame;

            _loadingProgress = new GUIControl();
            _loadingProgress.Style = guiNoFocusStyle;
            _loadingProgress.Visible = true;
            _loadingProgress.Position = new Vector2(94, 132);
            _loadingProgress.Size = new Vector2(280, 54);
            _loadingProgress.Folder = frame;

            GUIText _loadingText = new GUIText();
            _loadingText.Style = UIHelper.CreateTextStyle("Joint by Pizzadude", 24, new Color(0, 96, 16), TextAlignment.JustifyCenter);
            _loadingText.Visible = true;
            _loadingText.Text = holeName;
            _loadingText.Position = new Vector2(-6, 12);
            _loadingText.Size = new Vector2(280, 28);
            _loadingText.Folder = _loadingProgress;

            _loadingBar = new GUIBitmap();
            _loadingBar.Style = guiBitmapStyle;
            _loadingBar.Bitmap = "data\\ui\\hilite";
            _loadingBar.Visible = true;
            _loadingBar.Position = new Vector2(0, 0);
            // The 2-pixel width is only a starting value, because the UpdateProgress(0f) call at
            // the end of the constructor sets it to 0.
            _loadingBar.Size = new Vector2(2, 54);
            _loadingBar.Folder = _loadingProgress;

            _loadingBall = new GUIBitmap();
            _loadingBall.Style = guiBitmapStyle;
            _loadingBall.Bitmap = "data\\ui\\fsBall";
            _loadingBall.Visible = true;
            _loadingBall.Position = new Vector2(-6, 8);
            _loadingBall.Size = new Vector2(34, 35);
            _loadingBall.Folder = _loadingProgress;


            GUIBitmap loadingOverlay = new GUIBitmap();
            loadingOverlay.Style = guiBitmapStyle;
            loadingOverlay.Bitmap = "data\\ui\\loading\\overlay";
            loadingOverlay.Visible = true;
            // The overlay sits 4 pixels left of the progress container and is 6 pixels wider, so
            // it spans the container's 280 pixels. It is added to the frame after the container.
            loadingOverlay.Position = new Vector2(90, 132);
            loadingOverlay.Size = new Vector2(286, 54);
            loadingOverlay.Folder = frame;
            

            // The backdrop is attached to the root only once the whole tree is built, and is then
            // stretched to the root's size.
            background.Folder = _root;
            background.Size = _root.Size;

            UpdateProgress(0f);

            ToggleMenu();
        }

        /// <summary>
        /// Takes progress as a fraction from 0 to 1, with no clamping. The bar is percent × 280
        /// wide, and the ball's x runs from -6 to 258 (percent × 264 − 6). For 0.5 the bar is 140
        /// wide and the ball sits at x 126. Values above 1 carry both past the container's 280
        /// pixels.
        /// </summary>
        public void UpdateProgress(float percent)
        {
            _loadingBall.Position = new Vector2(percent * 264 - 6, 8);
            _loadingBar.Size = new Vector2(percent * 280, 54);
        }
    }
}
