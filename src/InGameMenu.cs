/*
 * InGameMenu builds a panel inside a centred 800x600 container with four image tiles (fly-by,
 * overview, zoom out, zoom in) and Exit and Continue buttons. Each selectable item is a hidden
 * highlight bitmap registered through AddButton together with a handler found by name through
 * reflection. Handlers act only when their value is false. The static Instance refers to the menu
 * while it is visible and is cleared when it is hidden, which also resumes the game;
 * HelpfulHintDlg checks Instance to dispose an open menu.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Sim;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NsMinigolf
{
  public class InGameMenu: Menu
  {
    #region Singleton
    /// <summary>
    /// Written only by SetVisible: this while shown, null once hidden.
    /// </summary>
    protected static InGameMenu _instance;
    public static InGameMenu Instance { get { return _instance; } }
    #endregion

    public InGameMenu()
    {
      _autoFocus = true;

      // Non-focusable so the container itself can't take focus from the menu items.
      GUIStyle       hidden             = new GUIStyle      { Focusable = false };
      // Unlike the hint dialog, bitmaps here size themselves to their images.
      GUIBitmapStyle bitmap             = new GUIBitmapStyle{ SizeToBitmap = true };
      GUIButtonStyle activeButtonStyle  = new GUIButtonStyle{ FontType = "data\\fonts\\Engravers MT 20" };

      activeButtonStyle.TextColor [CustomColor.ColorBase] = new Color(255, 250, 200);
      activeButtonStyle.Alignment = TextAlignment.JustifyCenter;

      GUIControl menuContainer = new GUIControl
      {
        Style = hidden,
        Size = new Vector2(800f, 600f),
        Visible = true,
        HorizSizing = HorizSizing.Center,
        VertSizing = VertSizing.Center
      };

      // Relative sizing lets the panel scale with the container once the container is resized to
      // the root.
      GUIBitmap panel = new GUIBitmap { Style = bitmap,
        Bitmap = "data\\ui\\panel-half-half-quad",
        Visible = true,
        Position = new Vector2(239f, 145f),
        Size = new Vector2(323f, 310f),
        HorizSizing = HorizSizing.Relative,
        VertSizing = VertSizing.Relative,
        Folder = menuContainer
      };

      GUIBitmap flybyBitmap = new GUIBitmap { Style = bitmap,
        Bitmap = "data\\ui\\inGameMenu\\flyby_n",
        Visible = true,
        Position = new Vector2(1f, 17f),
        Size = new Vector2(160f, 126f),
        Folder = panel
      };

      // Highlight bitmaps start hidden; these, not the visible tiles, are what AddButton
      // registers.
      GUIBitmap flybyHilite = new GUIBitmap { Style = bitmap,
        Bitmap = "data\\ui\\inGameMenu\\hiliteUL",
        Visible = false,
        Position = new Vector2(0f, 17f),
        Size = new Vector2(161f, 126f),
        Folder = panel
      };

      GUIBitmap overviewBitmap = new GUIBitmap { Style = bitmap,
        Bitmap = "data\\ui\\inGameMenu\\overview_n",
        Visible = true,
        Position = new Vector2(162f, 17f),
        Size = new Vector2(160f, 126f),
        Folder = panel
      };

      GUIBitmap overviewHilite = new GUIBitmap { Style = bitmap,
        Bitmap = "data\\ui\\inGameMenu\\hiliteUR",
        Visible = false,
        Position = new Vector2(162f, 17f),
        Size = new Vector2(160f, 126f),
        Folder = panel
      };

      GUIBitmap zoomOutBitmap = new GUIBitmap { Style = bitmap,
        Bitmap = "data\\ui\\inGameMenu\\zoomOut_n",
        Visible = true,
        Position = new Vector2(1f, 144f),
        Size = new Vector2(160f, 126f),
        Folder = panel
      };

      GUIBitmap zoomOutHilite = new GUIBitmap { Style = bitmap,
        Bitmap = "data\\ui\\hiliteRed",
        Visible = false,
        Position = new Vector2(1f, 144f),
        Size = new Vector2(160f, 126f),
        Folder = panel
      };

      GUIBitmap zoomInBitmap = new GUIBitmap { Style = bitmap,
        Bitmap = "data\\ui\\inGameMenu\\zoomIn_n",
        Visible = true,
        Position = new Vector2(162f, 144f),
        Size = new Vector2(160f, 126f),
        Folder = panel
      };

      GUIBitmap zoomInHilite = new GUIBitmap { Style = bitmap,
        Bitmap = "data\\ui\\hiliteRed",
        Visible = false,
        Position = new Vector2(162f, 144f),
        Size = new Vector2(160f, 126f),
        Folder = panel
      };

      // The Exit and Continue GUIButtons only show text; selection goes through the matching
      // highlight bitmaps registered below.
      GUIButton exitButton = new GUIButton { Style = activeButtonStyle,
        Visible = true,
        ButtonText = "Exit",
        Position = new Vector2(4f, 275f),
        Size = new Vector2(120f, 30f),
        Folder = panel
      };

      GUIBitmap exitHilite = new GUIBitmap { Style = bitmap,
        Bitmap = "data\\ui\\hiliteRed",
        Visible = false,
        Position = new Vector2(4f, 275f),
        Size = new Vector2(120f, 30f),
        Folder = panel
      };

      GUIButton continueButton = new GUIButton { Style = activeButtonStyle,
        Visible = true,
        ButtonText = "Continue",
        Position = new Vector2(200f, 275f),
        Size = new Vector2(120f, 30f),
        Folder = panel
      };

      GUIBitmap continueHilite = new GUIBitmap { Style = bitmap,
        Bitmap = "data\\ui\\hiliteRed",
        Visible = false,
        Position = new Vector2(200f, 275f),
        Size = new Vector2(120f, 30f),
        Folder = panel
      };

      // Attached to _root before taking its size, as in the hint dialog.
      menuContainer.Folder = _root;      
      menuContainer.Size   = _root.Size;

      // GetMethod looks handlers up by name, so renaming a handler leaves a null method here;
      // Continue reuses OnBackClick, so the Continue item and back input act the same.
      AddButton(new MenuButton(flybyHilite, GetType().GetMethod("OnClickFlyby"), null));
      AddButton(new MenuButton(overviewHilite, GetType().GetMethod("OnClickOverview"), null));
      AddButton(new MenuButton(zoomOutHilite, GetType().GetMethod("OnClickZoomOut"), null));
      AddButton(new MenuButton(zoomInHilite, GetType().GetMethod("OnClickZoomIn"), null));
      AddButton(new MenuButton(continueHilite, GetType().GetMethod("OnBackClick"), null));
      AddButton(new MenuButton(exitHilite, GetType().GetMethod("OnClickQuit"), null));

      ToggleMenu();
    }

    /// <summary>
    /// Closes the menu before switching the camera to fly-by.
    /// </summary>
    public void OnClickFlyby(bool value)
    {
      if (!value)
      {
        ToggleMenu();
        _SetViewMode(CameraViewMode.FlybyViewMode);
      }
    }

    public void OnClickOverview(bool value)
    {
      if (!value)
      {
        ToggleMenu();
        _SetViewMode(CameraViewMode.OverviewMode);
      }
    }

    public void OnClickZoomOut(bool value)
    {
      if (!value)
      {
        // Zoom out adds 1 to the camera distance index and zoom in subtracts 1; the menu stays
        // open for repeated steps.
        _ZoomInOut(1);
      }
    }

    public void OnClickZoomIn(bool value)
    {
      if (!value)
      {
        _ZoomInOut(-1);
      }
    }

    public override void OnBackClick(bool value)
    {
      if (!value)
      {
        ToggleMenu();
        GameManager.Instance.ResumeGame();
      }
    }

    public void OnClickQuit(bool value)
    {
      if (!value)
      {
        ToggleMenu();
        // Ends the current hole before ending the course.
        Game.Instance.EndHole();
        Game.Instance.EndCourse();
      }
    }

    public override void SetVisible(bool visible)
    {
      base.SetVisible(visible);

      _instance = (visible) ? this : null;
      
      if(!visible)
      {
        // Every hide, whatever triggered it, resumes the game.
        GameManager.Instance.ResumeGame();
      }
    }

    protected void _SetViewMode(CameraViewMode mode)
    {
      // Without a view mode component the camera is left as is, but the current ball is still
      // notified.
      ViewModeComponent viewModeComp = ViewModeComponent.Find();
      if (viewModeComp != null)
        viewModeComp.SetViewMode(mode);

      TorqueObject ball = GameManager.Instance.GetCurrentBall();
      if ((ball != null))
      {
        BallModeComponent ballMode = ball.Components.FindComponent<BallModeComponent>();
        ballMode.OnCameraMode();
      }
    }

    protected void _ZoomInOut(int step)
    {
      ViewModeComponent viewModeComp = ViewModeComponent.Find();
      // The index moves by one step per click, e.g. 2 becomes 3 on zoom out; any limit is up to
      // the property itself.
      if (viewModeComp != null)
        viewModeComp.CameraDistanceIndex = viewModeComp.CameraDistanceIndex + step;
    }
  }
}
