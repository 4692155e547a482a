/*
 * HelpfulHint holds the content and placement of one hint card: its image, title and text,
 * orientation, and either a placement style or a manual position. HelpfulHintDlg marks a hint as
 * used and disposes the in-game menu if one is open. It picks a position in an 800x600 reference
 * space, scales it to the current root size and pulls it back inside an area inset by 9% on every
 * side. It then builds a vertical or a horizontal panel over a full-screen grey background. Any
 * click or back input disposes the dialog and then invokes the optional close method by
 * reflection.
 */
using System.Reflection;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.GUI;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using Microsoft.Xna.Framework.Graphics;

namespace NsMinigolf
{
  public class HelpfulHint
  {
    /// <summary>
    /// Center, LeftTop and RightBottom are 0, 1 and 2, which the dialog uses as the column into its
    /// predefined position table; Manual makes the dialog use the position field instead.
    /// </summary>
    public enum Style { Center, LeftTop, RightBottom, Manual };
    /// <summary>
    /// Vertical (0) or Horizontal (1) selects the row of the position table and which of the two
    /// panel layouts is built.
    /// </summary>
    public enum Orientation { Vertical, Horizontal };
    
    public string bitmap;
    public Orientation orient;
    public Style style;
    public Vector2 position;
    public string title;
    public string text;
    /// <summary>
    /// Only the third constructor sets this; the other two leave it at 0.
    /// </summary>
    public float delay;
    /// <summary>
    /// Set to true by both Display and the dialog constructor whenever the hint is shown.
    /// </summary>
    public bool wasUsed;

    public HelpfulHint(string bitmap_, Orientation orient_, Style style_, string title_, string text_)
    {
      bitmap = bitmap_;
      orient = orient_;
      style  = style_;
      title  = title_;
      text   = text_;
      wasUsed = false;
    }

    /// <summary>
    /// Forces Style.Manual so the dialog takes position_ as given, in 800x600 reference units,
    /// rather than looking it up.
    /// </summary>
    public HelpfulHint(string bitmap_, Orientation orient_, Vector2 position_, string title_, string text_)
    {
      bitmap = bitmap_;
      orient = orient_;
      style = Style.Manual;
      position = position_;
      title = title_;
      text = text_;
      wasUsed = false;
    }

    public HelpfulHint(float delay_, string bitmap_, Orientation orient_, Style style_, string title_, string text_)
    {
      delay = delay_;
      bitmap = bitmap_;
      orient = orient_;
      style  = style_;
      title = title_;
      text = text_;
      wasUsed = false;
    }
  }

  #region HELPFUL HINT DIALOGS
  public class HelpfulHintDlg : Menu
  {
    /// <summary>
    /// Target object and method invoked after closing; the method is invoked with no arguments, and
    /// nothing is invoked unless both are non-null.
    /// </summary>
    public object _callObject;
    public MethodInfo _onClose;

    /// <summary>
    /// Indexed as orient * 3 + style, so entries 0-2 are Vertical Center/LeftTop/RightBottom and
    /// 3-5 are Horizontal; e.g. Horizontal RightBottom is 1 * 3 + 2 = 5, giving (110, 300), in
    /// 800x600 units.
    /// </summary>
    static Vector2[] _predefinedPositions =
    { new Vector2(250.0f, 110.0f), 
      new Vector2(72.0f, 110.0f), 
      new Vector2(446.0f, 110.0f),
      new Vector2(110.0f, 155.0f),
      new Vector2(110.0f, 56.0f),
      new Vector2(110.0f, 300.0f)};

    #region Static Methods
    /// <summary>
    /// The new dialog is not stored here; its constructor builds the controls and calls ToggleMenu
    /// itself.
    /// </summary>
    public static void Display(ref HelpfulHint hint, object callObject, MethodInfo onClose)
    {
      hint.wasUsed = true;
      new HelpfulHintDlg(hint, callObject, onClose);
    }

    public static void Display(HintReference hint, object callObject, MethodInfo onClose)
    {
      // The HintReference value is cast straight to a list index, so enum values must line up with
      // the order of GameData.HelpfulHintList.
      Display(ref GameData.HelpfulHintList[(int)hint], callObject, onClose);
    }
    #endregion

