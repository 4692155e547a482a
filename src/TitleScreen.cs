/*
 * Runs the startup sequence: a fading splash, then a second splash, then the title art with a
 * loading label, after which game loading starts on a background thread. Real-time scheduled
 * callbacks chain the steps: the constructor queues _AdvanceToGG at 2500 ms, which queues
 * _AdvanceToTitle 2500 ms later, which queues _AdvanceToLoad at 200 ms and _ReadyToFinish at 1000
 * ms. A click jumps straight to _AdvanceToTitle. _ReadyToFinish polls until Loaded is true, then
 * calls the game's OnReadyToAdvance.
 */
using System;
using System.Threading;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.RenderManager;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.MathUtil;

namespace NsMinigolf
{
    public class TitleScreen : Menu
    {
        /// <summary>
        /// Set once the title step starts, from a click or the timers; it stops the splash
        /// callbacks from running again.
        /// </summary>
        bool _skipped;

        private GUISplash _splashTM;
        private GUIBitmap _splashGG;
        private GUIBitmap _title;
        private GUIBitmap _loadingBitmap;
        private GUIBitmap _loadingBall;

        /// <summary>
        /// Cleared when loading starts; it becomes true only through the Loaded property, and
        /// _ReadyToFinish keeps polling until it does.
        /// </summary>
        bool _loaded;
        /// <summary>
        /// Set true by _ReadyToFinish once the title has shown for its minimum delay; cleared again
        /// when loading starts.
        /// </summary>
        bool _readyToAdvance;
        public bool Loaded
        {
            get { return _loaded; }
            set { _loaded = value; }
        }
        public bool ReadyToAdvance
        {
            get { return _readyToAdvance; }
            set { _readyToAdvance = value; }
        }

        public TitleScreen()
        {
            
            _autoFocus = true;

            _title = new GUIBitmap();
            _title.Style = new GUIBitmapStyle();
            _title.Bitmap = "data\\ui\\title";
            _title.Visible = true;
                      
            _title.Size = _root.Size;

            _title.HorizSizing = HorizSizing.Width;
            _title.VertSizing = VertSizing.Height;
            _title.Folder = _root;

            _loadingBitmap = new GUIBitmap();
            _loadingBitmap.Style = new GUIBitmapStyle();
            _loadingBitmap.Bitmap = "data\\ui\\title\\loading";
            _loadingBitmap.Visible = false;
            // Position and size are given for an 800x600 layout and scaled to the root size; with
            // a 1280x720 root the factor is (1.6, 1.2), placing the label at (336, 616.8) with
            // size (288, 43.2).
            _loadingBitmap.Position = new Vector2(210,514) * (_root.Size / new Vector2(800, 600));
            _loadingBitmap.Size = new Vector2(180, 36) * (_root.Size / new Vector2(800, 600));
            _loadingBitmap.HorizSizing = HorizSizing.Relative;
            _loadingBitmap.VertSizing = VertSizing.Relative;
            _loadingBitmap.Folder = _title;

            _loadingBall = new GUIBitmap();
            _loadingBall.Style = new GUIBitmapStyle();
            _loadingBall.Bitmap = "data\\ui\\fsBall";
            _loadingBall.Visible = false;
            // Unlike the loading label, these coordinates are not scaled to the root size.
            _loadingBall.Position = new Vector2(338, 518);
            _loadingBall.Size = new Vector2(34, 35);
            _loadingBall.Folder = _title;

            _splashGG = new GUIBitmap();
            _splashGG.Style = new GUIBitmapStyle();
            _splashGG.Bitmap = "data\\ui\\gg";
            _splashGG.Visible = true;                   
            _splashGG.HorizSizing = HorizSizing.Width;
            _splashGG.VertSizing = VertSizing.Height;

            _splashGG.Size = _root.Size;
            _splashGG.Folder = _root;

            _splashTM = new GUISplash();
            GUISplashStyle style = new GUISplashStyle();
            style.FadeInSec = 0.4f;
            // The style asks for a 0.4 s fade in and a 5 s hold, but _AdvanceToGG hides this
            // splash after 2.5 s.
            style.FadeWaitSec = 5.0f;
            style.FadeOutSec = 0.0f;
            style.Bitmap = "data\\ui\\tm";
            style.PreserveAspectRatio = true;            
            _splashTM.Style = style;
            _splashTM.Visible = true;

            _splashTM.HorizSizing = HorizSizing.Width;
            _splashTM.VertSizing = VertSizing.Height;

            _splashTM.Size = _root.Size;
            _splashTM.Folder = _root;

            ToggleMenu();
            
            Game.Instance.Engine.RealTimeSchedule.Schedule(2500, new ScheduledEventDelegate(_AdvanceToGG));

        }

        protected void UpdateProgress(Object obj, ScheduledEventArguments args)
        {
        }

        //handler for any GUI events
        public override void OnClick(int ctrl, bool value)
        {
            //we're done, jump to the next available menu
            _AdvanceToTitle(null, null);
            _skipped = true;
        }

        protected void _AdvanceToGG(Object obj, ScheduledEventArguments args)
        {
            // Returns if the user already skipped or the trademark splash is no longer showing.
            if (_skipped || !_splashTM.Visible)
                return;

            _splashGG.Visible = true;
            _splashTM.Visible = false;

            Game.Instance.Engine.RealTimeSchedule.Schedule(2500, new ScheduledEventDelegate(_AdvanceToTitle));
        }

        protected void _AdvanceToTitle(Object obj, ScheduledEventArguments args)
        {
            // Runs once: after a skip, or once the timers have brought the title up, a later call
            // from the timer scheduled by _AdvanceToGG or from a click returns here. Without this,
            // the title sequence and the loading would start a second time.
            if (_skipped)
                return;
            _skipped = true;

            _title.Visible = true;
            _splashGG.Visible = false;
            _splashTM.Visible = false;
            _loadingBitmap.Visible = true;


            
            // Loading begins 200 ms after the title appears, while _ReadyToFinish first checks at
            // 1000 ms, so the title shows for at least one second.
            Game.Instance.Engine.RealTimeSchedule.Schedule(200, new ScheduledEventDelegate(_AdvanceToLoad));
            Game.Instance.Engine.RealTimeSchedule.Schedule(1000, new ScheduledEventDelegate(_ReadyToFinish));
        }

        protected void _AdvanceToLoad(Object obj, ScheduledEventArguments args)
        {
            _loadingBitmap.Visible = true;
            // Both flags are reset before the thread starts, so a Loaded value set earlier does
            // not count.
            _readyToAdvance = false;
            _loaded = false;
            Thread LoadThread = new Thread(() =>
            {
                // Pins the loader to hardware thread 5, an Xbox 360 call in XNA.
                Thread.CurrentThread.SetProcessorAffinity(5);
                Game.Instance.OnBeginLoad();
                LoadThread = null;
            });
            LoadThread.Name = "Master Loading Thread";
            LoadThread.Priority = ThreadPriority.Highest;
            LoadThread.Start();
        }

        protected void _ReadyToFinish(Object obj, ScheduledEventArguments args)
        {
            _readyToAdvance = true;

            // Advances only once the delay has passed and loading has finished; otherwise it
            // checks again in 500 ms, e.g. if loading ends 1.7 s after the title step, the checks
            // at 1.0 s and 1.5 s reschedule and the one at 2.0 s advances.
            if (_loaded == true)
            {
                Game.Instance.OnReadyToAdvance();
            }
            else
            {
                Game.Instance.Engine.RealTimeSchedule.Schedule(500, new ScheduledEventDelegate(_ReadyToFinish));
            }
        }
        
    }

}
