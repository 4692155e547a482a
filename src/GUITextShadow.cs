/*
 * Draws text with a drop shadow using two linked GUIText controls. The instance built with the
 * parameterless constructor is the shadow, and it creates its own foreground partner, passing
 * itself in as the link. Text, offset, bounds and folder set on the shadow are forwarded to the
 * foreground, while ShadowColor set on the foreground is forwarded to the shadow. On each render
 * the foreground copies the shadow's Visible flag. When a style arrives, the shadow hands the
 * original to the foreground and gives itself a copy recolored to the shadow color.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.Platform;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.GUI;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Util;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace NsMinigolf
{
    public class GUITextShadow : GUIText
    {
        private GUITextShadow _linkedText;
        private Vector2 _position;

        /// <summary>
        /// True for the instance made by the parameterless constructor, which draws the shadow and
        /// does the forwarding; false for the foreground partner it creates.
        /// </summary>
        private bool _isShadow;

        private Vector2 _shadowOffset = new Vector2(2f, 2f);
        private Color _shadowColor = new Color(0, 0, 8, 255);

        /// <summary>
        /// Builds the foreground half; its link points back to the shadow that created it.
        /// </summary>
        public GUITextShadow(GUITextShadow linkedText)
        {
            _isShadow = false;
            _linkedText = linkedText;
        }
        public GUITextShadow()
        {
            _isShadow = true;

            _linkedText = new GUITextShadow(this);
            _linkedText.Visible = Visible;
        }

        public override string Text
        {
            get 
            {
                return base.Text;
            }
            set
            {
                base.Text = value;

                if (_isShadow)
                    _linkedText.Text = value;
            }
        }

        public Color ShadowColor
        {
            get
            {
                return _shadowColor;
            }
            set
            {
                _shadowColor = value;
                // On the shadow, the color goes straight into its own style's base text color once
                // a style exists. Before that it is only stored, and _OnNewStyle uses it when it
                // builds the shadow style.
                if (_isShadow && Style != null)
                {
                    (Style as GUITextStyle).TextColor[CustomColor.ColorBase] = value;
                }
                else if (!_isShadow)
                {
                    _linkedText.ShadowColor = value;
                }
            }
        }
        public Vector2 ShadowOffset
        {
            get
            {
                return _shadowOffset;
            }
            set
            {
                _shadowOffset = value;

                if (_isShadow)
                    _linkedText.ShadowOffset = value;

                // Reassigns the position last stored by SetBounds after the offset has changed.
                if (_isShadow)
                {
                    Position = _position;
                }
            }
        }
        /// <summary>
        /// The two copies are split around the requested position by half the offset each way, so
        /// they end up a full offset apart. Example: offset (2,2) and position (100,50) place the
        /// shadow at (101,51) and the foreground at (99,49).
        /// </summary>
        public override void SetBounds(Vector2 position, Vector2 extent)
        {
            if (_isShadow)
            {
                base.SetBounds(position + _shadowOffset * 0.5f, extent);
                _linkedText.SetBounds(position, extent);
            }
            else
            {
                base.SetBounds(position - _shadowOffset * 0.5f, extent);
            }
            _position = position;
        }

        public override void OnAddToFolder()
        {
            base.OnAddToFolder();

            if (_isShadow)
                _linkedText.Folder = Folder;
        }
        public override void OnRemoveFromFolder()
        {
            base.OnRemoveFromFolder();

            if (_isShadow)
                _linkedText.Folder = Folder;
        }
        /// <summary>
        /// Visible is kept in step each frame. The shadow pushes its flag to the foreground and the
        /// foreground pulls it from the shadow, so the shadow instance's Visible governs both.
        /// </summary>
        public override void OnRender(Vector2 offset, RectangleF updateRect)
        {
            if (_isShadow)
                _linkedText.Visible = Visible;
            else
                Visible = _linkedText.Visible;

            base.OnRender(offset, updateRect);
        }
        /// <summary>
        /// The foreground takes the style unchanged. The shadow copies the listed fields of the
        /// incoming text style into a new style whose base text color is the shadow color. It then
        /// hands the original style to the foreground and applies the copy to itself.
        /// </summary>
        protected override bool _OnNewStyle(GUIStyle style)
        {
            if (!_isShadow)
                return base._OnNewStyle(style);

            /// Need to hardcode a new style for this TextShadow
            GUITextStyle textStyle = style as GUITextStyle;
            GUITextStyle newTextStyle = new GUITextStyle();
            newTextStyle.Alignment = textStyle.Alignment;
            newTextStyle.Bitmap = textStyle.Bitmap;
            newTextStyle.FontType = textStyle.FontType;
            newTextStyle.HasBorder = textStyle.HasBorder;
            newTextStyle.IsOpaque = textStyle.IsOpaque;
            newTextStyle.Material = textStyle.Material;
            newTextStyle.SizeToText = textStyle.SizeToText;
            newTextStyle.TextColor[CustomColor.ColorBase] = _shadowColor;


            _linkedText.Style = style;
            return base._OnNewStyle(newTextStyle);
        }
    }
}
