/*
 * Shows a purchase prompt over a full-screen container, with a Buy Now button and a Later button,
 * each paired with a highlight bitmap that starts hidden. Buy Now, on release, looks for a
 * Live-signed-in gamer on the pressing controller and opens either the sign-in guide or the
 * marketplace, recording which through two flags. OnUpdate polls those flags once the guide has
 * closed, moving from sign-in to marketplace or hiding the screen. A static counter picks the
 * promo image and alternates it across constructions.
 */
using System;
using System.Linq;

using GarageGames.Torque.XNA;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace NsMinigolf
{
    public class DemoScreen : Menu
    {
        public enum Screen
        {
            Default = -1,
            SuperPowers,
            UnlockAll,
            HodgePodge,
        }

        /// <summary>
        /// Shared across instances, it holds the image index for the next screen and stays in 0 to
        /// 1 after each constructor wraps it.
        /// </summary>
        private static int _getNowNumber = 0;
        private static int _getNowTotal = 2;
        private int _mbGetNow;
        private int _mbBack;
        /// <summary>
        /// Controller index of the last Buy Now press, cast to PlayerIndex when matching gamers and
        /// opening the guide.
        /// </summary>
        private int _currentControl;
        /// <summary>
        /// Set only after the guide call returns without throwing, and read by OnUpdate once the
        /// guide is no longer visible.
        /// </summary>
        protected bool _showingSignIn = false;
        protected bool _showingMarketplace = false;
        public DemoScreen(Screen showScreen)
        {
            _autoFocus = true;

            // Only UnlockAll and HodgePodge override the rotating index; Default and SuperPowers
            // keep whatever the previous screen left.
            if (showScreen > Screen.SuperPowers)
            {
                _getNowNumber = (int)showScreen;
            }

            GUIStyle _invisible = new GUIStyle { Focusable = false };
            GUIBitmapStyle _bitmap = new GUIBitmapStyle { SizeToBitmap = true };
            GUIButtonStyle _upperRight = new GUIButtonStyle
            {
                FontType = "data\\fonts\\Engravers MT 20",
                TextColor = { [CustomColor.ColorBase] = new Color(255, 250, 200) },
                Alignment = TextAlignment.JustifyCenter
            };

            GUIControl demoBody = new GUIControl
            {
                Style = _invisible,
                Visible = true,
                Size = new Vector2(800.0f, 600.0f),
                HorizSizing = HorizSizing.Width,
                VertSizing = VertSizing.Height
            };
            // Index 0 uses getNow, otherwise getNow plus index+1, so index 1 gives getNow2 and a
            // HodgePodge request (2) gives getNow3.
            GUIBitmap top = new GUIBitmap
            {
                Style = _bitmap,
                Bitmap = _getNowNumber == 0 ? "data\\ui\\getNow" : "data\\ui\\getNow" + (_getNowNumber + 1),
                Visible = true,
                Position = new Vector2(120.0f, 90.0f),
                Size = new Vector2(560.0f, 420.0f),
                HorizSizing = HorizSizing.Center,
                VertSizing = VertSizing.Center,
                Folder = demoBody
            };
            GUIButton buy = new GUIButton
            {
                Style = _upperRight,
                Visible = true,
                ButtonText = "Buy Now!",
                Position = new Vector2(436.0f, 385.0f),
                Size = new Vector2(120.0f, 30.0f),
                Folder = top,
            };
            // Highlight bitmaps sit at exactly their button's position and size and start hidden;
            // they, not the buttons, are what gets registered as menu buttons below.
            GUIBitmap buyh = new GUIBitmap
            {
                Style = _bitmap,
                Bitmap = "data\\ui\\hiliteRed",
                Visible = false,
                Position = new Vector2(436.0f, 385.0f),
                Size = new Vector2(120.0f, 30.0f),
                Folder = top,
            };
            GUIButton later = new GUIButton
            {
                Style = _upperRight,
                Visible = true,
                ButtonText = "Later",
                Position = new Vector2(4.0f, 385.0f),
                Size = new Vector2(120.0f, 30.0f),
                Folder = top,
            };
            GUIBitmap laterh = new GUIBitmap
            {
                Style = _bitmap,
                Bitmap = "data\\ui\\hiliteRed",
                Visible = false,
                Position = new Vector2(4.0f, 385.0f),
                Size = new Vector2(120.0f, 30.0f),
                Folder = top,
            };

            demoBody.Folder = _root;
            demoBody.Size = _root.Size;

            // Handlers are found by name through reflection, so renaming OnClickGetNow or
            // OnBackClick would give a null method without a compile error.
            _mbGetNow = AddButton(new MenuButton(buyh, this.GetType().GetMethod("OnClickGetNow"), null));
            _mbBack = AddButton(new MenuButton(laterh, this.GetType().GetMethod("OnBackClick"), null));

            ToggleMenu();
            Game.Instance.Play2DSound("Helpful Hint");
            // Advance the shared index for the next screen: 0 becomes 1, 1 becomes 0, and 2
            // becomes 1.
            _getNowNumber = (_getNowNumber + 1) % _getNowTotal;
            _showingSignIn = _showingMarketplace = false;
        }

        public override void OnClick(int ctrl, bool value)
        {
            // Dispatch is on the menu's current button number; ctrl is only passed through as the
            // controller index.
            if (GetButtonNumber() == _mbGetNow)
            {
                OnClickGetNow(ctrl, value);
            }
            else if (GetButtonNumber() == _mbBack)
            {
                OnBackClick(value);
            }
        }

        public void OnClickGetNow(int ctrl, bool value)
        {
            if (!value)
            {
                _currentControl = ctrl;
                SignedInGamer number = null;
                // Look for a gamer both signed in to Live and bound to the pressing controller; a
                // local-only profile does not count.
                for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
                {
                    if (Gamer.SignedInGamers[i].IsSignedInToLive && Gamer.SignedInGamers[i].PlayerIndex == (PlayerIndex)_currentControl)
                    {
                        number = Gamer.SignedInGamers[i];
                        break;
                    }
                }
                if (number == null)
                {
                    try
                    {
                        // Requests one sign-in pane limited to online profiles; if the guide
                        // throws, the flag stays false and the press does nothing.
                        Guide.ShowSignIn(1, true);
                        _showingSignIn = true;
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    try
                    {
                        Guide.ShowMarketplace((PlayerIndex)_currentControl);
                        _showingMarketplace = true;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public override void OnBackClick(bool value)
        {
            if (!value)
            {
                ToggleMenu();
            }
        }

        public override void OnBuyFullGame()
        {
            // Prevent our screen from activing the guide after purchase
            SetVisible(false);
        }

        public override void OnUpdate()
        {
            // Sometimes the guide will still be open yet show sign-In will have returned
            if (!Guide.IsVisible)
            {
                // After sign-in, the same Live check as OnClickGetNow is repeated for the stored
                // controller; success goes straight on to the marketplace.
                if (_showingSignIn)
                {
                    SignedInGamer number = null;
                    for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
                    {
                        if (Gamer.SignedInGamers[i].IsSignedInToLive && Gamer.SignedInGamers[i].PlayerIndex == (PlayerIndex)_currentControl)
                        {
                            number = Gamer.SignedInGamers[i];
                            break;
                        }
                    }
                    if (number == null)
                    {
                        //Sign-in failed, done here
                        _showingSignIn = false;
                        // Hiding here ends the flow when no Live profile appeared for that
                        // controller.
                        SetVisible(false);
                        return;
                    }
                    // If ShowMarketplace throws, _showingSignIn stays true, so the next update
                    // with the guide closed tries again.
                    try
                    {
                        Guide.ShowMarketplace((PlayerIndex)_currentControl);
                        _showingSignIn = false;
                        _showingMarketplace = true;
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (_showingMarketplace)
                {
                    // Close when the marketplace closes
                    SetVisible(false);
                }
            }
        }
    }
}
