/*
 * Draws a swing power gauge as two stacked, clipped copies of a 128 by 246 bitmap: the base image
 * shows in the upper window and the lit image in the lower one. Positions are laid out for an 800
 * by 600 screen and scaled to the size of the GUI root. SetSwingPercent resizes and moves both
 * windows so the lit part fills the given fraction from the bottom. SetVisible reapplies the last
 * fraction, so the gauge matches the current root size whenever it is shown.
 */
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;

namespace NsMinigolf
{
    public class SwingIndicatorMenu : Menu
    {
        private GUIControl _swingOffCtrl;
        private GUIControl _swingOnCtrl;

        private GUIBitmap _swingOffBmp;
        private GUIBitmap _swingOnBmp;

        private float _percent = 0f;

        private Vector2 _relativeSize;

        public SwingIndicatorMenu()
        {
            GUIStyle backStyle = new GUIStyle();
            backStyle.Focusable = false;

            GUIBitmapStyle bitmapStyle = new GUIBitmapStyle();
            bitmapStyle.SizeToBitmap = true;
            
            // Create a canvas which sizes with the gui root.
            GUIControl canvasCtrl = new GUIControl();
            canvasCtrl.Style = backStyle;
            // 800 by 600 is the layout size that SetSwingPercent divides the root size by.
            canvasCtrl.Size = new Vector2(800, 600);
            canvasCtrl.Visible = true;
            canvasCtrl.HorizSizing = HorizSizing.Left;
            canvasCtrl.VertSizing = VertSizing.Bottom;

            _swingOffCtrl = new GUIControl();
            _swingOffCtrl.Style = backStyle;
            _swingOffCtrl.Position = new Vector2(440, 246);
            _swingOffCtrl.Visible = true;
            _swingOffCtrl.HorizSizing = HorizSizing.Relative;
            _swingOffCtrl.VertSizing = VertSizing.Relative;
            _swingOffCtrl.Folder = _root;


            // SizeToBitmap is set in the style, but SetSwingPercent still sets each bitmap's size
            // directly.
            _swingOffBmp = new GUIBitmap();
            _swingOffBmp.Style = bitmapStyle;
            _swingOffBmp.Bitmap = "data\\ui\\game\\Swing_base";
            _swingOffBmp.Visible = true;
            _swingOffBmp.VertSizing = VertSizing.Bottom;
            _swingOffBmp.Folder = _swingOffCtrl;

            _swingOnCtrl = new GUIControl();
            _swingOnCtrl.Style = backStyle;
            _swingOnCtrl.Position = new Vector2(440, 246);
            _swingOnCtrl.Visible = true;
            _swingOnCtrl.HorizSizing = HorizSizing.Relative;
            _swingOnCtrl.VertSizing = VertSizing.Relative;
            _swingOnCtrl.Folder = _root;

            _swingOnBmp = new GUIBitmap();
            _swingOnBmp.Style = bitmapStyle;
            _swingOnBmp.Bitmap = "data\\ui\\game\\Swing";
            _swingOnBmp.Visible = true;
            _swingOnBmp.VertSizing = VertSizing.Bottom;
            _swingOnBmp.Folder = _swingOnCtrl;


            canvasCtrl.Folder = _root;
            canvasCtrl.Size = _root.Size;
            _percent = 0f;
            // The constructor ends by calling ToggleMenu.
            this.ToggleMenu();
        }

        public override void SetVisible(bool visible)
        {
            base.SetVisible(visible);
            if (visible)
            {
                SetSwingPercent(_percent);
            }            
        }

        public void SetSwingPercent(float per)
        {
            _percent = per;
            // With a root of 1600 by 1200 the ratio is (2, 2), so every size and position below
            // doubles.
            _relativeSize = _root.Size / new Vector2(800, 600);
            // Sizes use only the vertical ratio, which keeps the bitmap's aspect ratio; positions
            // use both ratios.
            _swingOffBmp.Size = new Vector2(128, 246) * _relativeSize.Y;
            _swingOnBmp.Size = new Vector2(128, 246) * _relativeSize.Y;

            // For per 0.25, 246 × 0.25 is 61.5, which truncates to 61, so height is 185: the base
            // window stays 185 tall and the lit window starts 185 lower.
            int height = 246 - (int)(246 * per);

            _swingOffCtrl.Size = new Vector2(128, height) * _relativeSize.Y;
            _swingOffCtrl.Position = new Vector2(440, 246) * _relativeSize;

            _swingOnCtrl.Size = new Vector2(128, 256 - height) * _relativeSize.Y;
            _swingOnCtrl.Position = (new Vector2(440, 246 + height)) * _relativeSize;
            // Moving the lit bitmap up by height inside its window lines up its lower part with
            // the gauge, so only that part shows.
            _swingOnBmp.Position = new Vector2(0, -height) * _relativeSize.Y;
        }
    }
}
