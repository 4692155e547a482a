/*
 * Drives a trigger whose push direction sweeps in yaw and pitch each tick, drawing a cone shape
 * that turns with it. Registration builds the cone and joins the tick list; ProcessTick recomputes
 * both angles, stores the rotation matrix and copies the rotation onto the cone; _Trigger turns a
 * forward vector by that stored matrix into a thrust.
 */
using System;

using GarageGames.Torque.Sim;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.T3D;
using GarageGames.Torque.MathUtil;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Quat = Microsoft.Xna.Framework.Quaternion;
using Vec3 = Microsoft.Xna.Framework.Vector3;
using Vec4 = Microsoft.Xna.Framework.Vector4;

namespace NsMinigolf
{
    class SuperBoostComponent : TriggerComponent, ITickObject
    {
        protected float _yawStartAngle = 0;
        public float YawStartAngle
        {
            get { return _yawStartAngle; }
            set { _yawStartAngle = value; }
        }

        protected float _yawEndAngle = 0;
        public float YawEndAngle
        {
            get { return _yawEndAngle; }
            set { _yawEndAngle = value; }
        }

        protected float _yawTime = 0;
        public float YawTime
        {
            get { return _yawTime; }
            set { _yawTime = value; }
        }

        protected float _pitchStartAngle = 0;
        public float PitchStartAngle
        {
            get { return _pitchStartAngle; }
            set { _pitchStartAngle = value; }
        }

        protected float _pitchEndAngle = 0;
        public float PitchEndAngle
        {
            get { return _pitchEndAngle; }
            set { _pitchEndAngle = value; }
        }

        protected float _pitchTime = 0;
        public float PitchTime
        {
            get { return _pitchTime; }
            set { _pitchTime = value; }
        }

        protected float _pushForce = 0;
        public float PushForce
        {
            get { return _pushForce; }
            set { _pushForce = value; }
        }

        /// <summary>
        /// Created in _OnRegister and set to null on unregister; ProcessTick uses it, so ticks must
        /// only run while registered.
        /// </summary>
        protected TorqueObject _effectCone;
        /// <summary>
        /// Signed sweep progress: negative values measure back from the end angle, positive forward
        /// from the start; it starts at 0, so the first sweep runs negative.
        /// </summary>
        protected float _yawProgress;
        protected float _currentYaw;
        protected float _pitchProgress;
        protected float _currentPitch;
        /// <summary>
        /// Latest rotation, kept so _Trigger pushes along the same direction the cone shows.
        /// </summary>
        protected Matrix _currentMatrix;

        public override void ProcessTick(Move m, float deltaTime)
        {
            base.ProcessTick(m, deltaTime);

            _currentYaw = _CalculateAngle(deltaTime, _yawStartAngle, _yawEndAngle, _yawTime, ref _yawProgress);
            _currentPitch = _CalculateAngle(deltaTime, _pitchStartAngle, _pitchEndAngle, _pitchTime, ref _pitchProgress);

            Quat pitch = Quat.CreateFromAxisAngle(new Vec3(1, 0, 0), _currentPitch * MathHelper.Pi / 180);
            // Yaw turns about Z, negated and offset by 90 degrees, so a yaw of 0 becomes a -90
            // degree turn; degrees become radians by Pi/180, and Concatenate applies pitch before
            // yaw.
            Quat yaw = Quat.CreateFromAxisAngle(new Vec3(0, 0, 1), -(_currentYaw + 90) * MathHelper.Pi / 180);
            Quat rotate = Quat.Concatenate(pitch, yaw);
            _currentMatrix = Matrix.CreateFromQuaternion(rotate);
            _effectCone.Components.FindComponent<T3DSceneComponent>().Rotation = rotate;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
            {
                return false;
            }

            _effectCone = new TorqueObject();
            _effectCone.Name = "Cone_" + _sceneGroup.Name;

            T3DSceneComponent coneScene = new T3DSceneComponent();
            coneScene.SceneGroup = "Cone_" + _sceneGroup.Name;
            coneScene.Position = _sceneGroup.Position;
            coneScene.Visible = true;
            _effectCone.Components.AddComponent(coneScene);

            T3DTSRenderComponent tsrc = new T3DTSRenderComponent();
            tsrc.ShapeName = "data\\shapes\\holo\\holoboostcone.dts";
            tsrc.SceneGroupName = "Cone_" + _sceneGroup.Name;
            _effectCone.Components.AddComponent(tsrc);

            // A failed cone registration fails the whole registration before the tick callback is
            // added.
            if (!Game.Instance.RegisterCleanup(_effectCone))
            {
                return false;
            }

            // Register to process tick
            ProcessList.Instance.AddTickCallback(Owner, this);
            return true;
        }

        protected override void _OnUnregister()
        {
            if (_effectCone != null)
            {
                TorqueObjectDatabase.Instance.Unregister(_effectCone);
            }
            _effectCone = null;
            ProcessList.Instance.RemoveObject(Owner);
            base._OnUnregister();
        }

        /// <summary>
        ///  Angle Utilities
        /// </summary>
        protected float _CalculateAngle(float deltaTime, float start, float end, float sweepTime, ref float progress)
        {
            if (sweepTime == 0)
            {
                return start;
            }

            // Equal start and end means a full turn of 360 degrees per sweepTime, with no reversal
            // because the fold below is skipped.
            float difference = start == end ? 360 : end - start;
            float direction = progress > 0 ? 1 : -1;
            progress += direction * deltaTime / sweepTime;
            // If start != end and progress has gone too far
            if (start != end && Math.Abs(progress) > 1)
            {
                // Folding the overshoot flips sign and direction: with start 0, end 90, sweepTime
                // 2 and steps of 0.5, progress runs -0.25 to -1 giving 67.5, 45, 22.5, 0, then
                // -1.25 folds to 0.25 giving 22.5, and the angle swings back toward 90.
                progress = -progress + direction;
            }
            return (progress >= 0 ? start : end) + progress * difference;
        }
        /// End Angle Utilities

        protected override void _Trigger(System.Reflection.MethodInfo method, TorqueObject ball)
        {
            if (method != null)
            {
                Vec3 forward = new Vec3(0, 1, 0);
                // Forward is +Y rotated by the tick's stored matrix, so the push follows the
                // cone's last drawn orientation.
                Vec3 direction = MatrixUtil.MatMulV(ref forward, ref _currentMatrix);

                Vec3 thrust = _pushForce * direction;

                // The target method is invoked by reflection with this component, the ball and the
                // thrust, so its parameters must accept those three values in that order.
                method.Invoke(_target, new object[] { this, ball, thrust });
            }
        }
    }
}
