/*
 * Builds the standings panel shown after a hole: a backdrop, a centred panel, three buttons with
 * highlight bitmaps, a title, column headers and four rows of place, name and score text. The
 * constructor lays out the controls and registers each highlight with the Menu base through
 * AddButton, using handler methods found by name. It then fills the panel through _updateScreen
 * before calling ToggleMenu. _updateAuxiliaryElements picks which buttons show for the current
 * hole and course mode. _updateStandings totals par and strokes up to the current hole, sorts
 * player indices by total and writes the rows; _totalScore is shared with the sort's comparison
 * delegate, so it must be filled before sorting.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Platform;

namespace NsMinigolf
{
	/// <summary>
	/// Standings screen displayed after completing a hole
	/// </summary>
	public class HoleStandingsScreen : Menu
	{
		/// <summary>
		/// CTOR.
		/// </summary>
		public HoleStandingsScreen( bool fromGame )
		{
            _autoFocus = true;

			#region GUI Styles

			GUIBitmapStyle bitmapStyle = new GUIBitmapStyle();
			bitmapStyle.SizeToBitmap = true;

			GUIButtonStyle buttonStyle = new GUIButtonStyle();
			buttonStyle.FontType = "data\\fonts\\Engravers MT 20";
			buttonStyle.TextColor[ CustomColor.ColorBase ] = new Color( 255, 250, 200 );
			buttonStyle.Alignment = TextAlignment.JustifyCenter;

			#endregion

			#region GUI Controls

			GUIBitmap backdrop = new GUIBitmap();
			// The backdrop gets a fresh style with no SizeToBitmap set, unlike the shared
			// bitmapStyle, and its size is replaced by the root's size once it is attached.
			backdrop.Style = new GUIBitmapStyle();
			backdrop.Bitmap = "data\\ui\\backdrop";
			backdrop.Visible = true;
			backdrop.Size = new Vector2( 800, 600 );
			backdrop.HorizSizing = HorizSizing.Width;
			backdrop.VertSizing = VertSizing.Height;

            GUIBitmap panel = new GUIBitmap();
            panel.Style = bitmapStyle;
            panel.Bitmap = @"data\ui\panel-half-half";
            panel.Visible = true;
            panel.Position = new Vector2( 239, 145 );
            panel.Size = new Vector2( 323, 310 );
            panel.HorizSizing = HorizSizing.Center;
            panel.VertSizing = VertSizing.Center;
			panel.Folder = backdrop;

			GUIBitmap lblLowerLeft = new GUIBitmap();
			lblLowerLeft.Style = bitmapStyle;
			lblLowerLeft.Bitmap = @"data\ui\lowerLeft";
			lblLowerLeft.Visible = true;
			lblLowerLeft.Position = new Vector2( 0, 270 );
			lblLowerLeft.Size = new Vector2( 133, 40 );
			lblLowerLeft.Folder = panel;

			_buttonMainMenu = new GUIButton();
			_buttonMainMenu.Style = buttonStyle;
            _buttonMainMenu.Visible = true;
			_buttonMainMenu.ButtonText = "Main Menu";
			// Main Menu and Next occupy the same spot, 200,275; _updateAuxiliaryElements shows
			// only one of them, depending on whether this is the last hole.
			_buttonMainMenu.Position = new Vector2( 200, 275 );
            _buttonMainMenu.Size = new Vector2(120, 30);
			_buttonMainMenu.Folder = panel;

			GUIBitmap mainMenuHilite = new GUIBitmap();
            mainMenuHilite.Style = bitmapStyle;
			mainMenuHilite.Bitmap = @"data\ui\hilite";
			mainMenuHilite.Visible = false;
			// Each highlight copies its button's position and size and starts hidden; the
			// highlights, not the buttons, are what gets registered with the menu below.
			mainMenuHilite.Position = new Vector2(200, 275);
            mainMenuHilite.Size = new Vector2(120, 30);
			mainMenuHilite.Folder = panel;

			_buttonNext = new GUIButton();
			_buttonNext.Style = buttonStyle;
            _buttonNext.Visible = true;
			_buttonNext.ButtonText = "Next Hole";
			_buttonNext.Position = new Vector2( 200, 275 );
            _buttonNext.Size = new Vector2(120, 30);
			_buttonNext.Folder = panel;

			GUIBitmap nextHilite = new GUIBitmap();
            nextHilite.Style = bitmapStyle;
			nextHilite.Bitmap = @"data\ui\hilite";
			nextHilite.Visible = false;
			nextHilite.Position = new Vector2(200, 275);
            nextHilite.Size = new Vector2(120, 30);
			nextHilite.Folder = panel;

			_buttonScoreCard = new GUIButton();
			_buttonScoreCard.Style = buttonStyle;
            _buttonScoreCard.Visible = true;
			_buttonScoreCard.ButtonText = "Scorecard";
			_buttonScoreCard.Position = new Vector2( 38, 275 );
            _buttonScoreCard.Size = new Vector2(120, 30);
			_buttonScoreCard.Folder = panel;

			GUIBitmap scoreCardHilite = new GUIBitmap();
            scoreCardHilite.Style = bitmapStyle;
			scoreCardHilite.Bitmap = @"data\ui\hilite";
			scoreCardHilite.Visible = false;
			scoreCardHilite.Position = new Vector2( 38, 275 );
            scoreCardHilite.Size = new Vector2(120, 30);
			scoreCardHilite.Folder = panel;

			_textStandingsTitle = new GUITextShadow();
			_textStandingsTitle.Style = UIHelper.CreateTextStyle( "Joint by Pizzadude", 36, new Color(224, 192, 0), TextAlignment.JustifyCenter );
			_textStandingsTitle.Visible = true;
			_textStandingsTitle.Text = "Standings";
			_textStandingsTitle.Position = new Vector2( 0, 52 );
			_textStandingsTitle.Size = new Vector2( 320, 48 );
			_textStandingsTitle.Folder = panel;

			GUIText standingsPlaceTitle = new GUIText();
			standingsPlaceTitle.Style = UIHelper.CreateTextStyle( "Arial Bold", 24, new Color( 224, 192, 0 ) );
			standingsPlaceTitle.Visible = true;
			standingsPlaceTitle.Text = "Place";
			standingsPlaceTitle.Position = new Vector2( 12, 100 );
			standingsPlaceTitle.Size = new Vector2( 56, 24 );
			standingsPlaceTitle.Folder = panel;

			GUIText standingsNameTitle = new GUIText();
			standingsNameTitle.Style = UIHelper.CreateTextStyle( "Arial Bold", 24, new Color( 224, 192, 0 ) );
			standingsNameTitle.Visible = true;
			standingsNameTitle.Text = "Name";
			standingsNameTitle.Position = new Vector2( 74, 100 );
			standingsNameTitle.Size = new Vector2( 96, 32 );
			standingsNameTitle.Folder = panel;

			GUIText standingsScoreTitle = new GUIText();
			standingsScoreTitle.Style = UIHelper.CreateTextStyle( "Arial Bold", 24, new Color( 224, 192, 0 ) );
			standingsScoreTitle.Visible = true;
			standingsScoreTitle.Text = "Score";
			standingsScoreTitle.Position = new Vector2( 220, 100 );
			standingsScoreTitle.Size = new Vector2( 80, 32 );
			standingsScoreTitle.Folder = panel;

			// There are always exactly four rows; the placeholder place, name and score text is
			// overwritten or hidden by _updateStandings.
			_rankPlace = new GUIText[ 4 ];
			_rankPlayer = new GUIText[ 4 ];
			_rankScore = new GUIText[ 4 ];
			for ( int i = 0; i < 4; i++ )
			{
				_rankPlace[ i ] = new GUIText();
				_rankPlace[ i ].Style = UIHelper.CreateTextStyle( "Arial Bold", 22, new Color( 206, 211, 111 ) );
				_rankPlace[ i ].Visible = true;
				_rankPlace[ i ].Text = ( i + 1 ).ToString();
				// Rows start at y=130 and are 30 pixels apart, so the fourth row (i=3) sits at
				// y=220.
				_rankPlace[ i ].Position = new Vector2( 30, 130 + 30 * i );
				_rankPlace[ i ].Size = new Vector2( 24, 32 );
				_rankPlace[ i ].Folder = panel;

				_rankPlayer[ i ] = new GUIText();
				_rankPlayer[ i ].Style = UIHelper.CreateTextStyle( "Arial Bold", 22, new Color( 206, 211, 111 ) );
				_rankPlayer[ i ].Visible = true;
				_rankPlayer[ i ].Text = "Newbot";
				_rankPlayer[ i ].Position = new Vector2( 74, 130 + 30 * i );
				_rankPlayer[ i ].Size = new Vector2( 140, 32 );
				_rankPlayer[ i ].Folder = panel;

				_rankScore[ i ] = new GUIText();
				_rankScore[ i ].Style = UIHelper.CreateTextStyle( "Arial Bold", 22, new Color( 206, 211, 111 ) );
				_rankScore[ i ].Visible = true;
				_rankScore[ i ].Text = "+1";
				_rankScore[ i ].Position = new Vector2( 220, 130 + 30 * i );
				_rankScore[ i ].Size = new Vector2( 100, 32 );
				_rankScore[ i ].Folder = panel;
			}

			// The backdrop is attached to the root first and then takes the root's size, so it
			// fills the screen rather than staying 800x600.
			backdrop.Folder = _root;
			backdrop.Size = _root.Size;

			// GetMethod looks up the public handler by its exact name, so renaming OnMainMenu,
			// OnNext or OnScoreCard breaks the lookup. The int that AddButton returns is kept for
			// the later SetButton and SetButtonEnabled calls.
			_mbMainMenu = AddButton(
				new MenuButton(
					mainMenuHilite,
					GetType().GetMethod( "OnMainMenu" ),
					null
					)
				);
			_mbNext = AddButton(
				new MenuButton(
					nextHilite,
					GetType().GetMethod( "OnNext" ),
					null
					)
				);
			_mbScoreCard = AddButton(
				new MenuButton(
					scoreCardHilite,
					GetType().GetMethod( "OnScoreCard" ),
					null
					)
				);
			#endregion
			// This has to run after all three AddButton calls, because it uses the stored button
			// indices.
			_updateScreen();

			ToggleMenu();

			// In trial mode, a DemoScreen is constructed only when this screen was opened from the
			// game; the new object is not stored here.
			if ( Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode )
			{
				if ( fromGame ) new DemoScreen( DemoScreen.Screen.Default );
			}
		}

		/// <summary>
		/// The handlers act only when value is false, and OnNext and OnScoreCard follow the same
		/// pattern.
		/// </summary>
		public void OnMainMenu( bool value )
		{
			if ( value == false )
			{
				// Cleanly disposes of the current course
				Game.Instance.EndCourse();
			}
		}

		public void OnNext( bool value )
		{
			if ( value == false )
			{
				Game.Instance.NextHole();
			}
		}

		public void OnScoreCard( bool value )
		{
			if ( value == false )
			{
				Game.Instance.SetMenu( new ScoreCardScreen() );
			}
		}

		protected void _updateScreen()
		{
			_updateAuxiliaryElements();
			_updateStandings();
		}

		protected void _updateAuxiliaryElements()
		{
			// Update scorecard button
			var isSingleGameMode = ( GameModeInfo.CourseMode == CourseMode.Single );
			// In single-course mode the scorecard button is both hidden and disabled, so it can't
			// be selected.
			_buttonScoreCard.Visible = !isSingleGameMode;
			SetButtonEnabled( _mbScoreCard, !isSingleGameMode );

			// Update next and main menu buttons
			var isLastHole = GameModeInfo.IsLastHole( GameModeInfo.HoleIndex );
			// If the current selection sits on a button that is about to be disabled, it moves to
			// the button that replaces it. For example, on a non-last hole a selection on Main
			// Menu moves to Next.
			if ( !isLastHole && GetButtonNumber() == _mbMainMenu )
			{
				SetButton( _mbNext );
			}
			else if ( isLastHole && GetButtonNumber() == _mbNext )
			{
				SetButton( _mbMainMenu );
			}
			_buttonNext.Visible = !isLastHole;
			SetButtonEnabled( _mbNext, !isLastHole );
			_buttonMainMenu.Visible = isLastHole;
			SetButtonEnabled( _mbMainMenu, isLastHole );

			// Update standings title
			if ( isLastHole )  _textStandingsTitle.Text = "Final Standings";
			else _textStandingsTitle.Text = "Standings";
		}

		protected void _updateStandings()
		{
			//Set the elements to their proper values
			CourseInformation course = GameModeInfo.GetCurrentCourse();
			int holeNumber = GameModeInfo.HoleIndex;

			// Calculate Par
			int par = 0;
			int firstHole = GameModeInfo.GetFirstHole();
			int lastHole = GameModeInfo.GetLastHole();

			// The loop covers holes from firstHole up to the lower of lastHole and the current
			// hole. With firstHole 0, lastHole 8 and HoleIndex 2, it sums the par of holes 0, 1
			// and 2.
			for ( int holes = firstHole; holes <= lastHole && holes <= holeNumber; holes++ )
			{
				par += course.holes[ holes ].GetPar( GameModeInfo.GameMode );
			}

			// A new zero-filled array is made on each call, so totals never build up across calls.
			_totalScore = new int[ GameModeInfo.PlayerCount ];

			//Calculate each player's score
			for ( int i = 0; i < GameModeInfo.PlayerCount; i++ )
			{
				for ( int holes = firstHole; holes <= lastHole && holes <= holeNumber; holes++ )
				{
					// Each player's strokes are summed over the same hole range as par, which
					// keeps the two totals comparable.
					_totalScore[ i ] += GameModeInfo.PlayerScore[ i ][ holes ];
				}
			}

			// Sorting idiom, build a list of numbers 0 - GameModeInfo.PlayerCount (exclusive)
			int[] sortedPlayers = new int[ GameModeInfo.PlayerCount ];
			for ( int i = 0; i < GameModeInfo.PlayerCount; i++ )
				sortedPlayers[ i ] = i;

			// Sort this array, using a delegate to associate the index of this array
			// with the member of totalScore that that index refers to.
			Array.Sort( sortedPlayers, _CompareScores );

			// Display result cards for all types of game modes
			// For e.g. if there's 3 players, the 4th result card is hidden.
			for ( int i = 0; i < 4; i++ )
			{
				var available = ( i < GameModeInfo.PlayerCount );
				_rankPlayer[ i ].Visible = available;
				_rankPlace[ i ].Visible = available;
				_rankScore[ i ].Visible = available;
				if ( available )
				{
					_rankPlayer[ i ].Text = GameModeInfo.GetPlayerName( sortedPlayers[ i ] );

					// The score is shown relative to par: a total of 14 against a par of 12 gives
					// 2, which FormatScore renders, while exactly 0 shows as "Even".
					int score = _totalScore[ sortedPlayers[ i ] ] - par;
					if ( score == 0 )
						_rankScore[ i ].Text = "Even";
					else
						_rankScore[ i ].Text = GameModeInfo.FormatScore( score, true );

					// A row tied with the row above it hides its place number, so tied players
					// appear under the place of the first of them.
					if ( i != 0 )	//Make sure it isn't the first place player
						_rankPlace[ i ].Visible = ( _totalScore[ sortedPlayers[ i ] ] != _totalScore[ sortedPlayers[ i - 1 ] ] );
				}
			}
		}

		protected int _CompareScores( int player1, int player2 )
		{
			// The difference is negative when player1 has fewer strokes, which puts that player
			// earlier in the sorted order.
			return ( _totalScore[ player1 ] - _totalScore[ player2 ] );
		}

		private int[] _totalScore;

		private int _mbMainMenu;
		private int _mbNext;
		private int _mbScoreCard;

		private GUIButton _buttonMainMenu;
		private GUIButton _buttonNext;
		private GUIButton _buttonScoreCard;
		private GUITextShadow _textStandingsTitle;
		private GUIText[] _rankPlace;
		private GUIText[] _rankPlayer;
		private GUIText[] _rankScore;
	}
}
