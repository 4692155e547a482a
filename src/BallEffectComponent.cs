using System;
using System.Linq;

using GarageGames.Torque.T3D;
using GarageGames.Torque.Core;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Materials;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Util;

namespace NsMinigolf
{
    /// <summary>
    /// This component creates and manages the effect of a ball while in motion.  This may include
    /// skid marks, scuffs, trails, sparks, and so forth.
    /// </summary>
    class BallEffectComponent : TorqueComponent, ITickObject
    {
        /// <summary>
        /// The minimum speed a ball must exceed before it leaves a trail.
        /// </summary>
        protected static float sMinTrailSpeed = 6.0f;

        /// <summary>
        /// The name of either a registered or file-system scene group to build the effect from.
        /// </summary>
        public string SceneGroupName
        {
            get { return _sceneGroupName; }
            set 
            {
                // Null is stored as an empty string, so readers of SceneGroupName never get null.
                if ( value == null )
                {
                    _sceneGroupName = String.Empty;
                    return;
                }
                _sceneGroupName = value;
            }
        }

        /// <summary>
        /// The T3DSceneComponent that represents the scene group of the effect.
        /// </summary>
        public T3DSceneComponent SceneGroup { get { return _sceneGroup; } }

        /// <summary>
        /// ITickObject interface method
        /// </summary>
        /// <param name="m">The move occuring at the current tick</param>
        /// <param name="deltaTime">The change in time from last tick</param>
        public void ProcessTick( Move m, float deltaTime )
        {
            // The trail and skid emitters are updated separately each tick, so each one switches
            // on and off on its own test.
            _ProcessTrailEmitter( deltaTime );
            _ProcessSkidEmitter( deltaTime );
        }


        /// <summary>
        /// ITickObject interface method
        /// </summary>
        /// <param name="per">The percent difference(0 to 1) of the current tick to the next</param>
        public void InterpolateTick( float per )
        {
        }

        /// <summary>
        /// Searches for necessary components and begins running.
        /// </summary>
        /// <param name="owner">The owner of this component</param>
        /// <returns>Success if the component found the necessary sibling components</returns>
        protected override bool _OnRegister( TorqueObject owner )
        {
            if ( !base._OnRegister( owner ) )
                return false;

            _sceneObject = Owner;
            _sceneGroup = Owner.Components.FindComponent<T3DSceneComponent>();

            _physComponent = Owner.Components.FindComponent<SpherePhysicsComponent>();
            _modeComponent = Owner.Components.FindComponent<BallModeComponent>();
            // Registration fails without the physics or particle components, because every tick
            // reads position and velocity from physics. A missing BallModeComponent or
            // T3DSceneComponent is allowed.
            if ( _physComponent == null )
                return false;

            _particleComponent = Owner.Components.FindComponent<T3DParticleEffectComponent>();
            if ( _particleComponent == null )
                return false;

            // Tick callbacks start only once registration succeeds, so ProcessTick can assume
            // _physComponent is not null.
            ProcessList.Instance.AddTickCallback( Owner, this );
            return true;
        }

        /// <summary>
        /// Performs setup or cleanup for the currently active emitter.
        /// </summary>
        /// <param name="node">The emitter node.</param>
        /// <param name="emitter">The emitter itself.  This may be null if the emitter has not
        ///     yet been created.</param>
        /// <param name="active">True if the emitter should be activated, false otherwise.</param>
        /// <returns>False if the emitter has not yet been created.</returns>
        protected bool _HandleEmitter( ref TorqueObject node, ref T3DParticleEmitter emitter, bool active )
        {
            // Returns false only when the emitter should be active but has not been built yet. The
            // caller takes that as the signal to create it.
            if ( !active )
            {
                // We turn set the LifetimeMS to one and then reset the emitter to
                // ensure that all particles have been destroyed before the emitter is
                // destroyed.
                // We explicitly set emitter to null so that it may never be returned to
                // service again.
                if ( emitter != null )
                {
                    emitter.ParticleEmitterData.LifetimeMS = 1;
                    emitter.Reset( false );
                    node = null;
                    emitter = null;
                }
            }
            else
            {
                if ( emitter == null )
                    return false;
                // A LifetimeMS of 0 keeps an active emitter running. The shutdown path sets it to
                // 1 instead.
                emitter.ParticleEmitterData.LifetimeMS = 0;
            }
            return true;
        }

