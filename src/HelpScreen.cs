/*
 * Builds and runs a paged help screen for the minigolf game, using Torque X GUI controls. A static
 * table of HelpScreenMenu entries holds one page each. The constructor lays out every control once
 * inside a centred panel, then calls _updateScreen to show page 0. Horizontal input reaches
 * OnMove, which changes _currentPage, the only state shared between input handling and drawing.
 * _updateScreen then resets visibility, titles and text from the current entry, and both the
 * main-menu button and the back action leave by installing a new SetupMainScreen.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using GarageGames.Torque.XNA;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.T2D;

namespace NsMinigolf
{
    /// <summary>
    /// A value record for one help page. The constructor used decides the page kind: the
    /// one-argument form makes a picture page (isTm true, no text), while the others fill one, two
    /// or three text blocks and set hasDesc2 and hasDesc3 to match the argument count.
    /// </summary>
    public struct HelpScreenMenu
    {
        public string title;
        /// <summary>
        /// When true, _updateScreen hides all three description blocks and shows the fixed picture
        /// and its caption instead.
        /// </summary>
        public bool isTm;
        public string desc1text;
        /// <summary>
        /// The size fields are font sizes passed to UIHelper.CreateMLTextStyle on each page change.
        /// desc1size is read whenever isTm is false, and the other two only when their has flag is
        /// true.
        /// </summary>
        public int desc1size;        
        public bool hasDesc2;
        public string desc2text;
        public int desc2size;
        public bool hasDesc3;
        public string desc3text;
        public int desc3size;

        /// <summary>
        /// A struct constructor must assign every field, so the unused texts are set to null and
        /// the sizes to zero; _updateScreen never reads them for a picture page.
        /// </summary>
        public HelpScreenMenu(string _title)
        {
            title = _title;
            isTm = true;
            desc1text = desc2text = desc3text = null;
            desc1size = desc2size = desc3size = 0;
            hasDesc2 = hasDesc3 = false;
        }

        public HelpScreenMenu(string _title, string _desc1text, int _desc1size, Color _desc1color)
        {
            title = _title;
            isTm = false;
            desc1text = _desc1text;
            desc1size = _desc1size;
            // With both flags false, only the first text block is shown for this page.
            hasDesc2 = false;
            hasDesc3 = false;
            desc2text = desc3text = null;
            desc2size = desc3size = 0;
        }

        public HelpScreenMenu(string _title, string _desc1text, int _desc1size, Color _desc1color, string _desc2text, int _desc2size, Color _desc2color)
        {
            title = _title;
            isTm = false;
            desc1text = _desc1text;
            desc1size = _desc1size;

            // Setting hasDesc2 makes _updateScreen show and fill the centre-aligned second block.
            hasDesc2 = true;
            desc2text = _desc2text;
            desc2size = _desc2size;

            hasDesc3 = false;
            desc3text = null;
            desc3size = 0;
        }

        public HelpScreenMenu(string _title, string _desc1text, int _desc1size, Color _desc1color, string _desc2text, int _desc2size, Color _desc2color, string _desc3text, int _desc3size, Color _desc3color)
        {
            title = _title;
            isTm = false;
            desc1text = _desc1text;
            desc1size = _desc1size;

            hasDesc2 = true;
            desc2text = _desc2text;
            desc2size = _desc2size;

            // All three blocks are shown for this page, as left, centre and right columns over the
            // same area.
            hasDesc3 = true;
            desc3text = _desc3text;
            desc3size = _desc3size;
        }
    }

    public class HelpScreen : Menu
    {
        /// <summary>
        /// Array order is display order: index 0 is shown first, and the Previous/Next labels show
        /// the titles of the neighbouring entries. With the nine entries here, valid pages run from
        /// 0 to 8. Paging bounds come from sMenuData.Length, so adding an entry needs no other
        /// change.
        /// </summary>
        private static HelpScreenMenu[] sMenuData = new HelpScreenMenu[] {
            new HelpScreenMenu("Getting Started", 
                "The easiest way to get started is to just play the Tutorial course.  As you play hints will pop up that explain how everything works.",
                22, new Color(206, 211, 111)
            ),
            new HelpScreenMenu("Positioning the Ball", 
                "Before your first putt on each hole you can easily position the ball on the start pad by moving the left stick.  Press A when you are happy with your ball's position.",
                22, new Color(206, 211, 111)
            ),
            new HelpScreenMenu("Aiming and Putting",
                "Move your left stick from side to side to aim your putt.  The aiming line will help you to see where you are aiming.\n\nClick the A button to draw back your putter and click the A button a second time to swing the putter back forward.  The farther back you draw the putter, the harder the ball will be hit.",
                22, new Color(206, 211, 111)
            ),
            new HelpScreenMenu("Super Powers",
                "Some golf balls have super powers!  Go to the ball selection menu to see a description of what each super power does.\n\nSome super powers can be triggered once per putt.  To trigger a super power, just press the A button any time after you putt.",
                22, new Color(206, 211, 111)
            ),
            new HelpScreenMenu("Credits",
                "Direction, Design & Coding\nSam Carter\n\nArt Direction & Artwork\nJordan Blake\n\nCoding, Artwork & Porting\nOwen Carter",
                22, new Color(255, 255, 255),
                "Direction, Design & Coding\nSam Carter\n\nArt Direction & Artwork\nJordan Blake\n\nCoding, Artwork & Porting\nOwen Carter",
                22, new Color(195, 214, 111)
            ),
            new HelpScreenMenu("About Greenhill Games"),

            new HelpScreenMenu("GaragesGames Crew Thanks", 
				"Dan Mercer\nRob Ashby\nGus Kendrick\nLee Whitlow\nNate Ellison\nCarl Granger\n\nTorque X 3D is designed from the ground up to harness the power of XNA. Written entirely in C# and based on the proven Torque Game Engine Advanced, the result is the most powerful C# 3D game engine on the planet.",
                18, new Color(206, 211, 111),
				"Neil Ostrander\nAaron Pell\nGrant Holloway\nRoss Tillman\nWade Corbin",
                18, new Color(206, 211, 111),
				"Glen Upton\nSeth Marlow\nKyle Brandt\nDana Rourke\nVictor Lund",
                18, new Color(206, 211, 111)
            ),
            new HelpScreenMenu("Community Thanks",
				"Thanks to the following individuals for playtesting, writing tutorials, posting resources, and helping in other ways.\n\nHal Norris\nCraig Dunmore\nFelix Arroyo\nTroy Sutter\nIan Pickett\nRay Colburn\nOscar Lindqvist\nSimon Hargrove",
                18, new Color(206, 211, 111),
				"\n\n\nCole Avery\nWalter Finch\nMorgan Stroud\nEli Tran\nIvo Petrak\nNora Lindqvist\nGary Whitcomb\nReid Lowell",
                18, new Color(206, 211, 111),
				"\n\n\nFloyd Kessler\nQuinn Radley\nHugo Lindqvist\nBrent Oakes\nDale Moretti\nLance Duval\nPerry Vance\nTodd Winslow",
                18, new Color(206, 211, 111)
            ),
            new HelpScreenMenu("More Thanks",
				"Special thanks to Martin Ostrow for his many resources on Torque X.\n\nThanks to both Font Garden and Pizza Dude for making such nice fonts.",
                18, new Color(206, 211, 111)
            ),
        };

        /// <summary>
        /// Index into sMenuData. The clamp in OnMove keeps it between 0 and Length - 1.
        /// </summary>
        private int _currentPage = 0;

        /// <summary>
        /// Previous and Next are never registered as menu buttons, so they only act as labels and
        /// paging goes through OnMove. Each hilite bitmap covers the same rectangle as its button
        /// and is shown only while that direction is held.
        /// </summary>
        private GUIButton _buttonPrevious;
        private GUIBitmap _buttonPreviousHilite;
        private GUIButton _buttonNext;
        private GUIBitmap _buttonNextHilite;

        /// <summary>
        /// Corner decorations drawn in place of the Previous or Next button when there is no page
        /// in that direction.
        /// </summary>
        private GUIBitmap _lowerLeft;
        private GUIBitmap _lowerRight;

        private GUITextShadow _titleText;

        /// <summary>
        /// All three blocks share one 488x250 rectangle but are aligned left, centre and right, so
        /// a page with several blocks shows them as columns without separate layout.
        /// </summary>
        private GUIMLText _descText1;
        private GUIMLText _descText2;
        private GUIMLText _descText3;
        /// <summary>
        /// Caption and picture for the picture page. The caption text is set once in the
        /// constructor and never changed afterwards.
        /// </summary>
        private GUIMLText _tmDescription;
        private GUIBitmap _tmPicture;
        private GUIText _prevText;
        private GUIText _nextText;

        public HelpScreen() : base()
        {
            _autoFocus = true;

            // Fonts / Styles
            GUIBitmapStyle bitmapStyle = new GUIBitmapStyle();
            bitmapStyle.SizeToBitmap = true;

            GUITextStyle titleStyle = new GUITextStyle();
            titleStyle.FontType = "data\\fonts\\Tahoma Bold 22";
            titleStyle.TextColor[CustomColor.ColorBase] = new Color(224, 192, 0);
            titleStyle.SizeToText = false;

            GUIMLTextStyle mlTextStyle = new GUIMLTextStyle();
            mlTextStyle.FontType = "data\\fonts\\Arial Bold 24";
            mlTextStyle.TextColor[CustomColor.ColorBase] = new Color(59, 55, 12);
            mlTextStyle.Alignment = TextAlignment.JustifyCenter;
            mlTextStyle.SizeToText = true;
            mlTextStyle.AutoSizeHeightOnly = true;

            GUIButtonStyle statButtonStyle = new GUIButtonStyle();
            statButtonStyle.FontType = "data\\fonts\\Engravers MT 20";
            statButtonStyle.TextColor[CustomColor.ColorBase] = new Color(255, 250, 200);
            statButtonStyle.Alignment = TextAlignment.JustifyCenter;

            // The 800x600 size is only provisional; it is replaced by the root size once the
            // backdrop is attached.
            GUIBitmap backdrop = new GUIBitmap();
            backdrop.Style = new GUIBitmapStyle();
            backdrop.Bitmap = "data\\ui\\backdrop";
            backdrop.Visible = true;
            backdrop.Size = new Vector2(800, 600);
            backdrop.HorizSizing = HorizSizing.Width;
            backdrop.VertSizing = VertSizing.Height;

            // CREATE CONTROLS
            GUIBitmap panel = new GUIBitmap();
            panel.Style = bitmapStyle;
            panel.Bitmap = "data\\ui\\panel-full";
            panel.Visible = true;
            // Centres the 560x420 panel on an 800x600 screen: (800 - 560) / 2 = 120 and (600 -
            // 420) / 2 = 90. Center sizing keeps it centred when the parent changes size.
            panel.Position = new Vector2(0 + 120, 0 + 90);
            panel.Size = new Vector2(640 - 80, 480 - 60);
            panel.HorizSizing = HorizSizing.Center;
            panel.VertSizing = VertSizing.Center;
            panel.Folder = backdrop;

            _buttonPrevious = new GUIButton();
            _buttonPrevious.Style = statButtonStyle;
            _buttonPrevious.Visible = true;
            _buttonPrevious.ButtonText = "Previous";
            // Every position below is relative to the panel. Previous sits 4 pixels in from its
            // left edge.
            _buttonPrevious.Position = new Vector2(0 + 4, 385);
            _buttonPrevious.Size = new Vector2(120, 30);
            _buttonPrevious.Folder = panel;

            _buttonPreviousHilite = new GUIBitmap();
            _buttonPreviousHilite.Style = bitmapStyle;
            _buttonPreviousHilite.Bitmap = "data\\ui\\hilite";
            _buttonPreviousHilite.Visible = false;
            _buttonPreviousHilite.Position = new Vector2(0 + 4, 385);
            _buttonPreviousHilite.Size = new Vector2(120, 30);
            _buttonPreviousHilite.Folder = panel;

            _lowerLeft = new GUIBitmap();
            _lowerLeft.Style = bitmapStyle;
            _lowerLeft.Bitmap = "data\\ui\\lowerleft";
            _lowerLeft.Visible = true;
            _lowerLeft.Position = new Vector2(0, 380);
            _lowerLeft.Size = new Vector2(133, 40);
            _lowerLeft.Folder = panel;

            _buttonNext = new GUIButton();
            _buttonNext.Style = statButtonStyle;
            _buttonNext.Visible = true;
            _buttonNext.ButtonText = "Next";
            // 436 + 120 = 556, which leaves 4 pixels before the 560-wide panel's right edge and
            // mirrors Previous at x = 4.
            _buttonNext.Position = new Vector2(440 - 4, 385);
            _buttonNext.Size = new Vector2(120, 30);
            _buttonNext.Folder = panel;

            _buttonNextHilite = new GUIBitmap();
            _buttonNextHilite.Style = bitmapStyle;
            _buttonNextHilite.Bitmap = "data\\ui\\hilite";
            _buttonNextHilite.Visible = false;
            _buttonNextHilite.Position = new Vector2(440 - 4, 385);
            _buttonNextHilite.Size = new Vector2(120, 30);
            _buttonNextHilite.Folder = panel;

            _lowerRight = new GUIBitmap();
            _lowerRight.Style = bitmapStyle;
            _lowerRight.Bitmap = "data\\ui\\lowerright";
            _lowerRight.Visible = true;
            // 427 + 133 = 560, so this bitmap sits flush with the panel's right edge, just as
            // lowerLeft sits at x = 0.
            _lowerRight.Position = new Vector2(427, 380);
            _lowerRight.Size = new Vector2(133, 40);
            _lowerRight.Folder = panel;

            GUIButton buttonMain = new GUIButton();
            buttonMain.Style = statButtonStyle;
            buttonMain.Visible = true;
            buttonMain.ButtonText = "Main Menu";
            // (560 - 120) / 2 = 220, which centres the button between Previous and Next.
            buttonMain.Position = new Vector2(220, 385);
            buttonMain.Size = new Vector2(120, 30);
            buttonMain.Folder = panel;

            // This red hilite is the only control wired to an action, through AddButton below.
            GUIBitmap buttonMainHilite = new GUIBitmap();
            buttonMainHilite.Style = bitmapStyle;
            buttonMainHilite.Bitmap = "data\\ui\\hiliteRed";
            buttonMainHilite.Visible = false;
            buttonMainHilite.Position = new Vector2(220, 385);
            buttonMainHilite.Size = new Vector2(120, 30);
            buttonMainHilite.Folder = panel;

            // TEXT STUFF
            _titleText = new GUITextShadow();
            // The title uses a separately built style with a drop shadow; its text is replaced by
            // each page's title in _updateScreen.
            _titleText.Style = UIHelper.CreateTextStyle("Joint by Pizzadude", 32, new Color(224, 192, 0), TextAlignment.JustifyCenter);
            _titleText.ShadowColor = new Color(0, 0, 0, 160);
            _titleText.Visible = true;
            _titleText.Text = "Help Title";
            _titleText.Position = new Vector2(40, 96);
            _titleText.Size = new Vector2(488, 36);
            _titleText.Folder = panel;

            _descText1 = new GUIMLText();
            // These initial styles and placeholder texts are overwritten for page 0 by the
            // _updateScreen call at the end of the constructor.
            _descText1.Style = UIHelper.CreateMLTextStyle("Arial Bold", 18, new Color(206, 211, 111), TextAlignment.JustifyLeft);
            _descText1.Visible = true;
            _descText1.Text = "Description text line 1.";
            _descText1.Position = new Vector2(40, 140);
            _descText1.Size = new Vector2(488, 250);
            _descText1.Folder = panel;

            _descText2 = new GUIMLText();
            _descText2.Style = UIHelper.CreateMLTextStyle("Arial Bold", 18, new Color(206, 211, 111), TextAlignment.JustifyCenter);
            _descText2.Visible = true;
            _descText2.Text = "Description text line 2.";
            _descText2.Position = new Vector2(40, 140);
            _descText2.Size = new Vector2(488, 250);
            _descText2.Folder = panel;

            _descText3 = new GUIMLText();
            _descText3.Style = UIHelper.CreateMLTextStyle("Arial Bold", 18, new Color(206, 211, 111), TextAlignment.JustifyRight);
            _descText3.Visible = true;
            _descText3.Text = "Description text line 3.";
            _descText3.Position = new Vector2(40, 140);
            _descText3.Size = new Vector2(488, 250);
            _descText3.Folder = panel;

            _tmDescription = new GUIMLText();
            _tmDescription.Style = UIHelper.CreateMLTextStyle("Arial Bold", 24, new Color(206, 211, 111), TextAlignment.JustifyCenter);
            _tmDescription.Visible = true;
            // 40 + 258 = 298 puts the caption to the right of the picture, which spans x = 32 to
            // 278.
            _tmDescription.Position = new Vector2(40 + 258, 158);
            _tmDescription.Size = new Vector2(232, 168);
            UIHelper.SetText(_tmDescription, "Greenhill Games was founded by Sam Carter and Chris Hollis in 1998. Our goal is to create the very best in family friendly computer games." );
            _tmDescription.Folder = panel;

            _tmPicture = new GUIBitmap();
            _tmPicture.Style = bitmapStyle;
            _tmPicture.Bitmap = "data\\ui\\help\\tm";
            _tmPicture.Visible = true;
            _tmPicture.Position = new Vector2(32, 142);
            _tmPicture.Size = new Vector2(246, 188);
            _tmPicture.Folder = panel;

            _prevText = new GUIText();
            _prevText.Style = UIHelper.CreateMLTextStyle("Arial Bold", 16, new Color(255, 255, 255), TextAlignment.JustifyLeft);
            _prevText.Visible = true;
            _prevText.Text = "prev: Nothing";
            // The previous and next labels share one 500-wide strip. Left versus right alignment
            // keeps their texts at opposite ends.
            _prevText.Position = new Vector2(32, 360);
            _prevText.Size = new Vector2(500, 14);
            _prevText.Folder = panel;

            _nextText = new GUIText();
            _nextText.Style = UIHelper.CreateMLTextStyle("Arial Bold", 16, new Color(255, 255, 255), TextAlignment.JustifyRight);
            _nextText.Visible = true;
            _nextText.Text = "next: Nothing";
            _nextText.Position = new Vector2(32, 360);
            _nextText.Size = new Vector2(500, 14);
            _nextText.Folder = panel;

            // Attaching the backdrop to the root connects the whole control tree. It is then
            // resized to the root so it covers the screen whatever the root's size.
            backdrop.Folder = _root;
            backdrop.Size = _root.Size;

            // GetMethod("OnOK") finds the handler by name through reflection. Renaming OnOK or
            // making it non-public would give the button a null method.
            AddButton(new MenuButton(buttonMainHilite, this.GetType().GetMethod("OnOK"), null));

            // Page 0 has to be applied before the menu is shown; otherwise the placeholder texts
            // and all three blocks would be visible.
            _updateScreen();
            ToggleMenu();
        }

        /// <summary>
        /// The sign of x gives the direction, negative meaning previous. Value is true while the
        /// input is held and false on release, so highlighting happens on press and paging on
        /// release.
        /// </summary>
        public override void OnMove(int x, int y, bool value)
        {
            bool goPrevious = _currentPage > 0;
            bool goNext = (_currentPage + 1) < sMenuData.Length;

            // A highlight appears only while the direction is held and a page exists that way. For
            // example, holding left on page 0 shows nothing.
            _buttonPreviousHilite.Visible = (value && x<0 && goPrevious);
            _buttonNextHilite.Visible = (value && x > 0 && goNext);
            
            if (value == false)
            {
                // The new page is clamped to the table. On page 0 with x = -1, Min(8, -1) = -1 and
                // Max(0, -1) = 0, so the page stays put; on page 8 with x = 1, Min(8, 9) = 8.
                _currentPage = Math.Max(0, Math.Min(sMenuData.Length - 1, _currentPage + x));
                // Any non-zero move redraws, even when the clamp left the page unchanged. This
                // also resets the button visibility after the hilites were hidden above.
                if (x != 0) _updateScreen();
            }
        }

        /// <summary>
        /// Invoked through the reflected MenuButton set up in the constructor. It acts only on
        /// release, matching the other handlers.
        /// </summary>
        public void OnOK(bool value)
        {
            if (value == false)
            {
                Game.Instance.SetMenu(new SetupMainScreen());
            }
        }

        /// <summary>
        /// Back returns to the same screen as the main-menu button, also on release only.
        /// </summary>
        public override void OnBackClick(bool value)
        {
            if (value == false)
            {
                Game.Instance.SetMenu(new SetupMainScreen());
            }
        }

        /// <summary>
        /// Makes every control's visibility and content match sMenuData[_currentPage]. It relies on
        /// _currentPage being in range, which OnMove's clamp ensures.
        /// </summary>
        protected void _updateScreen()
        {
            bool goPrevious = _currentPage > 0;
            bool goNext = (_currentPage + 1) < sMenuData.Length;

            _buttonPrevious.Visible = goPrevious;
            // At either end of the range, the corner bitmap replaces the missing button so the
            // panel corner is not left bare.
            _lowerLeft.Visible = !goPrevious;

            _buttonNext.Visible = goNext;
            _lowerRight.Visible = !goNext;

            _prevText.Visible = goPrevious;
            // Neighbour titles are read only after the range check, so index - 1 and + 1 never
            // leave the array.
            if (goPrevious) _prevText.Text = sMenuData[_currentPage - 1].title;
            _nextText.Visible = goNext;
            if (goNext) _nextText.Text = sMenuData[_currentPage + 1].title;

            HelpScreenMenu hsm = sMenuData[_currentPage];
            // Text pages and the picture page are mutually exclusive. Each flag both shows one set
            // of controls and hides the other.
            _descText1.Visible = !hsm.isTm;
            _descText2.Visible = !hsm.isTm && hsm.hasDesc2;
            _descText3.Visible = !hsm.isTm && hsm.hasDesc3;
            _tmDescription.Visible = hsm.isTm;
            _tmPicture.Visible = hsm.isTm;

            _titleText.Text = hsm.title;

            // Styles are rebuilt on every change because font size differs per page, for example
            // 22 on the gameplay pages and 18 on the thanks pages. Text is set only on visible
            // blocks, so hidden blocks keep stale text.
            if (!hsm.isTm)
            {
                _descText1.Style = UIHelper.CreateMLTextStyle("Arial Bold", hsm.desc1size, new Color(206, 211, 111), TextAlignment.JustifyLeft);
                UIHelper.SetText(_descText1, hsm.desc1text);

                if (hsm.hasDesc2)
                {
                    // The second block keeps centre alignment, so it lands in the middle column of
                    // the shared rectangle.
                    _descText2.Style = UIHelper.CreateMLTextStyle("Arial Bold", hsm.desc2size, new Color(206, 211, 111), TextAlignment.JustifyCenter);
                    UIHelper.SetText(_descText2, hsm.desc2text);
                }

                if (hsm.hasDesc3)
                {
                    // The third block is right-aligned and fills the right column, mirroring the
                    // left-aligned first block.
                    _descText3.Style = UIHelper.CreateMLTextStyle("Arial Bold", hsm.desc3size, new Color(206, 211, 111), TextAlignment.JustifyRight);
                    UIHelper.SetText(_descText3, hsm.desc3text);
                }
            }
        }
    }
}