    #region Constructors
    public HelpfulHintDlg(HelpfulHint hint, object callObject, MethodInfo onClose)
    {
      _autoFocus = true;

      // don't allow to show hints while ingame menu is visible
      if (InGameMenu.Instance != null)
      {
        InGameMenu.Instance.Dispose();
      }

      _callObject = callObject;
      _onClose = onClose;

      hint.wasUsed = true;

      //
      // calculate position, convert into local resolution
      //

      Vector2 position = new Vector2 ( hint.position.X, hint.position.Y );
      if (hint.style != HelpfulHint.Style.Manual)
      {
        int index = (int)hint.orient * 3 + (int)hint.style;
        position = _predefinedPositions[index];
      }
      // convert to local
      position = position * _root.Size / new Vector2(800.0f, 600.0f);
      
      // calc non ui free area
      int offsetX = (int)(_root.Size.X * 0.09f);
      // Inset of 9% per side; on 800x600 this is 72 and 54, giving an area from (72, 54) to (728,
      // 546).
      int offsetY = (int)(_root.Size.Y * 0.09f);
      Rectangle uiArea = new Rectangle(offsetX, 
                                       offsetY, 
                                       (int)_root.Size.X - 2 * offsetX, 
                                       (int)_root.Size.Y - 2 * offsetY);

      //
      // create folders and controls
      //
      {
        // SizeToBitmap is off so every control keeps the size given here rather than its image's
        // size.
        GUIBitmapStyle bitmap = new GUIBitmapStyle { SizeToBitmap = false };
       
        // Its size is replaced by the root size after all children are built.
        GUIBitmap background = new GUIBitmap {
          Style = bitmap,
          Bitmap = "data\\ui\\grey",
          Visible = true,
          Position = new Vector2(0f, 0f),
          Size = new Vector2(800f, 600f),
          HorizSizing = HorizSizing.Center,
          VertSizing = VertSizing.Center
        };

        // folder with bitmap, title, text items for specified hint
        if (hint.orient == HelpfulHint.Orientation.Vertical)
        {
          //
          // correct position
          //
          if (position.Y < uiArea.Top || position.Y + 460.0f > uiArea.Bottom)
          {
            // A 460-high panel that doesn't fit is centred vertically; on 800x600 the area centre
            // is 300, so Y = 110 gives 110 + 460 = 570 > 546 and becomes 70. Panel sizes are not
            // scaled, only the position.
            position.Y = uiArea.Center.Y - 230;
          }
          // Horizontally the 300-wide panel is clamped to the nearer edge rather than centred.
          if (position.X < uiArea.Left)
          {
            position.X = uiArea.Left;
          }
          else if (position.X + 300.0f > uiArea.Right)
          {
            position.X = uiArea.Right - 300;
          }

          GUIBitmap hintPanel = new GUIBitmap {
            Style = bitmap,
            Bitmap = "data\\ui\\helpfulHints\\helpfulHintsGui",
            Visible = true,
            Position = position,
            Size = new Vector2(300f, 460f),
            Folder = background
          };

          // Child positions are relative to hintPanel, not to the screen.
          GUITextShadow hintTitle = new GUITextShadow { 
            Style = UIHelper.CreateTextStyle("Joint by Pizzadude", 28, new Color(255, 255, 0), TextAlignment.JustifyCenter),
            Visible = true,
            Text = hint.title, 
            Position = new Vector2(4f, 4f), 
            Size = new Vector2(298f, 30f),
            Folder = hintPanel
          };

          GUIBitmap hintBitmap = new GUIBitmap { 
            Style = bitmap,
            Bitmap = hint.bitmap,
            Visible = true,
            Position = new Vector2(18f, 38f),
            Size = new Vector2(258f, 193f),
            Folder = hintPanel
          };

          GUIMLText hintText = new GUIMLText { 
            Style = UIHelper.CreateMLTextStyle("Arial Bold", 16, new Color(255,255,255)),
            Visible = true,
            Position = new Vector2(17f, 249f), 
            Size = new Vector2(262f, 170f) 
          };
          // Text goes through UIHelper.SetText before the control is attached to the panel.
          UIHelper.SetText(hintText, hint.text);
          hintText.Folder = hintPanel;

          GUIBitmap continueBitmap = new GUIBitmap { 
            Style = bitmap,
            Bitmap = "data\\ui\\helpfulHints\\clickToContinue",
            Visible = true,
            Position = new Vector2(30f, 421f),
            Size = new Vector2(235f, 32f),
            Folder = hintPanel
          };
        }
        else
        {
          //
          // correct position
          //
          if (position.Y < uiArea.Top)
          {
            // In this layout Y is clamped to the nearer edge against the 290 panel height, while X
            // is centred instead.
            position.Y = uiArea.Top;
          }
          else if (position.Y + 290.0f > uiArea.Bottom)
          {
            position.Y = uiArea.Bottom - 290;
          }
          if (position.X < uiArea.Left || position.X + 580.0f > uiArea.Right)
          {
            // Centres the 580-wide panel; on 800x600, X = 110 gives 110 + 580 = 690 ≤ 728, so it
            // stays.
            position.X = uiArea.Center.X - 290;
          }

          GUIBitmap hintPanel = new GUIBitmap {
            Style = bitmap,
            Bitmap = "data\\ui\\helpfulHints\\helpfulHints2Gui",
            Visible = true,
            Position = position,
            Size = new Vector2(580f, 290f),
            Folder = background
          };

          GUIBitmap hintBitmap = new GUIBitmap { 
            Style = bitmap,
            Bitmap = hint.bitmap,
            Visible = true,
            Position = new Vector2(25f, 30f), 
            Size = new Vector2(258f, 193f),
            Folder = hintPanel
          };

          GUITextShadow hintTitle = new GUITextShadow { 
            Style = UIHelper.CreateTextStyle("Joint by Pizzadude", 28, new Color(255, 255, 0), TextAlignment.JustifyCenter),
            Visible = true,
            Text = hint.title, 
            Position = new Vector2(280f, 4f), 
            Size = new Vector2(298f, 30f),
            Folder = hintPanel
          };

          GUIMLText hintText = new GUIMLText { 
            Style = UIHelper.CreateMLTextStyle("Arial Bold", 16, new Color(255,255,255)),
            Visible = true,
            Position = new Vector2(300f, 41f), 
            Size = new Vector2(262f, 235f) 
          };
          UIHelper.SetText(hintText, hint.text);
          hintText.Folder = hintPanel;

          GUIBitmap continueBitmap = new GUIBitmap { 
            Style = bitmap,
            Bitmap = "data\\ui\\helpfulHints\\clickToContinue",
            Visible = true,
            Position = new Vector2(34f, 244f),
            Size = new Vector2(235f, 32f),
            Folder = hintPanel
          };
        }

        // The finished tree is attached to _root last, then stretched to fill it.
        background.Folder = _root;
        background.Size   = _root.Size;
      }

      // Called only once the whole control tree is built and attached.
      ToggleMenu();

      Game.Instance.Play2DSound("Helpful Hint");
    }
    #endregion
    #region Public Methods
    /// <summary>
    /// Disposes the dialog first, then runs the close method.
    /// </summary>
    public void CloseHintDlg()
    {
      Dispose();
      if(_callObject != null && _onClose != null)
      {
        _onClose.Invoke(_callObject, null);
      }
    }
    #endregion
    #region Callbacks, Overrides
    /// <summary>
    /// Ignores which control and which value, so the first click event of any kind closes the hint.
    /// </summary>
    public override void OnClick(int ctrl, bool value)
    {
      CloseHintDlg();
    }

    public override void OnBackClick(bool value)
    {
      CloseHintDlg();
    }

    /// <summary>
    /// Left empty, so move input does nothing while the hint is shown.
    /// </summary>
    public override void OnMove(int x, int y, bool value)
    {
    }
    #endregion
  }
  #endregion
}
