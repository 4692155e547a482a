/*
 * Runs one shared clock for every registered PathComponent in two phases per tick. PrePathManager
 * and PostPathManager register tick callbacks with ProcessList and forward each tick to the
 * current PathManager.Instance: the pre phase recomputes elapsed time from the process clock and
 * asks every path to calculate its next state, and the post phase advances them all. SetTime
 * shifts the start time and, if called outside a tick, runs both phases at once using the last
 * tick length. Edits to the path list from another thread wait until the post phase has finished.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GarageGames.Torque.XNA;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;

namespace NsMinigolf
{
    /// <summary>
    /// Tick hook for the pre phase; it holds no state of its own.
    /// </summary>
    public class PrePathManager : TorqueObject, ITickObject, IDisposable
    {
        public PrePathManager()
            : base()
        {
            ProcessList.Instance.AddTickCallback(this, this, 0f);
        }

        public void Dispose()
        {
            // Removing it from ProcessList stops further forwarding; PathManager.Dispose calls
            // this.
            ProcessList.Instance.RemoveObject(this);
        }

        public void ProcessTick(Move move, float timeStep)
        {
            if (PathManager.Instance != null)
                PathManager.Instance.PreProcessTick(timeStep);
        }

        /// <summary>
        /// Empty: paths move only on whole ticks.
        /// </summary>
        public void InterpolateTick(float pct)
        {
        }
    }

    /// <summary>
    /// Tick hook for the post phase, built the same way as PrePathManager.
    /// </summary>
    public class PostPathManager : TorqueObject, ITickObject, IDisposable
    {
        public PostPathManager()
            : base()
        {
            ProcessList.Instance.AddTickCallback(this, this, 1f);
        }

        public void Dispose()
        {
            ProcessList.Instance.RemoveObject(this);
        }

        public void ProcessTick(Move move, float timeStep)
        {
            if (PathManager.Instance != null)
                PathManager.Instance.PostProcessTick(timeStep);
        }

        public void InterpolateTick(float pct)
        {
        }
    }

    /// <summary>
    /// Single shared clock for all paths. Constructing one replaces Instance, and Dispose clears
    /// it while it is still this one.
    /// </summary>
    public class PathManager : TorqueObject, IDisposable
    {
        protected bool _isPreTick = true;

        static protected PathManager _manager = null;
        protected List<PathComponent> _pathedList;
        /// <summary>
        /// _time is seconds elapsed since _startTime and is recomputed on every pre phase;
        /// _startTime is in seconds on the ProcessList clock.
        /// </summary>
        protected double _time;
        protected double _startTime;
        protected bool _disposed;
        /// <summary>
        /// _ticking is true from the start of the pre phase until the end of the post phase, and
        /// _tickThread records which thread set it.
        /// </summary>
        protected bool _ticking;
        protected Thread _tickThread;
        /// <summary>
        /// Set by SetTime so that the next post phase reruns the pre phase first.
        /// </summary>
        protected bool _adjusted;
        /// <summary>
        /// The last time step is kept so that an out-of-tick SetTime can replay both phases with
        /// it.
        /// </summary>
        protected float _lastTick;
        protected PrePathManager _prePath;
        protected PostPathManager _postPath;

        static public PathManager Instance
        {
            get
            {
                return _manager;
            }
        }

        public List<PathComponent> PathComponentList
        {
            get
            {
                return _pathedList;
            }
        }

        public double Time
        {
            get
            {
                return _time;
            }
            set
            {
                // Does not write _time directly: it shifts _startTime, and _time takes the new
                // value when the pre phase recomputes it.
                SetTime(value);
            }
        }

        public TorqueObject PreProcessManager
        {
            get
            {
                return _prePath;
            }
        }

        public TorqueObject PostProcessManager
        {
            get
            {
                return _postPath;
            }
        }

        public PathManager()
            : base()
        {
            _manager = this;
            _pathedList = new List<PathComponent>();
            _time = 0.0;
            _disposed = false;
            // The two phase objects are created here and disposed together with the manager.
            _prePath = new PrePathManager();
            _postPath = new PostPathManager();
        }

        public void ResetTime()
        {
            // Start time becomes now, so elapsed time restarts from zero; _time is also zeroed so
            // it reads 0 before the next pre phase.
            _startTime = ProcessList.Instance.CurrentTimeMS / 1000.0f;
            _time = 0.0;
        }

        public void SetTime(double time)
        {
            // Back-dates the start: at a clock of 12.0 s, SetTime(5.0) gives a _startTime of 7.0,
            // so the next pre phase computes _time as 12.0 - 7.0 = 5.0 plus any time that has
            // passed since.
            _startTime = (ProcessList.Instance.CurrentTimeMS / 1000.0) - time;
            _adjusted = true;
            // Outside a tick the phases run now so paths jump at once; during a tick, the pending
            // post phase sees _adjusted and recalculates.
            if (!_ticking)
                PostProcessTick(_lastTick);
        }

        public void Dispose()
        {
            _disposed = true;
            ProcessList.Instance.RemoveObject(this);
            _prePath.Dispose();
            _postPath.Dispose();
            // Clearing Instance turns both phase callbacks into no-ops. A newer manager keeps it.
            if (_manager == this)
                _manager = null;
            _pathedList.Clear();
        }

        public void PreProcessTick(float timeStep)
        {
            _lastTick = timeStep;
            // Elapsed time comes from the absolute clock minus the start rather than a sum of time
            // steps, so it cannot drift from the clock.
            _time = (ProcessList.Instance.CurrentTimeMS / 1000.0) - _startTime;

            _ticking = true;
            _tickThread = Thread.CurrentThread;

            // Every path calculates for this tick before any of them advances in the post phase.
            foreach (PathComponent p in _pathedList)
                p.CalculateNext(timeStep);
        }

        public void PostProcessTick(float timeStep)
        {
            // After SetTime, time is recomputed and paths recalculate so that the advance uses the
            // adjusted time; on the out-of-tick path this also sets _ticking.
            if (_adjusted)
                PreProcessTick(timeStep);

            foreach (PathComponent p in _pathedList)
                p.AdvanceToNext();

            // Clearing these ends the tick and releases any thread waiting in AddPathObject or
            // ResetPathList.
            _ticking = false;
            _adjusted = false;
        }

        public void AddPathObject(PathComponent path)
        {
            // Another thread (a loader) waits until the post phase clears _ticking, so the list
            // never changes between calculate and advance or while either phase is enumerating
            // it. The ticking thread itself cannot wait for its own post phase.
            while (_ticking && _tickThread != Thread.CurrentThread)
                Thread.Sleep(5);
            _pathedList.Add(path);
        }

        public void ResetPathList()
        {
            // Same wait as in AddPathObject, so a clear cannot land between the two phases.
            while (_ticking && _tickThread != Thread.CurrentThread)
                Thread.Sleep(5);
            _pathedList.Clear();
        }

        public void UnpauseAll()
        {
            foreach (PathComponent p in _pathedList)
                p.SetPaused(false);
        }
    } /* PathManager */
} /* NsMinigolf */
