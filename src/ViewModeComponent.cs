using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T3D;
using Microsoft.Xna.Framework;

namespace NsMinigolf
{
    /// <summary>
    /// The camera controller of a hole: every tick it moves the object of the level camera for the
    /// current view. The flyby flies from high above the cup down to behind the start point; the
    /// overview looks down on the hole from above; the putt view sits behind the current ball
    /// along its aim; the rolling view follows the ball; fixed views stand at the hole's
    /// FixedPositions and watch the ball; the cup view watches the cup. The flyby and the overview
    /// end with A, the flyby also by itself: at the start of a hole the first turn begins, in play
    /// the ball leaves its camera mode. Under the pause menu the flyby's time stands and A is the
    /// menu's. The audio listener stands where the camera is.
    /// </summary>
    public class ViewModeComponent : TorqueComponent, ITickObject
    {
        /// <summary>
        /// Camera offsets from the ball by CameraDistanceIndex: distance behind, to the side and
        /// above.
        /// </summary>
        private static CameraPosition[] sDistances = new CameraPosition[] {
            new CameraPosition(2.0f, 0.0f, 0.6f),
            new CameraPosition(3.5f, 0.0f, 1.2f),
            new CameraPosition(5.5f, 0.0f, 2.0f),
            new CameraPosition(8.0f, 0.0f, 3.5f) };
        protected static float sFlybyTime = 5.0f;
        protected static float sFlybyHeight = 12.0f;
        protected static float sOverviewHeight = 20.0f;
        protected static Vector3 sCupViewOffset = new Vector3(0.0f, -2.5f, 1.5f);

        protected static ViewModeComponent _instance;

        protected CameraViewMode _viewMode = CameraViewMode.PuttViewMode;
        protected int _distanceIndex = 1;
        protected int _golfBall;
        protected float _flybyTime;
        protected bool _cupView;
        protected int _fixedIndex;
        protected HashSet<int> _primed = new HashSet<int>();
        protected T3DSceneComponent _start;
        protected T3DSceneComponent _cup;
        protected List<Vector3> _fixedPositions = new List<Vector3>();

        /// <summary>
        /// The hole's camera controller, or null when no hole is loaded.
        /// </summary>
        public static ViewModeComponent Find()
        {
            return _instance;
        }

        public CameraViewMode ViewMode
        {
            get { return _viewMode; }
        }

        /// <summary>
        /// The zoom of the putt and rolling views, kept within the distances there are.
        /// </summary>
        public int CameraDistanceIndex
        {
            get { return _distanceIndex; }
            set { _distanceIndex = Math.Max(0, Math.Min(sDistances.Length - 1, value)); }
        }

        /// <summary>
        /// World positions of the hole's fixed cameras, by the index that camera triggers name.
        /// </summary>
        public List<Vector3> FixedPositions
        {
            get { return _fixedPositions; }
            set { _fixedPositions = value; }
        }

        public void SetViewMode(CameraViewMode mode)
        {
            _viewMode = mode;
            _cupView = false;
            _flybyTime = 0.0f;
        }

        public void SetCupView()
        {
            _cupView = true;
        }

        /// <summary>
        /// The ball the views follow, by its index in GameManager's ball list.
        /// </summary>
        public void SetGolfBall(int ball)
        {
            _golfBall = ball;
        }

        public void PrimeView(int view, bool primed)
        {
            if (primed)
                _primed.Add(view);
            else
                _primed.Remove(view);
        }

        public bool IsPrimed(int view)
        {
            return _primed.Contains(view);
        }

        /// <summary>
        /// Holding switches to the fixed view when it is primed; letting go leaves it for the
        /// rolling view if it is showing.
        /// </summary>
        public void SetFixedView(int view, bool hold)
        {
            if (!hold || IsPrimed(view))
                ForceFixedView(view, hold);
        }

        /// <summary>
        /// As SetFixedView, whether or not the view is primed.
        /// </summary>
        public void ForceFixedView(int view, bool hold)
        {
            if (hold && view >= 0 && view < _fixedPositions.Count)
            {
                _fixedIndex = view;
                SetViewMode(CameraViewMode.FixedViewMode);
            }
            else if (!hold && _viewMode == CameraViewMode.FixedViewMode && _fixedIndex == view)
            {
                SetViewMode(CameraViewMode.RollingViewMode);
            }
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            _instance = this;
            ProcessList.Instance.AddTickCallback(owner, this);
            return true;
        }

        protected override void _OnUnregister()
        {
            if (_instance == this)
                _instance = null;
            base._OnUnregister();
        }

