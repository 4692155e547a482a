/*
 * Extension and factory helpers for GUI text. They word-wrap a string to a control's width, find
 * break points by SpriteFont measurement, and build text styles from a font name and size. SetText
 * calls GetBreakWord once per line and joins the resulting lines with newlines.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.GUI;

namespace NsMinigolf
{

    static class UIHelper
    {
        public static void SetText(this GUIMLText guiText, string text)
        {

            // The control's style must be a GUIMLTextStyle; otherwise the as cast gives null and
            // this line throws.
            SpriteFont font = (guiText.Style as GUIMLTextStyle).Font.Instance;

            float controlWidth = guiText.Size.X;
 
            List<string> words = new List<string>();

            int index = 0;
            int lastBreak = 0;

            while (index < text.Length)
            {
                // Each pass takes text up to the break position; e.g. with room for only "ab", "ab
                // cd" breaks at 2, giving "ab", then resumes at 3 and takes "cd", so the result is
                // "ab\ncd".
                lastBreak = font.GetBreakWord(text, index, controlWidth);
                if (lastBreak - index > 0)
                {
                    words.Add(text.Substring(index, lastBreak - index));
                }
                else
                    words.Add("");
               
                // Skips the separator at the break so it does not start the next line.
                index = lastBreak + 1;
            }

            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < words.Count; i++)
            {
                builder.Append(words[i]);
                if (i + 1 < words.Count) builder.Append('\n');                
            }

            guiText.Text = builder.ToString();

        }

        /// <summary>
        /// Returns the index of the first character that would push the running width past sizeX,
        /// or the text length if every character fits.
        /// </summary>
        public static int GetBreakChar(this SpriteFont font, string text, int index, float sizeX)
        {
            float width = 0;
            for (int i = index; i < text.Length; i++)
            {
                width += font.MeasureString(text[i].ToString()).X;
                width += i > 0 ? font.Spacing: 0;
                if (width > sizeX)
                    return i;
            }
            return text.Length;
        }

        public static int GetBreakWord(this SpriteFont font, string text, int index, float sizeX)
        {
            float width = 0;
            int c = index;

            // Chunks run from one separator to the next, so each chunk after the first includes
            // its leading separator in the measured width.
            int next = text.IndexOfAny(new char[] { ' ', '\n', '\t' }, c);
            while (c != -1)
            {
                string lenCheck;
                if (next != -1)
                    lenCheck = text.Substring(c, next - c);
                else 
                    lenCheck = text.Substring(c);
                    
                width += font.MeasureString(lenCheck).X;
                width += c > index ? font.Spacing: 0;
                
                // A first word wider than sizeX stays whole on its own line.
                if (width > sizeX && c > index)
                    return c;

                // A newline ends the line even when more text would fit.
                if (next != -1 && text[next] == '\n')
                {
                    return next;
                }

                c = next;
                if (c != -1)
                    next = text.IndexOfAny(new char[] { ' ', '\n', '\t' }, c + 1);
            }

            return text.Length;
        }

        /// <summary>
        /// Builds the font resource path from name and size, e.g. ("Arial Bold", 32) gives
        /// data\fonts\Arial Bold 32; a null color gives black and a null alignment gives
        /// JustifyLeft.
        /// </summary>
        public static GUITextStyle CreateTextStyle(string name, int size, Color? color, TextAlignment? align = null)
        {
            GUITextStyle style = new GUITextStyle();
            style.FontType = "data\\fonts\\" + name + " " + size;
            
            style.TextColor[CustomColor.ColorBase] = color.HasValue? color.Value : new Color(0,0,0);
            style.Alignment = align.HasValue ? align.Value : TextAlignment.JustifyLeft;
            style.SizeToText = false;

            return style;
        }

        /// <summary>
        /// Same as CreateTextStyle, but builds the multi-line style that SetText expects.
        /// </summary>
        public static GUIMLTextStyle CreateMLTextStyle(string name, int size, Color? color, TextAlignment? align = null)
        {
            GUIMLTextStyle style = new GUIMLTextStyle();
            style.FontType = "data\\fonts\\" + name + " " + size;

            style.TextColor[CustomColor.ColorBase] = color.HasValue ? color.Value : new Color(0, 0, 0);
            style.Alignment = align.HasValue ? align.Value : TextAlignment.JustifyLeft;
            style.SizeToText = false;

            return style;
        }
    }
   
}
