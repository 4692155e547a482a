/*
 * Base for menus built on a full-canvas GUI root that is pushed onto the canvas's dialog stack
 * when shown and popped when hidden. Subclasses register MenuButton entries whose rectangles drive
 * directional navigation. OnMove picks the nearest active button in the pushed direction and
 * highlights it, and OnClick forwards press and release to the current button. Focus is taken
 * through Game.Instance when the menu becomes visible with _autoFocus set, and released when it
 * hides. After Dispose the root is unregistered and nulled, and ToggleMenu then returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GarageGames.Torque.GUI;
using GarageGames.Torque.Core;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace NsMinigolf
{
    public abstract class Menu : IDisposable
    {
        protected bool _autoFocus;
        protected GUIControl _root;

        protected bool _visible;
        protected bool _focused;

        /// <summary>
        /// Set by OnMove and cleared by a press in OnClick. While set, a release is swallowed, so a
        /// release from a press made before navigating does not reach the newly selected button.
        /// </summary>
        protected bool _didMove;
        protected bool _firstVisible = true;

        protected List<MenuButton> _buttonList;
        /// <summary>
        /// Index into _buttonList. It starts at 0 as the field default, and -1 is treated as no
        /// selection throughout.
        /// </summary>
        int _currentButton;
        public Menu()
        {
            GUIStyle rootStyle = new GUIStyle();
            rootStyle.Focusable = false;

            _root = new GUIControl();
            _root.Name = this.GetType().ToString();
            _root.Style = rootStyle;
            _root.Layer = 50;
            _root.Visible = true;
            _root.HorizSizing = HorizSizing.RelativeWidth;
            _root.VertSizing = VertSizing.RelativeHeight;
            _root.Size = GUICanvas.Instance.Size;

            _visible = false;
            _autoFocus = false;

            _buttonList = new List<MenuButton>();
        }

        /// <summary>
        /// Hides first, so the dialog is popped and focus released before the root is unregistered.
        /// </summary>
        public virtual void Dispose()
        {
            SetVisible(false);
            GarageGames.Torque.Core.TorqueObjectDatabase.Instance.Unregister(_root);
            _root = null;
        }

        public bool ToggleMenu()
        {
            if (_root == null)
                return false;

            SetVisible(!_visible);
            return _visible;
        }

        public bool IsVisible()
        {
            return _visible;
        }
        /// <summary>
        /// A call with the current state does nothing, so the root is never pushed or popped twice.
        /// </summary>
        public virtual void SetVisible(bool visible)
        {
            if (visible == _visible)
                return;

            if (visible)
            {
                
                GUICanvas.Instance.PushDialogControl(_root, 50);
                if (_autoFocus)
                {
                    if (!_focused)
                        FocusMenu();
                }

                _firstVisible = false;
            }
            else
            {
                GUICanvas.Instance.PopDialogControl(_root);
                if (_focused)
                    UnfocusMenu();
            }

            _visible = visible;
        }
        public virtual void OnMove(int x, int y, bool value)
        {
            if (!value)
                return;

            if (!(_buttonList.Count > 0))
                return;


            // dir is the pushed direction with y flipped, and dirProj is perpendicular to it
            // (their dot product is x*y - y*x = 0). For each other active button, take the point
            // of its rectangle nearest the current button's center. dot measures how far ahead
            // that point is and dotProj how far off to the side; score = dot + 2*dotProj, and
            // lower is better. Only buttons ahead (dot > 0) count.
            int bestPick = 0;

            if (_currentButton != -1)
            {
                Vector2 dir = new Vector2((float)x, -(float)y);
                Vector2 dirProj = new Vector2((float)y, (float)x);

                Vector2 centerPos = 0.5f * (_buttonList[_currentButton].min + _buttonList[_currentButton].max);

                bestPick = _currentButton;
                float bestScore = 9999.0f;
                bool bestWasEdge = false;

                for (int i = 0; i < _buttonList.Count; i++)
                {
                    if (i != _currentButton && _buttonList[i].active)
                    {
                        // Project center on the rectangle
                        Vector2 closestPoint;

                        closestPoint.X = Math.Max(_buttonList[i].min.X, Math.Min(_buttonList[i].max.X, centerPos.X));
                        closestPoint.Y = Math.Max(_buttonList[i].min.Y, Math.Min(_buttonList[i].max.Y, centerPos.Y));

                        // Aligned when the current center falls inside the candidate's span on one
                        // axis, so the nearest point shares that coordinate with the center.
                        bool stateIsEdge = (closestPoint.X == centerPos.X || closestPoint.Y == centerPos.Y);

                        Vector2 rel = closestPoint - centerPos;
                        float dot = Vector2.Dot(rel, dir);
                        float dotProj = Math.Abs(Vector2.Dot(rel, dirProj));

                        float score = dot + 2.0f * dotProj;

                        // An aligned candidate replaces a non-aligned best whatever its score, and
                        // a non-aligned one never replaces an aligned best. Example, pushing right
                        // from center (0,0): a nearest point (5,3) scores 5 + 2*3 = 11, while
                        // (8,0) is aligned and scores 8, so (8,0) wins either way.
                        int edgeMod = ((stateIsEdge ? 1 : 0)-(bestWasEdge ? 1 : 0));
                        if (dot > 0)
                            if (score < bestScore || edgeMod > 0)
                            {
                                if (edgeMod >= 0)
                                {
                                    bestScore = score;
                                    bestPick = i;
                                    bestWasEdge = stateIsEdge;
                                }
                        }
                    }
                }
            }

            // When no candidate qualifies, bestPick stays the current button and SetButton returns
            // early, yet the sound still plays and _didMove is still set.
            SetButton(bestPick);
            Game.Instance.Play2DSound("Menu Button Over");

            _didMove = true;

        }
        /// <summary>
        /// value is true on press and false on release; both reach the current button, and the
        /// sound plays only on press.
        /// </summary>
        public virtual void OnClick(int ctrl, bool value)
        {
            // Eat the mouse up
            if (!value)
            {
                if (_didMove)
                    return;
            }

            if (null == _buttonList)
                return;

            // An index out of range, including -1, ignores the input and leaves _didMove as it
            // was.
            if (_currentButton < 0 || _currentButton >= _buttonList.Count)
                return;
            _didMove = false;


            if (_currentButton != -1)
            {
                if(value)
                    Game.Instance.Play2DSound("Menu Button Press");
                _buttonList[_currentButton].Call(this, value);
            }
        }
        public virtual void OnBackClick(bool value)
        {
        }
        public virtual void OnSpecialClick(SpecialButton button, bool value)
        {
        }
        public virtual void OnBuyFullGame()
        {
        }
        public virtual void OnUpdate()
        {
        }

        protected void FocusMenu()
        {
            Game.Instance.SetFocus(this);
            _focused = true;

            if (_buttonList.Count > 0 && _currentButton != -1)
                _buttonList[_currentButton].Highlight(true);
        }

        protected void UnfocusMenu()
        {
            Game.Instance.UnsetFocus(this);
            _focused = false;

            if (_buttonList.Count > 0 && _currentButton != -1)
                _buttonList[_currentButton].Highlight(false);
        }

        protected int AddButton(MenuButton btn)
        {
            _buttonList.Add(btn);
            return _buttonList.Count - 1;
        }

        /// <summary>
        /// Replaces the entry with a MenuButton built from the old one and the new flag; OnMove
        /// skips entries that are not active.
        /// </summary>
        protected void SetButtonEnabled(int index, bool enabled)
        {
            _buttonList[index] = new MenuButton(_buttonList[index], enabled);
        }

        /// <summary>
        /// The old button is unhighlighted before the new one is lit, whether or not the menu has
        /// focus; -1 clears the selection.
        /// </summary>
        protected void SetButton(int index)
        {
            if (index == _currentButton)
                return;

            if(_currentButton != -1)
            {
                MenuButton button = _buttonList[_currentButton];
                button.Highlight(false);
            }

            _currentButton = index;
            if (_currentButton != -1)
                _buttonList[_currentButton].Highlight(true);
        }

        protected int GetButtonNumber()
        {
            return _currentButton;
        }

        protected MenuButton GetButton()
        {
            return _buttonList[_currentButton];
        }

        protected bool GetButtonEnabled(int index)
        {
            return _buttonList[index].active;
        }
    }
}
