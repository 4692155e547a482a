/*
 * Builds and runs the minigolf setup screen where the player picks a course, a course mode (the
 * four CourseMode values) and, in Single mode, one hole. The constructor lays out a control tree
 * under _root and registers six menu buttons: the hole preview, the four mode buttons and the
 * course name. Controller moves, back presses and trigger buttons change focus or write the
 * choices straight into GameModeInfo. Every change then runs _updateSettings, _updateDisplay and
 * _verifyCanPlay in that order: valid modes first, then the preview, then the lock state. A 2500
 * ms real-time schedule cycles the preview through the holes of the chosen nine while the mode is
 * not Single.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Core;

namespace NsMinigolf
{
	public class SetupCourseHoleScreen : Menu
	{
		public SetupCourseHoleScreen()
		{
			_autoFocus = true;

			GUIStyle protostyle = new GUIStyle();
			// Shared by the plain preview container so that it never takes focus itself.
			protostyle.Focusable = false;

			GUIBitmapStyle bmpstyle = new GUIBitmapStyle();
			// With SizeToBitmap off, every bitmap keeps the Size set below instead of taking the
			// image's own size.
			bmpstyle.SizeToBitmap = false;

			GUITextStyle courseStyle = new GUITextStyle();
			courseStyle.FontType = "data\\fonts\\Joint by Pizzadude 42";
			courseStyle.TextColor[CustomColor.ColorBase] = new Color(255, 255, 0);
			courseStyle.SizeToText = false;
			courseStyle.Alignment = TextAlignment.JustifyCenter;

			GUITextStyle holeInfoStyle1 = new GUITextStyle();
			holeInfoStyle1.FontType = "data\\fonts\\Arial Bold 18";
			holeInfoStyle1.TextColor[CustomColor.ColorBase] = new Color(255, 255, 0);
			holeInfoStyle1.SizeToText = false;

			GUITextStyle holeInfoStyle2 = new GUITextStyle();
			holeInfoStyle2.FontType = "data\\fonts\\Arial Bold 18";
			holeInfoStyle2.TextColor[CustomColor.ColorBase] = new Color(255, 255, 0);
			holeInfoStyle2.SizeToText = false;
			holeInfoStyle2.Alignment = TextAlignment.JustifyRight;

			GUIButtonStyle buttonStyleHeader = new GUIButtonStyle();
			buttonStyleHeader.FontType = "data\\fonts\\Engravers MT 18";
			buttonStyleHeader.TextColor[CustomColor.ColorBase] = new Color(255, 250, 200);
			buttonStyleHeader.Alignment = TextAlignment.JustifyCenter;


			//////////////////////////////////////////////////////////////
			// Create the interface

			GUIBitmap bg = new GUIBitmap();
			// A fresh style, not bmpstyle, so the backdrop can be resized to _root at the end of
			// the constructor.
			bg.Style = new GUIBitmapStyle();
			bg.Visible = true;
			bg.Bitmap = "data\\ui\\backdrop";
			bg.Size = new Vector2(800, 600);
			bg.HorizSizing = HorizSizing.Width;
			bg.VertSizing = VertSizing.Height;
			
			GUIBitmap bgTable = new GUIBitmap();
			bgTable.Style = bmpstyle;
			bgTable.Bitmap = "data\\ui\\panel-full";
			bgTable.Visible = true;
			bgTable.Position = new Vector2(120, 90);
			bgTable.Size = new Vector2(560, 420);
			bgTable.HorizSizing = HorizSizing.Center;
			bgTable.VertSizing = VertSizing.Center;
			bgTable.Folder = bg;

			// A hidden highlight that becomes the control of the hole-selection menu button
			// (_mbHoleSel); the other hiliteRed bitmaps play the same part for the course name and
			// the four mode buttons.
			GUIBitmap bgOverPreview = new GUIBitmap();
			bgOverPreview.Style = bmpstyle;
			bgOverPreview.Bitmap = "data\\ui\\hiliteRed";
			bgOverPreview.Visible = false;
			bgOverPreview.Position = new Vector2(235, 150);
			bgOverPreview.Size = new Vector2(300, 210);
			bgOverPreview.Folder = bgTable;

			GUIControl previewWindow = new GUIControl();
			previewWindow.Style = protostyle;
			previewWindow.Visible = true;
			previewWindow.Position = new Vector2(255, 170);
			previewWindow.Size = new Vector2(260, 170);
			previewWindow.Folder = bgTable;

			_previewImage = new GUIBitmap();
			_previewImage.Style = bmpstyle;
			// The image and the hole and course texts set here are only initial values;
			// _updateDisplay replaces them before the screen is shown.
			_previewImage.Bitmap = "data\\courses\\goldenhills\\hole1";
			_previewImage.Visible = true;
			_previewImage.Position = new Vector2(0, 0);
			_previewImage.Size = new Vector2(260, 170);
			_previewImage.Folder = previewWindow;

			_previewLocked = new GUIBitmap();
			_previewLocked.Style = bmpstyle;
			_previewLocked.Bitmap = "data\\ui\\gamesetup\\courseLocked";
			_previewLocked.Visible = false;
			_previewLocked.Position = new Vector2(0, 0);
			_previewLocked.Size = new Vector2(260, 170);
			_previewLocked.Folder = previewWindow;

			GUIBitmap previewFrame = new GUIBitmap();
			previewFrame.Style = bmpstyle;
			previewFrame.Bitmap = "data\\ui\\gamesetup\\course_preview_window";
			previewFrame.Visible = true;
			previewFrame.Position = new Vector2(0, 0);
			previewFrame.Size = new Vector2(260, 170);
			previewFrame.Folder = previewWindow;

			_holeInfo1 = new GUITextShadow();
			_holeInfo1.Style = holeInfoStyle1;
			_holeInfo1.Visible = true;
			_holeInfo1.Text = "Hole 1";
			_holeInfo1.Position = new Vector2(255, 340);
			_holeInfo1.Size = new Vector2(260, 19);
			_holeInfo1.ShadowColor = new Color(0, 0, 0, 160);
			_holeInfo1.Folder = bgTable;

			_holeInfo2 = new GUITextShadow();
			_holeInfo2.Style = holeInfoStyle2;
			_holeInfo2.Visible = true;
			_holeInfo2.Text = "Par 3";
			_holeInfo2.Position = new Vector2(255, 340);
			_holeInfo2.Size = new Vector2(260, 19);
			_holeInfo2.ShadowColor = new Color(0, 0, 0, 160);
			_holeInfo2.Folder = bgTable;

			_holePrevious = new GUIBitmap();
			_holePrevious.Style = bmpstyle;
			_holePrevious.Bitmap = "data\\ui\\setup\\scroll_left_i";
			_holePrevious.Visible = true;
			_holePrevious.Position = new Vector2(217, 170);
			_holePrevious.Size = new Vector2(30, 170);
			_holePrevious.Folder = bgTable;
			
			_holeNext = new GUIBitmap();
			_holeNext.Style = bmpstyle;
			_holeNext.Bitmap = "data\\ui\\setup\\scroll_right_i";
			_holeNext.Visible = true;
			_holeNext.Position = new Vector2(517, 170);
			_holeNext.Size = new Vector2(30, 170);
			_holeNext.Folder = bgTable;

			_courseName = new GUITextShadow();
			_courseName.Style = courseStyle;
			_courseName.Visible = true;
			_courseName.Text = "Golden Hills";
			_courseName.Position = new Vector2(80, 100);
			_courseName.Size = new Vector2(400, 42);
			_courseName.ShadowColor = new Color(0, 0, 0, 128);
			_courseName.Folder = bgTable;

			GUIBitmap bgOverCourseName = new GUIBitmap();
			bgOverCourseName.Style = bmpstyle;
			bgOverCourseName.Bitmap = "data\\ui\\hiliteRed";
			bgOverCourseName.Visible = false;
			bgOverCourseName.Position = new Vector2(145, 100);
			bgOverCourseName.Size = new Vector2(270, 42);
			bgOverCourseName.Folder = bgTable;

			_coursePrevious = new GUIBitmap();
			_coursePrevious.Style = bmpstyle;
			_coursePrevious.Bitmap = "data\\ui\\setup\\scroll_left_i";
			_coursePrevious.Visible = true;
			_coursePrevious.Position = new Vector2(110, 100);
			_coursePrevious.Size = new Vector2(30, 42);
			_coursePrevious.Folder = bgTable;

			_courseNext = new GUIBitmap();
			_courseNext.Style = bmpstyle;
			_courseNext.Bitmap = "data\\ui\\setup\\scroll_right_i";
			_courseNext.Visible = true;
			_courseNext.Position = new Vector2(420, 100);
			_courseNext.Size = new Vector2(30, 42);
			_courseNext.Folder = bgTable;

			// mapper gives the grid cell for each mode index: column = cell % 2 and row = cell /
			// 2. Mode 0 therefore sits bottom-left, modes 1 and 2 across the top row, and mode 3
			// bottom-right.
			int[] mapper = { 2, 0, 1, 3 };
			_settingButton = new GUIBitmap[4];
			GUIBitmap[] settingOverBackground = new GUIBitmap[4];
			_settingOver = new GUIBitmap[4];
			_settingText = new GUITextShadow[4];
			_settingLocked = new GUIBitmap[4];

			for (int i = 0; i < 4; i++)
			{
				// For mode 0, cell 2 gives locX = 8 + 99*0 = 8 and locY = 174 + 90*1 = 264; for
				// mode 2, cell 1 gives (107, 174).
				float locX = 8 + 99 * (mapper[i] % 2);
				float locY = 174 + 90 * (mapper[i] / 2);
				_settingButton[i] = new GUIBitmap();
				_settingButton[i].Style = bmpstyle;
				// The image name comes from the enum member's name, so renaming a CourseMode value
				// changes which file is loaded.
				_settingButton[i].Bitmap = "data\\ui\\setup\\holes_" + ((CourseMode)i).ToString() + "Small";
				_settingButton[i].Visible = true;
				_settingButton[i].Position = new Vector2(locX, locY);
				_settingButton[i].Size = new Vector2(100, 90);
				_settingButton[i].Folder = bgTable;

				settingOverBackground[i] = new GUIBitmap();
				settingOverBackground[i].Style = bmpstyle;
				settingOverBackground[i].Bitmap = "data\\ui\\hiliteRed";
				settingOverBackground[i].Visible = false;
				settingOverBackground[i].Position = new Vector2(0, 0);
				settingOverBackground[i].Size = new Vector2(100, 90);
				settingOverBackground[i].Folder = _settingButton[i];

				_settingOver[i] = new GUIBitmap();
				_settingOver[i].Style = bmpstyle;
				_settingOver[i].Bitmap = "data\\ui\\setup\\setupHiliteOver";
				_settingOver[i].Visible = false;
				// Nudges the hover frame one pixel right for the right column and one pixel down
				// for the bottom row. The position is relative to the button, since the frame is a
				// child of it.
				_settingOver[i].Position = new Vector2(mapper[i] % 2, mapper[i] / 2);
				_settingOver[i].Size = new Vector2(99, 89);
				_settingOver[i].Folder = _settingButton[i];

				_settingText[i] = new GUITextShadow();
				_settingText[i].Style = UIHelper.CreateTextStyle("Tahoma Bold", 16, new Color(208, 183, 74), TextAlignment.JustifyCenter);
				_settingText[i].ShadowColor = new Color(0, 0, 0, 0);
				_settingText[i].Visible = true;
				_settingText[i].Text = GameModeInfo.CourseModeTextFull[i];
				_settingText[i].Position = new Vector2(locX, locY + 70);
				_settingText[i].Size = new Vector2(100, 20);
				_settingText[i].Folder = bgTable;

				_settingLocked[i] = new GUIBitmap();
				_settingLocked[i].Style = bmpstyle;
				_settingLocked[i].Bitmap = "data\\ui\\gamesetup\\courseLockedSmall";
				_settingLocked[i].Visible = false;
				// The first two modes get a lower lock icon than the other two.
				if (i < 2)
				{
					_settingLocked[i].Position = new Vector2(locX + 4, locY + 20);
				}
				else
				{
					_settingLocked[i].Position = new Vector2(locX + 4, locY + 7);
				}
				_settingLocked[i].Size = new Vector2(100, 65);
				_settingLocked[i].Folder = bgTable;
			}

			GUIBitmap bgClearLower = new GUIBitmap();
			bgClearLower.Style = bmpstyle;
			bgClearLower.Bitmap = "data\\ui\\lowerFull";
			bgClearLower.Visible = true;
			bgClearLower.Position = new Vector2(0, 380);
			bgClearLower.Size = new Vector2(560, 40);
			bgClearLower.Folder = bgTable;

			GUIBitmap bgClearUpperLeft = new GUIBitmap();
			bgClearUpperLeft.Style = bmpstyle;
			bgClearUpperLeft.Bitmap = "data\\ui\\upperLeft";
			bgClearUpperLeft.Visible = true;
			bgClearUpperLeft.Position = new Vector2(0, 40);
			bgClearUpperLeft.Size = new Vector2(130, 40);
			bgClearUpperLeft.Folder = bgTable;

			GUIBitmap bgClearUpperRight = new GUIBitmap();
			bgClearUpperRight.Style = bmpstyle;
			bgClearUpperRight.Bitmap = "data\\ui\\upperRight";
			bgClearUpperRight.Visible = true;
			bgClearUpperRight.Position = new Vector2(430, 40);
			bgClearUpperRight.Size = new Vector2(130, 40);
			bgClearUpperRight.Folder = bgTable;

			_buttonLt = new GUIBitmap();
			_buttonLt.Style = bmpstyle;
			_buttonLt.Bitmap = "data\\ui\\setup\\icon_lt";
			_buttonLt.Visible = true;
			_buttonLt.Position = new Vector2(4, 10);
			_buttonLt.Size = new Vector2(96, 32);
			_buttonLt.Folder = bgTable;

			_buttonRt = new GUIBitmap();
			_buttonRt.Style = bmpstyle;
			_buttonRt.Bitmap = "data\\ui\\setup\\icon_rt";
			_buttonRt.Visible = true;
			_buttonRt.Position = new Vector2(456, 10);
			_buttonRt.Size = new Vector2(96, 32);
			_buttonRt.Folder = bgTable;

			GUIButton chooseSetting = new GUIButton();
			chooseSetting.Style = buttonStyleHeader;
			chooseSetting.Visible = true;
			chooseSetting.ButtonText = "Hole Selection";
			chooseSetting.Position = new Vector2(220, 385);
			chooseSetting.Size = new Vector2(120, 30);
			chooseSetting.Folder = bgTable;

			GUIBitmap bgOverChooseSetting = new GUIBitmap();
			bgOverChooseSetting.Style = bmpstyle;
			bgOverChooseSetting.Bitmap = "data\\ui\\hilite";
			bgOverChooseSetting.Visible = true;
			bgOverChooseSetting.Position = new Vector2(213, 385);
			bgOverChooseSetting.Size = new Vector2(135, 30);
			bgOverChooseSetting.Folder = bgTable;

			GUIButton chooseCourse = new GUIButton();
			chooseCourse.Style = buttonStyleHeader;
			chooseCourse.Visible = true;
			chooseCourse.ButtonText = "Mode Selection";
			chooseCourse.Position = new Vector2(4, 44);
			chooseCourse.Size = new Vector2(120, 30);
			chooseCourse.Folder = bgTable;

			GUIButton finishMenu = new GUIButton();
			finishMenu.Style = buttonStyleHeader;
			finishMenu.Visible = true;
			finishMenu.ButtonText = "Play";
			finishMenu.Position = new Vector2(436, 44);
			finishMenu.Size = new Vector2(120, 30);
			finishMenu.Folder = bgTable;

			// The tree is attached to the menu's root only after it is complete. The backdrop then
			// takes the root's size, and its Width/Height sizing stretches it with the root.
			bg.Folder = _root;
			bg.Size = _root.Size;

			// Callbacks are looked up by name through reflection, so renaming
			// OnToggleHoleSelection, OnSetSetting or OnToggleCourseSelection, or making them
			// non-public, leaves GetMethod returning null.
			_mbHoleSel = AddButton(new MenuButton(bgOverPreview, this.GetType().GetMethod("OnToggleHoleSelection"), null));

			_mbSetting = new int[4];
			// The four setting ids are registered one after another. OnMove and _updateSettings
			// rely on them lying between _mbSetting[0] and _mbSetting[3] in mode order.
			for (int i = 0; i < 4; i++)
			{
				_mbSetting[i] = AddButton(new MenuButton(settingOverBackground[i], this.GetType().GetMethod("OnSetSetting"), i));
			}

			_mbCourseSel = AddButton(new MenuButton(bgOverCourseName, this.GetType().GetMethod("OnToggleCourseSelection"), null));

			SetButton(_mbCourseSel);

			_slideShowHole = 0;
			_slideShowSchId = -1;
			
			// Records the player's last explicit hole and mode. Scrolling to another course can
			// change the live GameModeInfo values, and these are applied again afterwards.
			_desiredHole = GameModeInfo.HoleIndex;
			_desiredMode = GameModeInfo.CourseMode;
			
			_updateScreen();

			ToggleMenu();
		}

		public override void OnSpecialClick(SpecialButton button, bool value)
		{
			base.OnSpecialClick(button, value);

			if (button == SpecialButton.LT)
			{
				// The icon shows its pressed state while the trigger is held; the screen changes
				// only on release.
				_buttonLt.Bitmap = (value ? "data\\ui\\setup\\icon_lt_h" : "data\\ui\\setup\\icon_lt");
				if (!value)
				{
					Game.Instance.SetMenu(new SetupModeScreen());
				}
			}
			else if (button == SpecialButton.RT)
			{
				_buttonRt.Bitmap = (value ? "data\\ui\\setup\\icon_rt_h" : "data\\ui\\setup\\icon_rt");
				if (!value)
				{
					// RT leads to the main setup screen only when _verifyCanPlay found the current
					// choice unlocked; otherwise it opens the unlock-all demo screen.
					if (_isLocked)
					{
						new DemoScreen(DemoScreen.Screen.UnlockAll);
					}
					else
					{
						Game.Instance.SetMenu(new SetupMainScreen());
					}
				}
			}
		}

		public override void OnBackClick(bool value)
		{
			base.OnBackClick(value);
			// Back cycles focus on release. From the hole preview it goes to the current mode's
			// button. From the course name it goes to the mode button, or to the hole preview in
			// Single mode. From a mode button it goes to the course name.
			if (!value)
			{
				bool singlePlay = (GameModeInfo.CourseMode == CourseMode.Single);
				if (GetButtonNumber() == _mbHoleSel ||
					(GetButtonNumber() == _mbCourseSel && singlePlay == false))
				{
					SetButton(_mbSetting[(int)GameModeInfo.CourseMode]);
				}
				else if (GetButtonNumber() == _mbCourseSel)
				{
					SetButton(_mbHoleSel);
				}
				else
				{
					SetButton(_mbCourseSel);
				}
			}
		}

		public override void OnMove(int x, int y, bool value)
		{
			bool foundCourseSelection = (GetButtonNumber() == _mbCourseSel);
			bool foundHoleSelection = (GetButtonNumber() == _mbHoleSel);

			if (foundCourseSelection || foundHoleSelection)
			{
				// On the course name or the hole preview, only horizontal input counts: left or
				// right scrolls and vertical moves are ignored. The hover sound plays on press
				// only.
				if (x != 0)
				{
					if (value)
						Game.Instance.Play2DSound("Menu Button Over");

					if (foundCourseSelection)
					{
						_ScrollCourse(x, value);
					}
					else
					{
						_ScrollHole(x, value);
					}
				}
			}
			else
			{
				// These returns keep focus from leaving the mode grid: no positive-x move from
				// mode 3, and no positive-y move from modes 1 or 2.
				if (GetButtonNumber() == _mbSetting[3] && x > 0)
				{
					return;
				}
				else if (GetButtonNumber() == _mbSetting[1] ||
						 GetButtonNumber() == _mbSetting[2])
				{
					if (y > 0)
					{
						return;
					}
				}
				base.OnMove(x, y, value);

				//must be a course mode
				if (GetButtonNumber() >= _mbSetting[0] && GetButtonNumber() <= _mbSetting[3])
				{
					// Focus landing on a mode button selects that mode at once; the id offset from
					// _mbSetting[0] equals the mode number.
					GameModeInfo.CourseMode = (CourseMode)(GetButtonNumber() - _mbSetting[0]);
					_desiredMode = GameModeInfo.CourseMode;

					if (GameModeInfo.CourseMode == CourseMode.Single)
					{
						// Holes are zero-based. A desired hole equal to holeCount still passes
						// this test, but _updateDisplay clamps HoleIndex to holeCount - 1 before
						// it is used.
						if (_desiredHole <= GameModeInfo.GetCurrentCourse().holeCount)
						{
							GameModeInfo.HoleIndex = _desiredHole;
						}
						else
						{
							GameModeInfo.HoleIndex = _slideShowHole;
						}
					}
					else
					{
						// Back nine starts the slide show at index 9 (the tenth hole); the other
						// multi-hole modes start at 0.
						_slideShowHole = (GameModeInfo.CourseMode == CourseMode.BackNine ? 9 : 0);
					}
					_updateSettings();
					_updateDisplay();
					_verifyCanPlay();
				}
			}
		}

		/*************************
		 **  CALLBACKS
		 *************************/
		public void OnToggleHoleSelection(bool value)
		{
			// Pressing on the hole preview returns focus to the course name on release.
			if (!value)
			{
				SetButton(_mbCourseSel);
			}
		}

		public void OnToggleCourseSelection(bool value)
		{
			if (!value)
			{
				// Choosing the course moves focus to the current mode's button. _updateSettings
				// then swaps the hover frame for the text shadow, because focus is now inside the
				// grid.
				SetButton(_mbSetting[(int)GameModeInfo.CourseMode]);
				_updateSettings();
			}
		}

		public void OnSetSetting(bool value, int number)
		{
			if (!value)
			{
				// The number argument is not read: the mode was already applied by OnMove when
				// focus reached the button.
				if (GameModeInfo.CourseMode == CourseMode.Single)
				{
					SetButton(_mbHoleSel);
				}
				else
				{
					SetButton(_mbCourseSel);
				}
				_updateSettings();
			}
		}

		public override void SetVisible(bool visible)
		{
			base.SetVisible(visible);

			// The slide-show timer runs only while the screen is visible.
			_enableSlideShow(visible);
		}

		public override void OnBuyFullGame()
		{
			// Recomputes everything, including the lock overlays and _isLocked, from the course's
			// current locked flags.
			_updateScreen();
		}

		/*************************
		 **  PROTECTED METHODS
		 *************************/
		protected void _ScrollCourse(int step, bool value)
		{
			if (step == -1)
			{
				_coursePrevious.Bitmap = "data\\ui\\setup\\scroll_left_" + (value ? "h" : "n");
			}
			else if (step == 1)
			{
				_courseNext.Bitmap = "data\\ui\\setup\\scroll_right_" + (value ? "h" : "n");
			}
			if (value)
			{
				// Adding Count before the modulo keeps the index non-negative when stepping back.
				// With 3 courses, index 0 and step -1 give (0 + 3 - 1) % 3 = 2.
				GameModeInfo.CourseIndex = (GameModeInfo.CourseIndex + GameData.CourseList.Count + step) % GameData.CourseList.Count;
				_slideShowHole = (GameModeInfo.CourseMode == CourseMode.BackNine ? 9 : 0);
				if (_desiredHole <= GameModeInfo.GetCurrentCourse().holeCount)
				{
					GameModeInfo.HoleIndex = _desiredHole;
				}
				// Restores the player's mode, since an earlier _updateSettings on a shorter course
				// may have moved GameModeInfo.CourseMode to another mode; the next _updateSettings
				// checks it again against the new course.
				GameModeInfo.CourseMode = _desiredMode;
				_updateScreen();
			}
		}

		protected void _ScrollHole(int step, bool value)
		{
			if (step == -1)
			{
				_holePrevious.Bitmap = "data\\ui\\setup\\scroll_left_" + (value ? "h" : "n");
			}
			else if (step == 1)
			{
				_holeNext.Bitmap = "data\\ui\\setup\\scroll_right_" + (value ? "h" : "n");
			}
			if (value)
			{
				// Wraps within the current course. With 18 holes, index 0 and step -1 give (0 + 18
				// - 1) % 18 = 17.
				GameModeInfo.HoleIndex = (GameModeInfo.HoleIndex + GameModeInfo.GetCurrentCourse().holeCount + step) % GameModeInfo.GetCurrentCourse().holeCount;
				_desiredHole = GameModeInfo.HoleIndex;
				_updateScreen();
			}
		}

		protected void _enableSlideShow(bool enabled)
		{
			if (enabled)
			{
				// An id of -1 means no event is pending, so at most one slide-show event is
				// scheduled at a time.
				if (_slideShowSchId == -1)
				{
					_slideShowSchId = Game.Instance.Engine.RealTimeSchedule.Schedule(2500, new GarageGames.Torque.Sim.ScheduledEventDelegate(_advanceSlideShow));
				}
			}
			else
			{
				if (_slideShowSchId != -1)
				{
					Game.Instance.Engine.RealTimeSchedule.Remove(_slideShowSchId);
					_slideShowSchId = -1;
				}
			}
		}

		/// <summary>
		/// Runs as a one-shot scheduled event and re-arms itself at the end, giving one step every
		/// 2500 ms.
		/// </summary>
		protected void _advanceSlideShow( object sender, GarageGames.Torque.Sim.ScheduledEventArguments args )
		{
			if( GameModeInfo.CourseMode != CourseMode.Single )
			{
				// The slide show covers [startHole, lastHole): 0..8 for front nine, 9..holeCount-1
				// for back nine, 0..holeCount-1 for the full course.
				int lastHole = (GameModeInfo.CourseMode == CourseMode.FrontNine ? 9 : GameModeInfo.GetCurrentCourse().holeCount);
				int startHole = (GameModeInfo.CourseMode == CourseMode.BackNine ? 9 : 0);
				int holeCount = lastHole - startHole;
				// Steps within that range and wraps to its start. Back nine on an 18-hole course:
				// start 9, count 9, so hole 17 becomes (17 + 1 - 9) % 9 + 9 = 9.
				_slideShowHole = ((_slideShowHole + 1 - startHole) % holeCount + startHole);
				_updateDisplay();
			}
			// The id is cleared first so that _enableSlideShow schedules a new event instead of
			// treating the spent one as still pending.
			_slideShowSchId = -1;
			_enableSlideShow(true);
		}

		protected void _updateScreen()
		{
			_updateSettings();
			_updateDisplay();
			_verifyCanPlay();
		}

		protected void _updateSettings()
		{
			// Single is always allowed; front nine needs at least 9 holes, and back nine and full
			// course need at least 18.
			bool back9 = GameModeInfo.GetCurrentCourse().holeCount >= 18;
			bool front9 = GameModeInfo.GetCurrentCourse().holeCount >= 9;
			
			// Setup the enable and disable
			_modeValid = new bool[4];
			_modeValid[(int)CourseMode.Single] = true; //always allow single player
			_modeValid[(int)CourseMode.FrontNine] = front9;
			_modeValid[(int)CourseMode.BackNine] = back9;
			_modeValid[(int)CourseMode.Full] = back9;

			// Check to make sure they have right option chosen
			for (int i = 0; i < 4; i++)
			{
				// Steps the mode to the next number, wrapping after 3, until it is valid. Single
				// is always valid, so four tries always end on a valid mode.
				if (!_modeValid[(int)GameModeInfo.CourseMode])
				{
					GameModeInfo.CourseMode = (CourseMode)(((int)GameModeInfo.CourseMode + 1) % 4);
				}
			}
			// Apply settings
			for (int i = 0; i < 4; i++)
			{
				_settingButton[i].Visible = _modeValid[i];
				_settingText[i].Visible = _modeValid[i];
				// The lock icon appears only on a visible mode whose locked flag is set for this
				// course.
				_settingLocked[i].Visible = (_modeValid[i] && GameModeInfo.GetCurrentCourse().locked[i]);
				bool show = (i == (int)GameModeInfo.CourseMode);
				// When focus is outside the grid, the selected mode shows the hover frame. When
				// focus is inside it, the frame is hidden and the selected mode's text gets a
				// shadow instead.
				bool in_focus = (GetButtonNumber() >= _mbSetting[0] && GetButtonNumber() <= _mbSetting[3]);
				_settingOver[i].Visible = (show && !in_focus);
				_settingText[i].ShadowColor = (show && in_focus ? new Color(0, 0, 0, 112) : new Color(0, 0, 0, 0));
				SetButtonEnabled(_mbSetting[i], _modeValid[i]);
			}
			// Cancels the pending step and makes one step at once, which restarts the 2500 ms
			// timer.
			if (_slideShowSchId != -1)
			{
				Game.Instance.Engine.RealTimeSchedule.Remove(_slideShowSchId);
			}
			// The decrement undoes the step _advanceSlideShow is about to make, so the current
			// hole stays on screen. Back nine at 9 goes to 8, which then steps back to 9.
			_slideShowHole--;
			_advanceSlideShow(null, new GarageGames.Torque.Sim.ScheduledEventArguments());
			bool singlePlayer = (GameModeInfo.CourseMode == CourseMode.Single);
			// The hole arrows and the hole-selection button only work in Single mode; other modes
			// show the slide show.
			_holePrevious.Visible = singlePlayer;
			_holeNext.Visible = singlePlayer;
			SetButtonEnabled(_mbHoleSel, singlePlayer);
		}

		protected void _updateDisplay()
		{
			CourseInformation ci = GameModeInfo.GetCurrentCourse();
			// Clamps both indices to the last hole before indexing ci.holes, for when the course
			// has fewer holes than the last one shown.
			_slideShowHole = Math.Min(GameModeInfo.GetCurrentCourse().holeCount - 1, _slideShowHole);
			GameModeInfo.HoleIndex = Math.Min(GameModeInfo.GetCurrentCourse().holeCount - 1, GameModeInfo.HoleIndex);
			// Single shows the chosen hole; other modes show the slide-show hole.
			int l = (GameModeInfo.CourseMode == CourseMode.Single ? GameModeInfo.HoleIndex : _slideShowHole);
			// File names and the label are one-based: index 0 loads "hole1" and shows "1: "
			// followed by the hole name.
			_previewImage.Bitmap = ci.folder + "\\hole" + (l + 1);
			_holeInfo1.Text = (l + 1) + ": " + ci.holes[l].name;
			// The par text depends on the game mode as well as on the hole.
			_holeInfo2.Text = "Par " + ci.holes[l].GetParString(GameModeInfo.GameMode);
			_courseName.Text = ci.name;
		}

		protected void _verifyCanPlay()
		{
			bool isLocked = false;
			if (GameModeInfo.GetCurrentCourse().locked[(int)GameModeInfo.CourseMode])
			{
				isLocked = true;
			}
			if (GameModeInfo.CourseMode == CourseMode.Single)
			{
				// In Single mode, a hole is also locked when its nine is locked: index 9 and above
				// checks the back-nine flag, lower indices check the front-nine flag.
				bool hasBack9 = (!GameModeInfo.GetCurrentCourse().locked[(int)CourseMode.BackNine]);
				bool hasFront9 = (!GameModeInfo.GetCurrentCourse().locked[(int)CourseMode.FrontNine]);
				if ((!hasBack9 && GameModeInfo.HoleIndex >= 9) ||
					(!hasFront9 && GameModeInfo.HoleIndex < 9))
				{
					isLocked = true;
				}
			}
			_previewLocked.Visible = isLocked;
			// Read by OnSpecialClick to choose between starting setup and the unlock screen.
			_isLocked = isLocked;
			if(isLocked)
			{
				// The locked hint is shown only while its entry is not yet marked used.
				HelpfulHint e = GameData.HelpfulHintList[(int)HintReference.Locked];
				if (!e.wasUsed)
				{
					HelpfulHintDlg.Display(HintReference.Locked, null, null);
				}
			}
		}

		/*************************
		 **  PRIVATE VARIABLES
		 *************************/

		// For holes to be shown in slide show
		private int _slideShowHole;
		/// <summary>
		/// Id of the pending slide-show event, or -1 when none is scheduled.
		/// </summary>
		private int _slideShowSchId;

		/// <summary>
		/// The last hole picked with the arrows and the last mode picked in the grid; they are
		/// applied again when the course changes.
		/// </summary>
		private int _desiredHole;
		private CourseMode _desiredMode;

		/// <summary>
		/// Rebuilt on each _updateSettings, indexed by mode number.
		/// </summary>
		bool[] _modeValid;
		bool _isLocked;

		// Button mappings
		private int _mbHoleSel;
		private int _mbCourseSel;
		/// <summary>
		/// Menu ids of the four mode buttons, in mode order.
		/// </summary>
		private int[] _mbSetting;

		// The preview variables
		private GUIBitmap _previewImage;
		/// <summary>
		/// Overlay shown over the preview when _verifyCanPlay finds the current choice locked.
		/// </summary>
		private GUIBitmap _previewLocked;
		private GUITextShadow _holeInfo1;
		private GUITextShadow _holeInfo2;
		private GUITextShadow _courseName;
		private GUIBitmap _holePrevious;
		private GUIBitmap _holeNext;
		private GUIBitmap _coursePrevious;
		private GUIBitmap _courseNext;
		private GUIBitmap[] _settingButton;
		private GUIBitmap[] _settingOver;
		private GUIBitmap[] _settingLocked;
		private GUITextShadow[] _settingText;
		/// <summary>
		/// The trigger hint icons swap between normal and pressed images in OnSpecialClick.
		/// </summary>
		private GUIBitmap _buttonRt;
		private GUIBitmap _buttonLt;
	}
}
