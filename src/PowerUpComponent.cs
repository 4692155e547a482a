/*
 * Runs timed power-ups on a ball object. Trigger applies the immediate physics change, plays a
 * sound, spawns a particle emitter and stores a PowerUpInstance with a countdown in a slot for its
 * PowerUpType. Each tick, ProcessTick counts the timers down, keeps the emitters on the ball, ends
 * expired powers through _StopPower and applies the ongoing SuperGrow and SuperStop effects.
 * _OnRegister resolves the scene group and joins the tick list, and _PostRegister finds the
 * SpherePhysicsComponent that all of this drives.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.T3D;
using GarageGames.Torque.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

// This is the component for manipulating the Super Powers
namespace NsMinigolf
{
    /// <summary>
    /// Runtime record of one power-up that is active or still has its emitter alive: its type, the
    /// seconds left, and the scene and particle components spawned for it.
    /// </summary>
    public class PowerUpInstance
    {
        public PowerUpType Type = PowerUpType.SuperJump;
        /// <summary>
        /// Seconds remaining. ProcessTick counts it down, and 0 or less means the power is no
        /// longer active.
        /// </summary>
        public float Timer = 0.0f;

        // Visual Effects
        public T3DSceneComponent ParticleScene = null;
        public T3DParticleEffectComponent ParticleEffect = null;

        // Construct
        public PowerUpInstance(PowerUpType type,
            T3DSceneComponent particleScene,
            T3DParticleEffectComponent particleEffect
            )
        {
            Type = type;
            Timer = 0;
            ParticleScene = particleScene;
            ParticleEffect = particleEffect;
        }
    }

    /// <summary>
    /// One slot per PowerUpType in _powerUpList, so each type can be active only once at a time.
    /// The timing and sound tables are indexed by (int)PowerUpType, so their entries must follow
    /// the enum's order.
    /// </summary>
    class PowerUpComponent : TorqueComponent, ITickObject
    {
        // How long each power up should last
        protected static float[] sPowerUpTime = new float[]
        {
            0.5f, 0.5f, 0.5f, 5.0f
        };

        // What sound name each power up uses
        protected static string[] sPowerUpSound = new string[]
        {
            "Do Super Jump",
            "Do Super Boost",
            "Do Super Stop",
            "Do Super Grow"
        };

        // Defined Scene Group
        protected string _sceneGroupName;
        /// <summary>
        /// A null assignment is stored as an empty string, so the getter never returns null.
        /// </summary>
        public string SceneGroupName
        {
            set
            {
                if (value == null)
                    _sceneGroupName = string.Empty;
                else
                    _sceneGroupName = value;
            }
            get { return _sceneGroupName; }
        }
        /// <summary>
        /// Set in _OnRegister from the scene component named by SceneGroupName; SuperGrow scales
        /// it.
        /// </summary>
        protected T3DSceneComponent _sceneGroup;
        /// <summary>
        /// Found in _PostRegister; Trigger and ProcessTick read and change its position, velocity,
        /// spin and radius.
        /// </summary>
        protected SpherePhysicsComponent _physComponent;

        // The current Power Up
        protected PowerUpInstance[] _powerUpList = new PowerUpInstance[(int)PowerUpType.Count];

        // Handle Component Copy Interface
        public override void CopyTo(TorqueComponent dstComponent_)
        {
            // Copies only SceneGroupName. The copy resolves its own components when it registers,
            // and it starts with its own empty slot array.
            base.CopyTo(dstComponent_);
            PowerUpComponent dstComponent = (PowerUpComponent)(dstComponent_);
            dstComponent.SceneGroupName = this.SceneGroupName;
        }

        // Tick Simulation ------------------------------------------------
        public void ProcessTick(Move move, float timeStep)
        {
            // Go through all of the powers, updating them.
            for (int ndx = 0; ndx < (int)PowerUpType.Count; ndx++)
            {
                if (_powerUpList[ndx] != null)
                {
                    // Update the timer
                    if (_powerUpList[ndx].Timer > 0.0f)
                    {
                        // The countdown runs only while the timer is positive, so a timer already
                        // at 0, such as after SuperStop ends itself, is not stopped a second time.
                        _powerUpList[ndx].Timer -= timeStep;
                        // _StopPower runs once, on the tick the timer reaches zero or below.
                        if (_powerUpList[ndx].Timer <= 0.0f)
                            _StopPower(ndx);
                    }

                    // Update any visuals
                    if (_powerUpList[ndx].ParticleScene != null &&
                        _powerUpList[ndx].ParticleScene.Owner != null &&
                        _powerUpList[ndx].ParticleScene.Owner.IsRegistered)
                    {
                        // While the emitter object is still registered, it follows the ball and
                        // its emitters take on the ball's velocity, even after the timer has run
                        // out.
                        _powerUpList[ndx].ParticleScene.Position = _physComponent.Position;
                        foreach(T3DParticleEmitter p in _powerUpList[ndx].ParticleEffect.Emitters)
                        {
                            p.Velocity = _physComponent.Velocity;
                        }
                    }
                    else if (_powerUpList[ndx].Timer <= 0.0f)
                    {
                        // The slot is freed only when the timer is done and the emitter is gone or
                        // unregistered. Until then the instance stays, but _IsPowerActive reports
                        // it as inactive.
                        _powerUpList[ndx] = null;
                    }
                }
            }

            // Apply Any Power Ups
            if (_IsPowerActive((int)PowerUpType.SuperGrow))
            {
                // Called on every tick for as long as SuperGrow is active.
                _physComponent.ResetRest();
            }
            if (_IsPowerActive((int)PowerUpType.SuperStop))
            {
                // A squared speed below 0.01 means a speed below 0.1. The ball is then halted,
                // spin included, and the power ends by zeroing its timer without calling
                // _StopPower.
                if (_physComponent.Velocity.LengthSquared() < 0.01f)
                {
                    _physComponent.Velocity = new Vector3(0, 0, 0);
                    _physComponent.Omega = new Vector3(0, 0, 0);
                    _powerUpList[(int)PowerUpType.SuperStop].Timer = 0;
                }
                else
                {
                    // Otherwise speed drops by 15% per tick. From speed 1.0 it falls below 0.1
                    // after 15 ticks, since 0.85^15 is about 0.087, provided the timer has not run
                    // out first.
                    _physComponent.Velocity *= 0.85f;
                }
            }
        }
        /// <summary>
        /// Required by ITickObject; nothing here is interpolated between ticks.
        /// </summary>
        public void InterpolateTick(float pct)
        {
        }

        // Trigger a powerup
        public bool Trigger(PowerUpType type, Vector3? pushForce)
        {
            // Returns false without restarting or extending a power that is already running.
            // SuperStop has no case in the switch below; its effect comes only from ProcessTick.
            if (_IsPowerActive((int)type))
                return false;

            // Initialize our Power Up
            switch (type)
            {
                // Apply an impulse in the opposite direction of gravity
                case PowerUpType.SuperJump:
                    _physComponent.ApplyImpulse(-2.18f * Game.Instance.GravityDirection);
                    break;

                case PowerUpType.SuperBoost:
                    // Zeroing the velocity first means the ball then moves along pushForce alone.
                    // pushForce must have a value here, because casting an empty Vector3? throws
                    // InvalidOperationException.
                    _physComponent.Velocity = new Vector3(0.0f, 0.0f, 0.0f);
                    _physComponent.ApplyImpulse((Vector3)pushForce);
                    break;

                // Increase the size of the sphere
                case PowerUpType.SuperGrow:
                    // Raises the centre along +Z by three times the current radius before the
                    // radius becomes four times the default. With the current radius at the
                    // default r, the centre goes from r to 4r above the contact point, so the
                    // enlarged sphere still sits on the same surface.
                    _physComponent.Position += new Vector3(0.0f, 0.0f, 3.0f * _physComponent.Radius);
                    _physComponent.Radius = (float)SpherePhysicsComponent.DefaultRadius * 4;
                    _sceneGroup.Scale = new Vector3(4, 4, 4);
                    _sceneGroup.DirtyObjectBox = true;
                    break;
            }

            // Play the power up sound
            Game.Instance.Play3DSound(
                PowerUpComponent.sPowerUpSound[(int)type],
                _physComponent.Position,
                new Vector3(0.0f, 0.0f, 0.0f));

            // Build an Emitter and save a reference to it
            TorqueObject emitterNode = ParticleHelper.BuildEmitterNode(
                _physComponent.Position,
                Quaternion.Identity,
                ParticleHelper.CreatePowerUps(type)
                );
            // The emitter node's scene and particle components are kept in the new instance so
            // ProcessTick can move them with the ball. Any earlier, expired instance in this slot
            // is replaced.
            T3DSceneComponent scene = emitterNode.Components.FindComponent<T3DSceneComponent>();
            T3DParticleEffectComponent effect = emitterNode.Components.FindComponent<T3DParticleEffectComponent>();
            _powerUpList[(int)type] = new PowerUpInstance(type, scene, effect);

            // Activate the power
            _powerUpList[(int)type].Timer = PowerUpComponent.sPowerUpTime[(int)type];
            return true;
        }


        // Called when this component has been fully registered into
        // the engine, by the owner object and other components.
        protected override bool _OnRegister(TorqueObject owner)
        {
            // The scene group and the tick callback are set up here, and the physics component is
            // looked up later in _PostRegister; Trigger and ProcessTick rely on both.
            if (!base._OnRegister(owner))
                return false;

            // Locate our target csene group
            TorqueInterfaceWrap<T3DSceneComponent> component =
                 base.Owner.Components.GetInterface<TorqueInterfaceWrap<T3DSceneComponent>>(
                "sceneComponent", _sceneGroupName);

            // Save off the scene group
            _sceneGroup = component.Wrap;

            // Register into the tick
            ProcessList.Instance.AddTickCallback(base.Owner, this);

            return true;
        }

        // Called after _OnRegister
        protected override void _PostRegister()
        {
            base._PostRegister();

            // Locate the physics component
            _physComponent = base.Owner.Components.FindComponent<SpherePhysicsComponent>();
        }

        // Handle stopping a power
        protected void _StopPower(int index)
        {
            // Zeroing the timer makes _IsPowerActive return false; the instance stays in its slot
            // until ProcessTick frees it.
            _powerUpList[index].Timer = 0.0f;

            // Need to reset some values if grow is finished
            if (index == (int)PowerUpType.SuperGrow)
            {
                // Boom Effect
                ParticleHelper.BuildEmitterNode(
                _physComponent.Position,
                Quaternion.Identity,
                ParticleHelper.CreatePowerUps(PowerUpType.SuperGrow)
                );

                // Boom sound
                Game.Instance.Play3DSound(
                        PowerUpComponent.sPowerUpSound[(int)PowerUpType.SuperGrow],
                        _physComponent.Position,
                        new Vector3(0.0f, 0.0f, 0.0f));

                // Restores the default radius and unit scale after a second burst of particles and
                // the same sound used at the start; the ball's position is not lowered back.
                _physComponent.Radius = (float)SpherePhysicsComponent.DefaultRadius;
                _sceneGroup.Scale = new Vector3(1, 1, 1);
                _sceneGroup.DirtyObjectBox = true;
            }
        }

        // Check a power
        protected bool _IsPowerActive(int index)
        {
            // Active means the slot holds an instance whose timer is still above zero.
            return (_powerUpList[index] != null && _powerUpList[index].Timer > 0.0f);
        }
    }
}
