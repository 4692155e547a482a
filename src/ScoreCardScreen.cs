/*
 * Builds and refreshes the scorecard menu shown between holes and when a game ends. The
 * constructor lays out a fixed widget tree for up to four players: a nine-column scorecard for one
 * half of the course and a summary table of front, back and total scores with a result against
 * par. It registers four menu buttons by handler name, then calls _updateScreen once.
 * _updateScreen reads GameModeInfo and rewrites text, visibility, fonts, colours and positions in
 * three passes. The flip handler toggles _displayFront and runs the same refresh, so the widgets
 * are created once and only restyled afterwards.
 */
using GarageGames.Torque.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NsMinigolf
{
    /// <summary>
    /// A menu for displaying the score card between holes and when the game ends.
    /// </summary>
    public class ScoreCardScreen : Menu
    {
        /// <summary>
        /// True shows course holes 0–8 on the scorecard and false shows holes 9–17;
        /// _updateScoreCard turns this into an index offset of 0 or 9.
        /// </summary>
        bool _displayFront;
        /// <summary>
        /// Indices returned by AddButton. _updateAuxiliaryElements compares them with
        /// GetButtonNumber and passes them to SetButton and SetButtonEnabled.
        /// </summary>
        int _mbMainMenu;
        int _mbNext;
        int _mbFlipCard;
        GUIBitmap _lowerLeft;
        GUIButton _buttonMainMenu;
        GUIButton _buttonNext;
        GUIButton _buttonFlipCard;
        GUIText _courseName;
        GUIText _gameType;
        /// <summary>
        /// Nine header cells for the hole numbers and nine for each hole's par. They are reused for
        /// both halves of the course and only their text and style change.
        /// </summary>
        GUIText[] _textParHole;
        GUIText[] _textParNumber;
        GUIText _textParTotal9;
        GUIText[] _playerScoreCardName;
        /// <summary>
        /// Indexed [player row][scorecard column] with 4 rows of 9 cells. The column is added to
        /// the 0 or 9 offset to find the course hole.
        /// </summary>
        GUIText[][] _playerScoreCardScore;
        GUIText[] _playerScoreCardTotal;
        GUIText _textFrontValue;
        GUIText _textBackValue;
        GUIText _textTotalValue;
        /// <summary>
        /// Summary table widgets, one per player row, placed inside combinedCardContainer so their
        /// positions are relative to it.
        /// </summary>
        GUIText[] _playerTotalName;
        GUIText[] _playerScoreFront;
        GUIText[] _playerScoreBack;
        GUIText[] _playerScoreTotal;
        GUIText[] _playerScorePar;

        /// <summary>
        /// Every field used by _updateScreen must exist before the call at the end of this
        /// constructor. _displayFront must also be set before that call, because the first refresh
        /// reads it.
        /// </summary>
        public ScoreCardScreen()
        {
            _autoFocus = true;
            GUIStyle invisible = new GUIStyle() { Focusable = false };
            GUIBitmapStyle imageStyle = new GUIBitmapStyle() { SizeToBitmap = true };
            GUIButtonStyle buttonStyle = new GUIButtonStyle() {
                FontType = "data\\fonts\\Engravers MT 20",
                Alignment = TextAlignment.JustifyCenter
            };
            // Button text colour goes into the TextColor slot indexed by CustomColor.ColorBase.
            // Score cells use the same slot later to set per-hole colours.
            buttonStyle.TextColor[CustomColor.ColorBase] = new Color(255, 250, 200);

            // The backdrop uses relative sizing on both axes. It is attached to _root and resized
            // to it near the end of the constructor, and the card image hangs under it.
            GUIBitmap imageBackdrop = new GUIBitmap() { Style = new GUIBitmapStyle(), Bitmap = "data\\ui\\backdrop", Visible = true, Size = new Vector2(800, 600), HorizSizing=HorizSizing.Relative, VertSizing=VertSizing.Relative };

            // The 640x480 card at (80, 60) sits centred on the 800x600 backdrop (80 + 640 + 80 =
            // 800, 60 + 480 + 60 = 600). Center sizing keeps it centred when the backdrop is
            // resized.
            GUIBitmap imageScorecardGui = new GUIBitmap() { Style = imageStyle, Bitmap = "data\\ui\\scorecard\\scorecardGui", Visible = true, Position = new Vector2(80, 60), Size = new Vector2(640, 480), HorizSizing=HorizSizing.Center, VertSizing=VertSizing.Center, Folder = imageBackdrop };

            _lowerLeft = new GUIBitmap() { Style = imageStyle, Bitmap = "data\\ui\\lowerLeft", Visible = true, Position = new Vector2(0, 440), Size = new Vector2(133, 40), Folder = imageScorecardGui };

            

            // Main Menu and Next Hole sit at almost the same spot (x 514 and 518).
            // _updateAuxiliaryElements makes only one of them visible and enabled at a time.
            _buttonMainMenu = new GUIButton() { Style = buttonStyle, ButtonText = "Main Menu", Visible = true, Position = new Vector2(514, 445), Size = new Vector2(120, 30), Folder = imageScorecardGui };

            // Highlight bitmaps start hidden. Each is handed to a MenuButton below, which pairs it
            // with the handler for that button.
            GUIBitmap imageHiliteMainMenu = new GUIBitmap() { Style = imageStyle, Bitmap = "data\\ui\\hilite", Visible = false, Position = new Vector2(514, 445), Size = new Vector2(120, 30), Folder = imageScorecardGui };


            _buttonNext = new GUIButton() { Style = buttonStyle, ButtonText = "Next Hole", Visible = true, Position = new Vector2(518, 445), Size = new Vector2(120, 30), Folder = imageScorecardGui };

            GUIBitmap imageHiliteNext = new GUIBitmap() { Style = imageStyle, Bitmap = "data\\ui\\hilite", Visible = false, Position = new Vector2(512, 445), Size = new Vector2(120, 30), Folder = imageScorecardGui };


            GUIButton buttonStandings = new GUIButton() { Style = buttonStyle, ButtonText = "Standings", Visible = true, Position = new Vector2(368, 445), Size = new Vector2(120, 30), Folder = imageScorecardGui };

            GUIBitmap imageHiliteStandings = new GUIBitmap() { Style = imageStyle, Bitmap = "data\\ui\\hilite", Visible = false, Position = new Vector2(368, 445), Size = new Vector2(120, 30), Folder = imageScorecardGui };


            _buttonFlipCard = new GUIButton() { Style = buttonStyle, ButtonText = "Other 9 Holes", Visible = true, Position = new Vector2(220, 445), Size = new Vector2(120, 30), Folder = imageScorecardGui };

            GUIBitmap imageHiliteFlip = new GUIBitmap() { Style = imageStyle, Bitmap = "data\\ui\\hilite", Visible = false, Position = new Vector2(220, 445), Size = new Vector2(120, 30), Folder = imageScorecardGui };

            // The course name and game type texts set here are replaced by
            // _updateAuxiliaryElements on every refresh.
            _courseName = new GUIText() { Style = UIHelper.CreateTextStyle("Joint by Pizzadude", 36, new Color(255, 255, 0)), Visible = true, Text="Golden Hills", Position = new Vector2(16, 12), Size = new Vector2(320, 48), Folder = imageScorecardGui };

            _gameType = new GUIText() { Style = UIHelper.CreateTextStyle("Joint by Pizzadude", 28, new Color(255, 255, 0), TextAlignment.JustifyRight), Visible = true, Text = "Safari Race", Position = new Vector2(322, 12), Size = new Vector2(290, 48), Folder = imageScorecardGui };

            //Start of Header Table

            GUIText textParHeader = new GUIText() { Style = UIHelper.CreateTextStyle("Arial Bold", 22, new Color(224, 192, 0)), Visible = true, Text = "Par", Position = new Vector2(60, 81), Size = new Vector2(40, 28), Folder = imageScorecardGui };
            _textParHole = new GUIText[9];
            _textParNumber = new GUIText[9];
            for (int i = 0; i < 9; i++)
            {
                // Column x is 103 + 49 * i, so column 8 starts at 495 and ends at 543, just left
                // of the Total column at 544. The hole numbers set here are replaced with 1-based
                // numbers on refresh.
                _textParHole[i] = new GUIText() { Style = UIHelper.CreateTextStyle("Arial Bold", 22, new Color(224, 192, 0), TextAlignment.JustifyCenter), Visible = true, Text = i.ToString(), Position = new Vector2(103 + (49 * i), 56), Size = new Vector2(48, 28), Folder = imageScorecardGui };
                _textParNumber[i] = new GUIText() { Style = UIHelper.CreateTextStyle("Arial Bold", 22, new Color(224, 192, 0), TextAlignment.JustifyCenter), Visible = true, Text = "3", Position = new Vector2(103 + (49 * i), 81), Size = new Vector2(48, 28), Folder = imageScorecardGui };
            }
            
            GUIText textParFinal = new GUIText() { Style = UIHelper.CreateTextStyle("Arial Bold", 22, new Color(224, 192, 0), TextAlignment.JustifyCenter), Visible = true, Text = "Total", Position = new Vector2(544, 56), Size = new Vector2(75, 28), Folder = imageScorecardGui };
            // Nine holes at par 3 give the 27 set here. _updateScoreCard replaces it with the
            // summed par of the nine shown.
            _textParTotal9 = new GUIText() { Style = UIHelper.CreateTextStyle("Arial Bold", 22, new Color(224, 192, 0), TextAlignment.JustifyCenter), Visible = true, Text = "27", Position = new Vector2(548, 81), Size = new Vector2(64, 28), Folder = imageScorecardGui };


            //Start of the player scores Table

            _playerScoreCardName = new GUIText[4];
            // Jagged array: each of the 4 player rows gets its own 9-cell array in the loop below.
            _playerScoreCardScore = new GUIText[4][];
            _playerScoreCardTotal = new GUIText[4];

            for (int i = 0; i < 4; i++)
            {
                // Rows are 30 pixels apart, so name labels land at y 112, 142, 172 and 202.
                _playerScoreCardName[i] = new GUIText() { Style = UIHelper.CreateTextStyle("FG Klara", 28, new Color(206, 243, 111), TextAlignment.JustifyRight), Visible = true, Text = "Player 1", Position = new Vector2(0, 112 + (30 * i)), Size = new Vector2(100, 28), Folder = imageScorecardGui };
                _playerScoreCardScore[i] = new GUIText[9];
                for (int j = 0; j < 9; j++)
                {
                    // These cells are created with no text colour. _updateScoreCard sets the
                    // colour later through the cell's Style cast to GUITextStyle.
                    _playerScoreCardScore[i][j] = new GUIText() { Style = UIHelper.CreateTextStyle("FG Klara", 22, null, TextAlignment.JustifyCenter), Visible = true, Text = "+2", Position = new Vector2(103 + (49 * j), 110 + (30 * i)), Size = new Vector2(48, 32), Folder = imageScorecardGui };
                }
                _playerScoreCardTotal[i] = new GUIText() { Style = UIHelper.CreateTextStyle("FG Klara", 22, null, TextAlignment.JustifyCenter), Visible = true, Text = "+20", Position = new Vector2(548, 112 + (30 * i)), Size = new Vector2(64, 32), Folder = imageScorecardGui };
            }

            //END of the player scores Table

            //Start of front/back/total combined table

            //MAIN TABLE
            GUIControl combinedCardContainer = new GUIControl() { Style = invisible, Visible = true, Position = new Vector2(80, 250), Size = new Vector2(510, 180), Folder = imageScorecardGui };


            // This label is restyled, moved and re-parented by the assignments further down. Only
            // those later values take effect.
            GUIText textStatsParHeader = new GUIText() { Style = UIHelper.CreateTextStyle("Arial Bold", 24, new Color(224, 192, 0), TextAlignment.JustifyRight), Visible = true, Text = "Par", Position = new Vector2(80, 28), Size = new Vector2(60, 24), Folder = combinedCardContainer };

            GUIText textFrontNineHeader = new GUIText() { Style = UIHelper.CreateTextStyle("Arial Bold", 28, new Color(224, 192, 0), TextAlignment.JustifyCenter), Visible = true, Text = "Front", Position = new Vector2(150, -2), Size = new Vector2(64, 28), Folder = combinedCardContainer };
            _textFrontValue = new GUIText() { Style = UIHelper.CreateTextStyle("Arial Bold", 20, new Color(206, 211, 111), TextAlignment.JustifyCenter), Visible = true, Text = "+2", Position = new Vector2(150, 28), Size = new Vector2(64, 28), Folder = combinedCardContainer };

            GUIText textBackNineHeader = new GUIText() { Style = UIHelper.CreateTextStyle("Arial Bold", 28, new Color(224, 192, 0), TextAlignment.JustifyCenter), Visible = true, Text = "Back", Position = new Vector2(230, -2), Size = new Vector2(64, 28), Folder = combinedCardContainer };
            _textBackValue = new GUIText() { Style = UIHelper.CreateTextStyle("Arial Bold", 20, new Color(206, 211, 111), TextAlignment.JustifyCenter), Visible = true, Text = "+2", Position = new Vector2(230, 28), Size = new Vector2(64, 28), Folder = combinedCardContainer };

            GUIText textCombinedHeader = new GUIText() { Style = UIHelper.CreateTextStyle("Arial Bold", 28, new Color(224, 192, 0), TextAlignment.JustifyCenter), Visible = true, Text = "Total", Position = new Vector2(310, -2), Size = new Vector2(64, 28), Folder = combinedCardContainer };
            _textTotalValue = new GUIText() { Style = UIHelper.CreateTextStyle("Arial Bold", 20, new Color(206, 211, 111), TextAlignment.JustifyCenter), Visible = true, Text = "+2", Position = new Vector2(310, 28), Size = new Vector2(64, 28), Folder = combinedCardContainer };

            // These settings replace the ones given at creation. The Par label ends up centred at
            // (386, 4), directly above the Result label at (386, 24), heading the result column.
            textStatsParHeader.Style = UIHelper.CreateTextStyle("Arial Bold", 22, new Color(224, 192, 0), TextAlignment.JustifyCenter);
            textStatsParHeader.Visible = true;
            textStatsParHeader.Text = "Par";
            textStatsParHeader.Position = new Vector2(386, 4);
            textStatsParHeader.Size = new Vector2(64, 28);
            textStatsParHeader.Folder = combinedCardContainer;
            GUIText textStatsResultHeader = new GUIText() { Style = UIHelper.CreateTextStyle("Arial Bold", 22, new Color(224, 192, 0), TextAlignment.JustifyCenter), Visible = true, Text = "Result", Position = new Vector2(386, 24), Size = new Vector2(64, 28), Folder = combinedCardContainer };


            _playerTotalName = new GUIText[4];
            _playerScoreFront = new GUIText[4];
            _playerScoreBack = new GUIText[4];
            _playerScoreTotal = new GUIText[4];
            _playerScorePar = new GUIText[4];

            //Name Row of scores (static)
            for (int i = 0; i < 4; i++)
            {
                // Summary rows start at y 60 inside the container and step by 30. Score columns
                // sit at x 150, 230 and 310, lining up with the Front, Back and Total headers.
                _playerTotalName[i] = new GUIText() { Style = UIHelper.CreateTextStyle("FG Klara", 28, new Color(206, 243, 111), TextAlignment.JustifyRight), Visible = true, Text = "Player 1", Position = new Vector2(0, 60 + (i * 30)), Size = new Vector2(140, 32), Folder = combinedCardContainer };
                _playerScoreFront[i] = new GUIText() { Style = UIHelper.CreateTextStyle("FG Klara", 24, new Color(255, 252, 224), TextAlignment.JustifyCenter), Visible = true, Text = "14", Position = new Vector2(150, 59 + (i * 30)), Size = new Vector2(64, 32), Folder = combinedCardContainer };
                _playerScoreBack[i] = new GUIText() { Style = UIHelper.CreateTextStyle("FG Klara", 24, new Color(255,252,224), TextAlignment.JustifyCenter), Visible = true, Text = "14", Position = new Vector2(230, 59 + (i * 30)), Size = new Vector2(64, 32), Folder = combinedCardContainer };
                _playerScoreTotal[i] = new GUIText() { Style = UIHelper.CreateTextStyle("FG Klara", 24, new Color(255, 252, 224), TextAlignment.JustifyCenter), Visible = true, Text = "14", Position = new Vector2(310, 59 + (i * 30)), Size = new Vector2(64, 32), Folder = combinedCardContainer };
                // The result cell is 120 wide, unlike the 64-wide score cells. This leaves room
                // for text such as a number followed by Over or Under.
                _playerScorePar[i] = new GUIText() { Style = UIHelper.CreateTextStyle("FG Klara", 22, new Color(255, 252, 224)), Visible = true, Text = "+2", Position = new Vector2(390, 59 + (i * 30)), Size = new Vector2(120, 32), Folder = combinedCardContainer };

            }

            //End of front/back/total (FBT) table

            imageBackdrop.Folder = _root;
            // The size is copied after attaching the backdrop to _root, so the backdrop fills the
            // root control.
            imageBackdrop.Size = _root.Size;

            // Handlers are found by name through reflection. GetMethod(string) finds only public
            // methods and returns null when no public method has that name, so renaming or hiding
            // a handler breaks the link. The Standings button's index is not kept because nothing
            // toggles it.
            _mbMainMenu = AddButton(new MenuButton(imageHiliteMainMenu, this.GetType().GetMethod("OnMainMenu"), null));
            _mbNext = AddButton(new MenuButton(imageHiliteNext, this.GetType().GetMethod("OnNext"), null));
            AddButton(new MenuButton(imageHiliteStandings, this.GetType().GetMethod("OnStandings"), null));
            _mbFlipCard = AddButton(new MenuButton(imageHiliteFlip, this.GetType().GetMethod("OnFlipCard"), null));

            // The first view shows the half holding the current hole. For example, HoleIndex 12
            // makes this false, so holes 10–18 are displayed.
            _displayFront = (GameModeInfo.HoleIndex < 9);
            // The widgets are filled with live data before ToggleMenu is called.
            _updateScreen();
            ToggleMenu();
        }

        /// <summary>
        /// Acts only when called with false. Calls with true do nothing. The same pattern holds for
        /// the other three handlers.
        /// </summary>
        public void OnMainMenu(bool value)
        {
            if (value == false)
            {
                //Go to the main menu
                Game.Instance.EndCourse();
            }
        }

        public void OnNext(bool value)
        {
            if (value == false)
            {
                //Go to the next hole
                Game.Instance.NextHole();
            }
        }

        public void OnStandings(bool value)
        {
            if (value == false)
            {
                //Go to the standings card
                Game.Instance.SetMenu(new HoleStandingsScreen(false));
            }
        }

        /// <summary>
        /// Flips the shown half and reruns the full refresh. The summary table is rewritten too,
        /// even though it does not depend on _displayFront.
        /// </summary>
        public void OnFlipCard(bool value)
        {
            if (value == false)
            {
                _displayFront = !_displayFront;
                _updateScreen();
            }
        }

        /// <summary>
        /// Runs three passes in order: buttons and titles, the nine-hole scorecard, then the
        /// whole-course summary. Each pass reads GameModeInfo afresh, so calling this again picks
        /// up new scores.
        /// </summary>
        protected void _updateScreen()
        {
            _updateAuxiliaryElements();
            _updateScoreCard();
            _updateTotals();
        }

        protected void _updateAuxiliaryElements()
        {
            //Update the Next/Main Menu buttons
            bool notLastHole = !GameModeInfo.IsLastHole(GameModeInfo.HoleIndex);
            // The flag is true when the current hole is not the last one. So Next shows
            // mid-round and Main Menu only on the last hole.
            if (notLastHole && GetButtonNumber() == _mbMainMenu)
            {
                // If the highlighted button is about to be hidden and disabled, the selection
                // first moves to the button that stays visible. Without this, focus could rest on
                // a hidden button.
                SetButton(_mbNext);
            }
            else if (!notLastHole && GetButtonNumber() == _mbNext)
            {
                SetButton(_mbMainMenu);
            }

            // Visibility and enabled state are set together, so a hidden button cannot be chosen
            // through the menu either.
            _buttonMainMenu.Visible = !notLastHole;
            SetButtonEnabled(_mbMainMenu, !notLastHole);
            _buttonNext.Visible = notLastHole;
            SetButtonEnabled(_mbNext, notLastHole);

            //Update the Flip Card button
            bool flipCard = (GameModeInfo.CourseMode == CourseMode.Full);
            // Only CourseMode.Full gets the Other 9 Holes button. In other modes the card stays on
            // whichever half _displayFront chose in the constructor.
            _buttonFlipCard.Visible = flipCard;
            SetButtonEnabled(_mbFlipCard, flipCard);

            _courseName.Text = GameModeInfo.GetCurrentCourse().name;
            // SafariRace shows the shorter label "Safari". Every other mode shows its enum name as
            // text.
            if (GameModeInfo.GameMode != GameMode.SafariRace)
            {
                _gameType.Text = GameModeInfo.GameMode.ToString();
            }
            else
            {
                _gameType.Text = "Safari";
            }
        }

        /// <summary>
        /// Fills the nine-column scorecard for the half selected by _displayFront. Course hole
        /// indices are the column plus the offset, so course.holes must have at least offset + 9
        /// entries.
        /// </summary>
        protected void _updateScoreCard()
        {
            //Determine offset for where the front/back nine is on course
            int offset = _displayFront ? 0 : 9;


            
            //Column Header Adjustments
            CourseInformation course = GameModeInfo.GetCurrentCourse();
            GameMode gm = GameModeInfo.GameMode;
            int hole = GameModeInfo.HoleIndex;
            // Both Race and SafariRace count as isSafari here. That flag switches the header font
            // to 20 point and nudges rows down by 3 pixels.
            bool isSafari = (gm == GameMode.Race || gm == GameMode.SafariRace);

            string fHeaderFontType = "data\\fonts\\" + ((isSafari) ? "Arial Bold 20" : "Arial Bold 22");
            // Both branches give the same font, so the player font does not change with the mode.
            string fPlayerFontType = "data\\fonts\\" + ((isSafari) ? "FG Klara 28" : "FG Klara 28");

            Color colorUnderPar = new Color(0xBA, 0xFF, 0x00);
            Color colorEvenPar = new Color(0xFF, 0xFC, 0xE0);
            // This dark red marks over par, and colorEvenPar marks exactly par.
            Color colorOverPar = new Color(0x92, 0x00, 0x02);

            int parNine = 0;
            int parPlayed = 0;

            int nextPar;
            // parNine is the par of all nine holes shown, whether played or not. For example, par
            // 3 on each of holes 0 to 8 with the current hole at 3 gives parNine 27 and parPlayed
            // 12.
            for (int i = 0; i < 9; i++)
            {
                // Reads the hole's par through GetPar with the current game mode, so par can
                // differ between modes for the same hole.
                HoleInformation holeInfo = course.holes[i + offset];
                nextPar = holeInfo.GetPar(gm);
                parNine += nextPar;
                // parPlayed is the par of only the holes played so far on the shown nine. The row
                // totals are compared against it, so a player is coloured against the holes they
                // have actually finished, not the whole nine.
                if (i + offset <= hole)
                {
                    parPlayed += nextPar;
                }
                
            }


            //Hole Column Adjustments
            for (int i = 0; i < 9; i++)
            {
                // Hole labels are 1-based. With the back nine shown (offset 9), column 0 reads
                // "10" and column 8 reads "18".
                _textParHole[i].Text = (i + offset + 1) + "";
                // Only the y coordinate changes: 84 in race modes and 81 otherwise. X stays where
                // the constructor placed it.
                _textParNumber[i].Position = new Vector2(_textParNumber[i].Position.X, (isSafari) ? 84 : 81);
                ((GUITextStyle)_textParNumber[i].Style).FontType = fHeaderFontType;
                _textParNumber[i].Text = course.holes[i + offset].GetParString(gm);
            }

            ((GUITextStyle)_textParTotal9.Style).FontType = fHeaderFontType;
            // The nine's par total goes through FormatScore with false, the same formatting used
            // for every score on this screen.
            _textParTotal9.Text = GameModeInfo.FormatScore(parNine, false);
            _textParTotal9.Position = new Vector2(_textParTotal9.Position.X, (isSafari) ? 84 : 81);


            //Player Row Adjustments
            bool visibleRow;
            bool visibleScore;
            int holePar;
            int holeScore;

            int scoreTotal;

            Color playerColor;

            for (int i = 0; i < 4; i++)
            {
                // Rows at or beyond PlayerCount are hidden, and their names and scores are left
                // untouched.
                visibleRow = (i < GameModeInfo.PlayerCount);
                _playerScoreCardName[i].Visible = visibleRow;
                if (visibleRow)
                {
                    _playerScoreCardName[i].Text = GameModeInfo.GetPlayerName(i);
                }

                //Hole Columns
                scoreTotal = 0;

                for (int j = 0; j < 9; j++)
                {
                    // A cell shows only for holes up to and including the current one. With hole 3
                    // on the front nine, columns 0–3 show and 4–8 are hidden. With the back nine
                    // shown while still on the front nine, the whole row of cells is hidden.
                    visibleScore = visibleRow && (j + offset <= hole);
                    _playerScoreCardScore[i][j].Visible = visibleScore;
                    if (visibleScore)
                    {
                        holePar = course.holes[j + offset].GetPar(gm);
                        // PlayerScore is indexed by player and then by course hole, not by
                        // scorecard column, hence the offset.
                        holeScore = GameModeInfo.PlayerScore[i][j + offset];
                        scoreTotal += holeScore;
                        _playerScoreCardScore[i][j].Position = new Vector2(_playerScoreCardScore[i][j].Position.X, (i * 30) + ((isSafari) ? (113) : (110)));

                        // Each hole is coloured against its own par. For example, a 4 on a par-3
                        // hole takes colorOverPar, and a 2 takes colorUnderPar.
                        if (holeScore == holePar)
                        {
                            playerColor = colorEvenPar;
                        }
                        else
                        {
                            playerColor = (holeScore > holePar) ? colorOverPar : colorUnderPar;
                        }

                        ((GUITextStyle)_playerScoreCardScore[i][j].Style).FontType = fPlayerFontType;
                        ((GUITextStyle)_playerScoreCardScore[i][j].Style).TextColor[CustomColor.ColorBase] = playerColor;
                        _playerScoreCardScore[i][j].Text = GameModeInfo.FormatScore(holeScore, false);
                    }
                }

                // The total is the sum of only the visible cells in this row, so it covers played
                // holes on the shown nine.
                _playerScoreCardTotal[i].Visible = visibleRow;
                if (visibleRow)
                {
                    // The row total is coloured against par for the played holes on this nine
                    // only. A total of 14 against a parPlayed of 12 shows as over.
                    if (scoreTotal == parPlayed)
                    {
                        playerColor = colorEvenPar;
                    }
                    else
                    {
                        playerColor = (scoreTotal > parPlayed) ? colorOverPar : colorUnderPar;
                    }

                    ((GUITextStyle)_playerScoreCardTotal[i].Style).FontType = fPlayerFontType;
                    ((GUITextStyle)_playerScoreCardTotal[i].Style).TextColor[CustomColor.ColorBase] = playerColor;
                    _playerScoreCardTotal[i].Text = GameModeInfo.FormatScore(scoreTotal, false);
                    _playerScoreCardTotal[i].Position = new Vector2(_playerScoreCardTotal[i].Position.X, (i * 30) + ((isSafari) ? (113) : (110)));
                }
            }
        }

        /// <summary>
        /// Fills the summary table from the whole course, independent of the half shown on the
        /// scorecard. Each player gets front, back and overall totals plus a result against par for
        /// the holes played.
        /// </summary>
        protected void _updateTotals()
        {
            CourseInformation course = GameModeInfo.GetCurrentCourse();
            GameMode gm = GameModeInfo.GameMode;
            int hole = GameModeInfo.HoleIndex;
            // With isSafari fixed to false, the fonts resolve to Arial Bold 22 and FG Klara 32,
            // and the y positions to 28 and 59.
            bool isSafari = false;

            string fHeaderFontType = "data\\fonts\\" + ((isSafari) ? "Arial Bold 20" : "Arial Bold 22");
            string fPlayerFontType = "data\\fonts\\" + ((isSafari) ? "FG Klara 24" : "FG Klara 32");

            Color colorUnderPar = new Color(0xBA, 0xFF, 0x00);
            Color colorEvenPar = new Color(0xFF, 0xFC, 0xE0);
            Color colorOverPar = new Color(0x92, 0x00, 0x02);

            int parFront = 0;
            int parBack = 0;
            int parTotalFront = 0;
            int parTotalBack = 0;

            //Determine Par values
            int nextPar;
            // Indices below 9 count toward the front and the rest toward the back. The parTotal
            // values include only holes up to the current one. For example, 18 par-3 holes with
            // hole 11 give parFront 27, parBack 27, parTotalFront 27 and parTotalBack 9.
            for (int i = 0; i < course.holeCount; i++)
            {
                HoleInformation holeInfo = course.holes[i];
                nextPar = holeInfo.GetPar(gm);
                if (i < 9)
                {
                    parFront += nextPar;
                    if (i <= hole)
                    {
                        parTotalFront += nextPar;
                    }
                }
                else
                {
                    parBack += nextPar;
                    if (i <= hole)
                    {
                        parTotalBack += nextPar;
                    }
                }
            }


            //Par header updates
            _textFrontValue.Visible = (parFront > 0);
            // A half with no par, such as a course of nine holes with no back entries, hides its
            // par value instead of showing zero.
            if (parFront > 0)
            {
                ((GUITextStyle)_textFrontValue.Style).FontType = fHeaderFontType;
                _textFrontValue.Position = new Vector2(_textFrontValue.Position.X, (isSafari) ? 32 : 28);
                _textFrontValue.Text = GameModeInfo.FormatScore(parFront, false);
            }
            
            _textBackValue.Visible = (parBack > 0);
            if (parBack > 0)
            {
                ((GUITextStyle)_textBackValue.Style).FontType = fHeaderFontType;
                _textBackValue.Position = new Vector2(_textBackValue.Position.X, (isSafari) ? 32 : 28);
                _textBackValue.Text = GameModeInfo.FormatScore(parBack, false);
            }

            // The overall par is the sum of both halves over every hole, not just the holes
            // played.
            _textTotalValue.Visible = (parBack + parFront > 0);
            if(parFront + parBack > 0) {
                ((GUITextStyle)_textTotalValue.Style).FontType = fHeaderFontType;
                _textTotalValue.Position = new Vector2(_textTotalValue.Position.X, (isSafari) ? 32 : 28);
                _textTotalValue.Text = GameModeInfo.FormatScore(parBack + parFront, false);
            }


            //Player stat updates
            bool visibleRow;
            int scoreTotalFront;
            int scoreTotalBack;
            int parOver;
            for (int i = 0; i < 4; i++)
            {
                visibleRow = i < GameModeInfo.PlayerCount;
                _playerTotalName[i].Visible = visibleRow;
                if (visibleRow)
                {
                    _playerTotalName[i].Text = GameModeInfo.GetPlayerName(i);
                }

                scoreTotalFront = 0;
                scoreTotalBack = 0;
                if (visibleRow)
                {
                    // Summing starts at GetFirstHole, so holes before it are skipped. Holes after
                    // the current one are skipped by the j <= hole tests.
                    for (int j = GameModeInfo.GetFirstHole(); j < course.holeCount; j++)
                    {
                        if (j < 9 && j <= hole)
                        {
                            scoreTotalFront += GameModeInfo.PlayerScore[i][j];
                        }
                        else if (j >= 9 && j <= hole)
                        {
                            scoreTotalBack += GameModeInfo.PlayerScore[i][j];
                        }
                    }
                }

                _playerScoreFront[i].Visible = visibleRow;
                _playerScoreBack[i].Visible = visibleRow;
                _playerScoreTotal[i].Visible = visibleRow;
                _playerScorePar[i].Visible = visibleRow;

                if (visibleRow)
                {
                    ((GUITextStyle)_playerScoreFront[i].Style).FontType = fPlayerFontType;
                    _playerScoreFront[i].Position = new Vector2(_playerScoreFront[i].Position.X, (30 * i) + ((isSafari) ? 62 : 59));
                    // A zero total shows as blank rather than 0. For example, the back column
                    // stays empty while play is still on the front nine.
                    _playerScoreFront[i].Text = (scoreTotalFront > 0) ? GameModeInfo.FormatScore(scoreTotalFront, false) : "";

                    ((GUITextStyle)_playerScoreBack[i].Style).FontType = fPlayerFontType;
                    _playerScoreBack[i].Position = new Vector2(_playerScoreBack[i].Position.X, (30 * i) + ((isSafari) ? 62 : 59));
                    _playerScoreBack[i].Text = (scoreTotalBack > 0) ? GameModeInfo.FormatScore(scoreTotalBack, false) : "";

                    ((GUITextStyle)_playerScoreTotal[i].Style).FontType = fPlayerFontType;
                    _playerScoreTotal[i].Position = new Vector2(_playerScoreTotal[i].Position.X, (30 * i) + ((isSafari) ? 62 : 59));
                    _playerScoreTotal[i].Text = ((scoreTotalBack + scoreTotalFront) > 0) ? GameModeInfo.FormatScore(scoreTotalBack + scoreTotalFront, false) : "";

                    parOver = 0;
                    // Par for the result depends on CourseMode. Full uses played par from both
                    // halves, FrontNine only the front, and BackNine only the back. Any other mode
                    // leaves par at 0, so the result equals the raw score.
                    if (GameModeInfo.CourseMode == CourseMode.Full || GameModeInfo.CourseMode == CourseMode.FrontNine)
                    {
                        parOver += parTotalFront;    
                    }
                    if (GameModeInfo.CourseMode == CourseMode.Full || GameModeInfo.CourseMode == CourseMode.BackNine)
                    {
                        parOver += parTotalBack;
                    }
                    // Positive means over par. For example, in Full mode at hole 11 with scores 30
                    // front and 8 back against 27 + 9 par, parOver is 38 − 36 = 2, shown as
                    // FormatScore(2, false) followed by " Over".
                    parOver = scoreTotalBack + scoreTotalFront - parOver;
                    ((GUITextStyle)_playerScorePar[i].Style).FontType = fPlayerFontType;
                    _playerScorePar[i].Position = new Vector2(_playerScorePar[i].Position.X, (30 * i) + ((isSafari) ? 62 : 59));
                    
                    // The result text and colour use the same three-way even, over and under split
                    // as the scorecard cells.
                    if (parOver == 0)
                    {
                        ((GUITextStyle)_playerScorePar[i].Style).TextColor[CustomColor.ColorBase] = colorEvenPar;
                        _playerScorePar[i].Text = "Even";
                    }
                    else if (parOver > 0)
                    {
                        ((GUITextStyle)_playerScorePar[i].Style).TextColor[CustomColor.ColorBase] = colorOverPar;
                        _playerScorePar[i].Text = GameModeInfo.FormatScore(parOver, false) + " Over";
                    }
                    else
                    {
                        ((GUITextStyle)_playerScorePar[i].Style).TextColor[CustomColor.ColorBase] = colorUnderPar;
                        // Negated so FormatScore receives the positive distance under par, with "
                        // Under" giving the direction.
                        _playerScorePar[i].Text = GameModeInfo.FormatScore(-parOver, false) + " Under";
                    }
                }
            }
        }
    }
}