        /// <summary>
        /// Builds the node for an emitter
        /// </summary>
        /// <param name="setEmitter">Outputs the referenced emitter.</param>
        /// <param name="emitter">The emitter to build the node from.</param>
        /// <returns>The node containing the emitter component</returns>
        protected TorqueObject _CreateEmitterNode( ref T3DParticleEmitter setEmitter, T3DParticleEmitter emitter )
        {
            setEmitter = emitter;
            return ParticleHelper.BuildEmitterNode( _physComponent.Position, 
                Quaternion.Identity, new T3DParticleEmitter[] { emitter } );
        }

        /// <summary>
        /// Processes the trail emitter when the ball is rolling.  This positions the emitter and,
        /// if not built already, builds the emitter itself.
        /// </summary>
        /// <param name="time">The time difference from last call</param>
        protected void _ProcessTrailEmitter( float time )
        {
            float speed = _physComponent.Velocity.Length();
            bool active = speed > sMinTrailSpeed;

            if ( !_HandleEmitter( ref _trailNode, ref _trailEmitter, active ) )
                _trailNode = _CreateEmitterNode( ref _trailEmitter, ParticleHelper.CreateGbTrailEmitter() );

            if ( _trailEmitter != null )
            {
                // Dividing by 1 when the speed is 0 avoids NaN. The trail is inactive at that
                // speed anyway, because it needs speed > sMinTrailSpeed.
                Vector3 normVel = _physComponent.Velocity / (speed == 0 ? 1.0f : speed);
                // Puts the trail half a radius behind the ball, along the direction it is moving.
                _trailNode.Components.FindComponent<T3DSceneComponent>().Position = _physComponent.Position - normVel * _physComponent.Radius * 0.5f;

                // Some magic numbers, some magic numbers.
                float eject_time = 3.0f;
                // Near the threshold, the ejection period grows as 3 * 6 / (speed - 6). For
                // example, at speed 7 it is 18 ms, and at speed 12 or more it stays at 3 ms. The
                // emitter is only live above 6, so the divisor stays positive.
                if ( speed < 2.0f * sMinTrailSpeed )
                    eject_time *= sMinTrailSpeed / (speed - sMinTrailSpeed);
                _trailEmitter.ParticleEmitterData.EjectionPeriodMS = (int)eject_time;
            }
        }

        /// <summary>
        /// Processes the skid emitter according to slip (how fast is the ball spinning or how fast
        /// is the ball travelling).  This positions and initializes any emitters necessary.
        /// </summary>
        /// <param name="time">The time since the last call</param>
        protected void _ProcessSkidEmitter( float time )
        {
            // Skid effects need both sliding (slip > 1) and fast spin (omega > 80). Rolling slowly
            // or sliding without spin gives no dust or sparks.
            bool active = _physComponent.SlipMagnitude > 1.0f && _physComponent.Omega.Length() > 80.0f;
            bool feather = false;

            if( !_HandleEmitter( ref _skidNode1, ref _skidEmitter1, active ) )
                _skidNode1 = _CreateEmitterNode( ref _skidEmitter1, ParticleHelper.CreateSkidDustEmitter( feather ) );

            // While feather is false, the sparks emitter follows the same active flag as the dust.
            if ( !_HandleEmitter( ref _skidNode2, ref _skidEmitter2, active && !feather ) )
                _skidNode2 = _CreateEmitterNode( ref _skidEmitter2, ParticleHelper.CreateSkidSparksEmitter() );

            if ( _skidNode1 != null )
            {
                _skidNode1.Components.FindComponent<T3DSceneComponent>().Position = _physComponent.Position;
            }
            if ( _skidNode2 != null )
            {
                _skidNode2.Components.FindComponent<T3DSceneComponent>().Position = _physComponent.Position;
                // The sparks are aimed opposite to the velocity, so they spray out behind the
                // ball.
                _skidNode2.Components.FindComponent<T3DSceneComponent>().Rotation =
                    ParticleHelper.CalcAxisQuaternion( -_physComponent.Velocity );
            }
        }

        protected string _sceneGroupName;
        protected T3DParticleEffectComponent _particleComponent;
        protected SpherePhysicsComponent _physComponent;
        protected BallModeComponent _modeComponent;

        protected TorqueObject _trailNode;
        protected T3DParticleEmitter _trailEmitter;

        protected TorqueObject _skidNode1;
        protected T3DParticleEmitter _skidEmitter1;

        protected TorqueObject _skidNode2;
        protected T3DParticleEmitter _skidEmitter2;

        protected T3DSceneComponent _sceneGroup;
        protected TorqueObject _sceneObject;
    }
}