        public void ProcessTick(Move move, float dt)
        {
            T3DCameraComponent camera = Game.Instance.LevelCamera;
            if (camera == null || GameManager.Instance == null)
                return;
            T3DSceneComponent cameraScene = camera.Owner.Components.FindComponent<T3DSceneComponent>();
            _start = _start ?? _FindScene("StartPoint");
            _cup = _cup ?? _FindScene("CupFlag");
            Vector3 start = _start != null ? _start.Position : Vector3.Zero;
            Vector3 cup = _cup != null ? _cup.Position : Vector3.Zero;
            Vector3 up = -Game.Instance.GravityDirection;
            TorqueObject ball = _GetBall();
            Vector3 ballPosition = ball != null ? ball.Components.FindComponent<SpherePhysicsComponent>().Position : start;
            CameraPosition distance = sDistances[_distanceIndex];

            bool fire;
            float moveX;
            float moveY;
            GameManager.Instance.GetMove(dt, out fire, out moveX, out moveY);
            if (InGameMenu.Instance != null)
            {
                dt = 0.0f;
                fire = false;
            }

            Vector3 eye;
            Vector3 target = ballPosition;
            switch (_viewMode)
            {
                case CameraViewMode.FlybyViewMode:
                    {
                        // Eases from above the cup to the putt view's place behind the start point.
                        _flybyTime += dt;
                        float t = MathHelper.SmoothStep(0.0f, 1.0f, Math.Min(1.0f, _flybyTime / sFlybyTime));
                        Vector3 behind = start + Vector3.Normalize(_Flat(start - cup, up)) * distance.forward + up * distance.up;
                        eye = Vector3.Lerp(cup + up * sFlybyHeight, behind, t);
                        target = Vector3.Lerp(cup, start, t);
                        if (fire || _flybyTime >= sFlybyTime)
                            _EndCameraView(ball);
                    }
                    break;
                case CameraViewMode.OverviewMode:
                    {
                        target = (start + cup) * 0.5f;
                        eye = target + up * sOverviewHeight - Vector3.Normalize(_Flat(cup - start, up));
                        if (fire)
                            _EndCameraView(ball);
                    }
                    break;
                case CameraViewMode.FixedViewMode:
                    eye = _fixedPositions[_fixedIndex];
                    break;
                case CameraViewMode.PuttViewMode:
                    {
                        // Behind the ball along its aim, raised by the aim's pitch.
                        BallModeComponent bm = ball != null ? ball.Components.FindComponent<BallModeComponent>() : null;
                        float yaw = bm != null ? bm.AimX : 0.0f;
                        float pitch = bm != null ? bm.AimY : 0.0f;
                        Vector3 aim = Matrix.CreateFromYawPitchRoll(0.0f, 0.0f, yaw).Up;
                        eye = ballPosition - aim * distance.forward * (float)Math.Cos(pitch)
                            + up * (distance.up + distance.forward * (float)Math.Sin(pitch));
                    }
                    break;
                default:
                    {
                        // Trails the ball along its heading.
                        Vector3 heading = ball != null ? ball.Components.FindComponent<SpherePhysicsComponent>().Forward() : Vector3.UnitY;
                        eye = ballPosition - Vector3.Normalize(_Flat(heading, up)) * distance.forward + up * distance.up;
                    }
                    break;
            }

            if (_cupView)
            {
                eye = cup + sCupViewOffset;
                target = cup;
            }

            Matrix aimed = MatrixUtil.CreateAimedTransform(Vector3.Zero, target - eye);
            cameraScene.Position = eye;
            cameraScene.Rotation = Quaternion.CreateFromRotationMatrix(aimed);
            Game.Instance.Listener.Position = eye;
            Game.Instance.Listener.Forward = aimed.Up;
            Game.Instance.Listener.Up = aimed.Backward;
        }

        public void InterpolateTick(float k)
        {
        }

        /// <summary>
        /// Leaves the flyby or the overview: before the first turn the turn begins, in play the
        /// current ball leaves its camera mode and the putt view comes back.
        /// </summary>
        protected void _EndCameraView(TorqueObject ball)
        {
            SetViewMode(CameraViewMode.PuttViewMode);
            if (ball == null)
                GameManager.Instance.OnEndFlyby();
            else
                ball.Components.FindComponent<BallModeComponent>().EndCameraMode();
        }

        protected TorqueObject _GetBall()
        {
            List<TorqueObject> balls = GameManager.Instance.GolfBallList;
            if (balls == null || _golfBall >= balls.Count || !GameManager.Instance.BallListCreated)
                return null;
            return balls[_golfBall];
        }

        protected static T3DSceneComponent _FindScene(string name)
        {
            TorqueObject obj = TorqueObjectDatabase.Instance.FindObject<TorqueObject>(name);
            return obj != null ? obj.Components.FindComponent<T3DSceneComponent>() : null;
        }

        /// <summary>
        /// The vector without its part along up, or the world's forward when nothing is left.
        /// </summary>
        protected static Vector3 _Flat(Vector3 v, Vector3 up)
        {
            v -= up * Vector3.Dot(v, up);
            return v.LengthSquared() > 0.0001f ? v : Vector3.UnitY;
        }
    }
}
