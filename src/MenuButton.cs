using GarageGames.Torque.GUI;
using GarageGames.Torque.MathUtil;
using Microsoft.Xna.Framework;
using System.Reflection;

namespace NsMinigolf
{
    ///////////////////////////////////////////////////////////////////////////
    /// A structure for supporting menu buttons
    public struct MenuButton
    {
        /// Top left corner of button in normalized (0--1) coords
        public Vector2 min;

        /// Bottom right corner of button in normalized (0--1) coords
        public Vector2 max;

        /// A menu item that is made visible when this button is pressed.
        /// General menu buttons may not use this, but it is needed for
        /// any button group.
        public GUIControl highlight;

        /// A command to execute when the button is activated
        public MethodInfo command;

        /// An extra variable to return with the command
        public object extravariable;

        /// Whether or not the button is even active (v. disabled)
        public bool active;

        /// Function to highlight the button, using the menu item specified
        /// in the constructor.
        public void Highlight(bool value)
        {
            // Buttons built without a highlight control are left alone when highlighted.
            if (highlight != null)
                highlight.Visible = value;
        }

        /// Call a button's tie-in function, if there is one
        public void Call(object obj, bool value)
        {
            // The method is called by reflection, so its parameters must match: (bool) alone, or
            // (bool, extra) when extravariable is set, as in OnSetPlayerNumber(bool, int). A boxed
            // zero is not null, so an extra of 0 is still passed.
            if (command != null)
            {
                if (extravariable != null)
                    command.Invoke(obj, new object[] {value, extravariable});
                else
                    command.Invoke(obj, new object[] { value });
            }
        }

        /// sets the button to active or inactive
        public void SetActive(bool value)
        {
            active = value; 
        }


        ///////////////////////////////////////////////////////////////////////
        /// Constructors
        ///////////////////////////////////////////////////////////////////////

        public MenuButton(MenuButton x, bool? active_)
        {
            min = x.min;
            max = x.max;
            highlight = x.highlight;
            command = x.command;
            extravariable = x.extravariable;
            // A null active_ copies the source's state; otherwise it replaces it.
            if (active_ != null)
                active = active_.Value;
            else
                active = x.active;
        }

        /// a constructor for setting the min and max points manually
        public MenuButton(Vector2 min_, Vector2 max_, GUIControl highlight_,
            MethodInfo command_, object extravariable_)
        {
            min = min_;
            max = max_;
            highlight = highlight_;
            command = command_;
            extravariable = extravariable_;
            active = true;
        }

        /// a constructor for making a button out of a menu bitmap
        public MenuButton(GUIControl highlight_, MethodInfo command_, object extravariable_)
        {
            highlight = highlight_;
            command = command_;
            // Positions are relative to their folder, so the offsets of every GUIControl ancestor
            // are added to get the rectangle in root coordinates. The walk stops at the first
            // folder that is not a GUIControl.
            GUIControl par = (highlight.Folder as GUIControl);
            min = highlight.Position;
            max = highlight.Position + highlight.Size;
            while (par != null)
            {
                min += par.Position;
                max += par.Position;
                par = (par.Folder as GUIControl);
            }
            extravariable = extravariable_;
            active = true;
        }

        /// a constructor for setting the min and max points manually
        public MenuButton(Vector2 min_, Vector2 max_, 
            MethodInfo command_, object extravariable_)
        {
            min = min_;
            max = max_;
            highlight = null;
            command = command_;
            extravariable = extravariable_;
            active = true;
        }


    }
}
