/*
 * Builds each of the game's particle effects as new Torque X T3DParticleEmitter objects, each
 * holding its own T3DParticleEmitterData for emission and T3DParticleData for the particles, all
 * filled from literal values. Dispatchers (CreateSuperPowerEffects, CreatePowerUps and
 * CreateCupBlockerExplosionEmitters) map a game enum, or the current hole's style, to one or more
 * of these factories. BuildEmitterNode then wraps the emitters in a TorqueObject at a given
 * position and rotation, and CalcAxisQuaternion can supply a rotation that points an effect along
 * a direction. Nothing is cached between calls, so each call hands back fresh instances. In every
 * factory the Colors, Sizes and Times arrays have the same length, and Times runs from 0 to 1.
 */
using System;

using GarageGames.Torque.T3D;

namespace NsMinigolf
{
    /// <summary>
    /// Every member is static and the class keeps no fields, so its methods can be called in any
    /// order and from any caller without setup.
    /// </summary>
    public class ParticleHelper
    {
        /// <summary>
        /// Slow, long-running steam wisp. The emitter's 1000000 ms lifetime is about 1000 seconds,
        /// and it ejects one puff every 400 ms with 100 ms of variance, so puffs come roughly every
        /// 300 to 500 ms.
        /// </summary>
        public static T3DParticleEmitter CreateLavaSteamEmitter()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;
            emitterData.LifetimeMS = 1000000;
            emitterData.EjectionPeriodMS = 400;
            emitterData.PeriodVarianceMS = 100;
            // An ejection speed of 0.01 with 0.005 of variance barely pushes particles out. Their
            // drift therefore comes mostly from the negative gravity coefficient set below.
            emitterData.EjectionVelocity = 0.01f;
            emitterData.VelocityVariance = 0.005f;

            // Theta between 80 and 90 degrees keeps ejection in a narrow band almost perpendicular
            // to the emitter axis, rather than in a cone around it.
            emitterData.ThetaMin = 80.0f;
            emitterData.ThetaMax = 90.0f;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\smoke";
            particleData.DragCoefficient = 0;
            particleData.WindCoefficient = 0.0f;
            // A negative gravity coefficient reverses gravity for these particles, so the steam
            // rises instead of falling.
            particleData.GravityCoefficient = -0.015f;
            particleData.InheritedVelFactor = 0.0f;
            // A 2400 ms life with 1600 ms of variance gives lifetimes of about 800 to 4000 ms, so
            // puffs overlap unevenly.
            particleData.LifeTimeMS = 2400;
            particleData.LifeTimeVarianceMS = 1600;
            particleData.UseInvAlpha = false;

            particleData.SpinRandomMin = -90.0f;
            particleData.SpinRandomMax = 90.0f;

            // Each Vector4 is red, green, blue and alpha. The grey puff brightens from 0.1 to 0.6
            // but never goes above alpha 0.1, then fades to 0 at the last key.
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0.1f, 0.1f, 0.1f, 0.1f),
                new Microsoft.Xna.Framework.Vector4(0.6f, 0.6f, 0.6f, 0.1f),
                new Microsoft.Xna.Framework.Vector4(0.6f, 0.6f, 0.6f, 0.0f)
            };

            particleData.Sizes = new float[]
            {
                0.2f,
                0.4f,
                0.6f
            };

            // Times gives the fractions of a particle's life at which the Colors and Sizes entries
            // with the same index apply. For a 2400 ms particle, the middle key at 0.5 is reached
            // after 1200 ms, when the particle is size 0.4 and grey 0.6.
            particleData.Times = new float[]
            {
                0.0f,
                0.5f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// Short, dense burst. The emitter runs for 250 ms and ejects every 5 ms with no period
        /// variance, which is about 50 ejections, each at speed 3 with up to 2 of variance.
        /// </summary>
        public static T3DParticleEmitter CreateLavaMistSplashEmitter()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;
            emitterData.LifetimeMS = 250;
            emitterData.EjectionPeriodMS = 5;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 3.0f;
            emitterData.VelocityVariance = 2.0f;

            // ThetaMin and ThetaMax are both 5, so every particle leaves at the same 5-degree
            // tilt. Only phi varies, across a full 360 degrees, which makes a ring-shaped spray.
            emitterData.ThetaMin = 5.0f;
            emitterData.ThetaMax = 5.0f;

            emitterData.PhiReferenceVel = 0.0f;
            emitterData.PhiVariance = 360.0f;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\smoke";
            // A drag of 2 slows the fast ejection quickly. The small negative gravity then lets
            // the slowed mist drift upward.
            particleData.DragCoefficient = 2.0f;
            particleData.WindCoefficient = 0.0f;
            particleData.GravityCoefficient = -0.05f;
            particleData.InheritedVelFactor = 0.0f;
            particleData.LifeTimeMS = 400;
            particleData.LifeTimeVarianceMS = 100;
            particleData.UseInvAlpha = false;

            particleData.SpinRandomMin = -90.0f;
            // Spin is drawn from -90 to 500, an uneven range that favours one direction of
            // rotation.
            particleData.SpinRandomMax = 500.0f;

            // The orange colour stays fixed while alpha falls from 1 through 0.5 to 0 across the
            // three keys.
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(1.0f, 0.2f, 0.0f, 1.0f),
                new Microsoft.Xna.Framework.Vector4(1.0f, 0.2f, 0.0f, 0.5f),
                new Microsoft.Xna.Framework.Vector4(1.0f, 0.2f, 0.0f, 0.0f)
            };

            particleData.Sizes = new float[]
            {
                0.5f,
                0.8f,
                0.8f
            };

            particleData.Times = new float[]
            {
                0.0f,
                0.5f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// Brief splash burst. A 100 ms emitter lifetime with a 1 ms ejection period gives about
        /// 100 ejections, spread between 40 and 60 degrees of theta and all the way round in phi.
        /// </summary>
        public static T3DParticleEmitter CreateLavaSplashEmitter()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;
            emitterData.LifetimeMS = 100;
            emitterData.EjectionPeriodMS = 1;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 1.0f;
            emitterData.VelocityVariance = 1.0f;

            emitterData.ThetaMin = 40.0f;
            emitterData.ThetaMax = 60.0f;

            emitterData.PhiReferenceVel = 0.0f;
            emitterData.PhiVariance = 360.0f;

            // OrientParticles is set here and on several other spark and splash emitters. Emitters
            // that leave it out keep the T3DParticleEmitterData default.
            emitterData.OrientParticles = true;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            // Uses the splash material, unlike the steam and mist lava emitters, which both use
            // smoke.
            particleData.MaterialName = "data\\particles\\splash";
            particleData.DragCoefficient = 1.0f;
            particleData.WindCoefficient = 0.0f;
            // Positive gravity 0.2 with drag 1 makes these droplets fall back, unlike the rising
            // steam and mist. The inherited factor 0.2 gives each droplet a fifth of the emitter's
            // own motion.
            particleData.GravityCoefficient = 0.2f;
            particleData.InheritedVelFactor = 0.2f;
            particleData.LifeTimeMS = 600;
            // Zero lifetime variance means every droplet lives exactly 600 ms.
            particleData.LifeTimeVarianceMS = 0;
            particleData.UseInvAlpha = true;

            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(1.0f, 0.2f, 0.0f, 1.0f),
                new Microsoft.Xna.Framework.Vector4(1.0f, 0.2f, 0.0f, 0.5f),
                new Microsoft.Xna.Framework.Vector4(1.0f, 0.2f, 0.0f, 0.0f)
            };

            // All three sizes are 0.1, so droplets keep a constant size and only their alpha
            // changes over the keys.
            particleData.Sizes = new float[]
            {
                0.1f,
                0.1f,
                0.1f
            };

            particleData.Times = new float[]
            {
                0.0f,
                0.5f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// Star burst. A 250 ms emitter life at one ejection every 80 ms gives about three
        /// ejections, fanned over theta 0 to 80 and a full circle of phi.
        /// </summary>
        public static T3DParticleEmitter CreateGbBounceEmitter()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;
            emitterData.EjectionPeriodMS = 80;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 3.0f;
            emitterData.VelocityVariance = 0.25f;

            emitterData.ThetaMin = 0.0f;
            emitterData.ThetaMax = 80.0f;

            emitterData.PhiReferenceVel = 0.0f;
            emitterData.PhiVariance = 360.0f;
            emitterData.LifetimeMS = 250;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\star";
            particleData.DragCoefficient = 1.0f;
            particleData.WindCoefficient = 0.0f;
            particleData.GravityCoefficient = 0.0f;
            particleData.InheritedVelFactor = 0.0f;
            // With gravity 0, the stars' motion is shaped only by drag 1 and the -2
            // ConstantAccleration.
            particleData.ConstantAccleration = -2.0f;
            particleData.LifeTimeMS = 500;
            particleData.LifeTimeVarianceMS = 100;
            particleData.UseInvAlpha = true;

            // SpinSpeed 90 is a base spin, and the random range of -90 to 90 adds to it, so each
            // star spins at somewhere from 0 to 180.
            particleData.SpinSpeed = 90.0f;
            particleData.SpinRandomMin = -90.0f;
            particleData.SpinRandomMax = 90.0f;

            // The colour moves from red at time 0 to yellow at 0.75 while alpha stays at 1. Only
            // alpha then falls to 0 in the last quarter, which is the final 125 ms of a 500 ms
            // life.
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0.9f, 0.0f, 0.0f, 1.0f),
                new Microsoft.Xna.Framework.Vector4(0.9f, 0.9f, 0.0f, 1.0f),
                new Microsoft.Xna.Framework.Vector4(0.9f, 0.9f, 0.0f, 0.0f),
            };

            particleData.Sizes = new float[]
            {
                0.25f,
                0.25f,
                0.25f
            };

            particleData.Times = new float[]
            {
                0.0f,
                0.75f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// Continuous trail. Particles are ejected every 3 ms at zero speed and the emitter
        /// lifetime is 0, so particles appear where the emitter is and move only by the velocity
        /// they inherit.
        /// </summary>
        public static T3DParticleEmitter CreateGbTrailEmitter()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;
            emitterData.EjectionPeriodMS = 3;
            emitterData.PeriodVarianceMS = 0;
            // With zero ejection velocity and zero variance, particles start still.
            // InheritedVelFactor 1 below then gives each one the emitter's full velocity at spawn.
            emitterData.EjectionVelocity = 0.0f;
            emitterData.VelocityVariance = 0.0f;

            emitterData.ThetaMin = 90.0f;
            emitterData.ThetaMax = 90.0f;

            // By Torque's convention, an emitter LifetimeMS of 0 sets no time limit, unlike the
            // finite lifetimes of the burst emitters in this file. The skid emitters use the same
            // 0.
            emitterData.LifetimeMS = 0;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\smoke";
            particleData.DragCoefficient = 1.0f;
            particleData.WindCoefficient = 0.0f;
            particleData.GravityCoefficient = 0.0f;
            particleData.InheritedVelFactor = 1.0f;
            particleData.LifeTimeMS = 800;
            particleData.LifeTimeVarianceMS = 10;
            particleData.UseInvAlpha = true;

            particleData.SpinSpeed = 0.0f;

            // Alpha starts at 0, peaks at 1 at time 0.15 and falls back to 0. Each particle
            // therefore fades in over its first 120 ms of an 800 ms life and fades out over the
            // remaining 680 ms, while turning from yellow to orange.
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(1.0f, 1.0f, 0.0f, 0.0f),
                new Microsoft.Xna.Framework.Vector4(1.0f, 1.0f, 0.0f, 1.0f),
                new Microsoft.Xna.Framework.Vector4(1.0f, 0.5f, 0.0f, 0.0f)
            };

            // Sizes shrink from 0.5 to 0.1, so the trail tapers toward its older end.
            particleData.Sizes = new float[]
            {
                0.5f,
                0.4f,
                0.1f
            };

            particleData.Times = new float[]
            {
                0.0f,
                0.15f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// isSnow chooses between two sets of values in the same structure. True gives pale,
        /// larger, less frequent puffs; false gives dark, smaller, more frequent ones. Both use the
        /// smoke material.
        /// </summary>
        public static T3DParticleEmitter CreateSkidDustEmitter(bool isSnow)
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;

            if (isSnow)
            {
                // Snow ejects every 12 ms with 6 ms of variance (6 to 18 ms). Dust ejects every 5
                // ms with 3 ms of variance (2 to 8 ms), so dust puffs come more than twice as
                // often.
                emitterData.EjectionPeriodMS = 12;
                emitterData.PeriodVarianceMS = 6;
                emitterData.EjectionVelocity = 0.7f;
                emitterData.VelocityVariance = 0.6f;
                emitterData.EjectionOffset = 0.0f;
                // Theta stays within 9 degrees of the axis (8 for dust). The puffs leave in a
                // narrow cone that the 360-degree phi variance spins all the way round.
                emitterData.ThetaMin = 0.0f;
                emitterData.ThetaMax = 9.0f;
                emitterData.PhiReferenceVel = 0.0f;
                emitterData.PhiVariance = 360.0f;
                emitterData.LifetimeMS = 0;
            }
            else
            {
                emitterData.EjectionPeriodMS = 5;
                emitterData.PeriodVarianceMS = 3;
                emitterData.EjectionVelocity = 1.0f;
                emitterData.VelocityVariance = 0.9f;
                emitterData.EjectionOffset = 0.0f;
                emitterData.ThetaMin = 0.0f;
                emitterData.ThetaMax = 8.0f;
                emitterData.PhiReferenceVel = 0.0f;
                emitterData.PhiVariance = 360.0f;
                emitterData.LifetimeMS = 0;
            }

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            // Only the material is shared between the two branches. Every other particle value is
            // set separately in each branch below.
            particleData.MaterialName = "data\\particles\\smoke";

            if (isSnow)
            {
                // Gravity -0.7 in both branches makes the puffs rise. Snow's drag of 3, against
                // dust's 2, slows snow puffs sooner.
                particleData.DragCoefficient = 3.0f;
                particleData.GravityCoefficient = -0.7f;
                particleData.InheritedVelFactor = 0.0f;
                particleData.ConstantAccleration = 0.0f;
                // Snow puffs live 1500 ms with 1000 ms of variance, so about 500 to 2500 ms.
                particleData.LifeTimeMS = 1500;
                particleData.LifeTimeVarianceMS = 1000;
                particleData.UseInvAlpha = true;

                // Near-white snow whose alpha falls from 0.2 to 0.01 by 60% of its life, while
                // size grows from 0.5 to 3, six times its starting size.
                particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
                {
                    new Microsoft.Xna.Framework.Vector4(0.95f, 0.95f, 0.95f, 0.2f),
                    new Microsoft.Xna.Framework.Vector4(0.95f, 0.95f, 0.95f, 0.01f),
                    new Microsoft.Xna.Framework.Vector4(0.95f, 0.95f, 0.95f, 0.0f)
                };
                particleData.Sizes = new float[]
                {
                    0.5f,
                    2.0f,
                    3.0f
                };
                particleData.Times = new float[]
                {
                    0.0f,
                    0.6f,
                    1.0f
                };
            }
            else
            {
                particleData.DragCoefficient = 2.0f;
                particleData.GravityCoefficient = -0.7f;
                particleData.InheritedVelFactor = 0.0f;
                particleData.ConstantAccleration = 0.0f;
                // Dust puffs live 2000 ms with 600 ms of variance, so about 1400 to 2600 ms.
                particleData.LifeTimeMS = 2000;
                particleData.LifeTimeVarianceMS = 600;
                particleData.UseInvAlpha = true;

                // Dark grey dust fades from alpha 0.2 to 0.04 by 60% of its life and grows from
                // 0.3 to 2.
                particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
                {
                    new Microsoft.Xna.Framework.Vector4(0.15f, 0.15f, 0.15f, 0.2f),
                    new Microsoft.Xna.Framework.Vector4(0.15f, 0.15f, 0.15f, 0.04f),
                    new Microsoft.Xna.Framework.Vector4(0.15f, 0.15f, 0.15f, 0.0f)
                };
                particleData.Sizes = new float[]
                {
                    0.3f,
                    0.6f,
                    2.0f
                };
                particleData.Times = new float[]
                {
                    0.0f,
                    0.6f,
                    1.0f
                };
            }

            return emitter;
        }

        /// <summary>
        /// Fast, continuous spark spray. Sparks leave at speed 10 with 8 of variance, every 5 ms
        /// with 2 ms of variance, between 5 and 30 degrees of theta. The emitter lifetime is 0, as
        /// with the skid dust.
        /// </summary>
        public static T3DParticleEmitter CreateSkidSparksEmitter()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;
            emitterData.EjectionPeriodMS = 5;
            emitterData.PeriodVarianceMS = 2;
            emitterData.EjectionVelocity = 10;
            emitterData.VelocityVariance = 8;
            emitterData.EjectionOffset = 0.0f;
            emitterData.ThetaMin = 5f;
            emitterData.ThetaMax = 30f;
            emitterData.PhiReferenceVel = 0f;
            emitterData.PhiVariance = 360f;
            emitterData.LifetimeMS = 0;
            emitterData.OrientParticles = true;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\spark2";
            particleData.DragCoefficient = 1.0f;
            // Gravity 2 pulls the sparks down hard; it is the strongest gravity among the skid
            // effects.
            particleData.GravityCoefficient = 2.0f;
            particleData.InheritedVelFactor = 0.0f;
            particleData.ConstantAccleration = -0.5f;
            particleData.LifeTimeMS = 600;
            particleData.LifeTimeVarianceMS = 100;
            particleData.UseInvAlpha = true;
            // White sparks cool slightly to a pale tan and keep full alpha until 0.75 of their
            // life, then fade out. Their size peaks at 0.175 at that key.
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(1f, 1f, 1f, 1f),
                new Microsoft.Xna.Framework.Vector4(1f, 0.95f, 0.9f, 1f),
                new Microsoft.Xna.Framework.Vector4(0.9f, 0.8f, 0.75f, 0f)
            };
            particleData.Sizes = new float[]
            {
                0.165f,
                0.175f,
                0.125f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.75f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// Every value here matches CreateGbBounceEmitter. The two stay separate factories, so
        /// editing one leaves the other as it is.
        /// </summary>
        public static T3DParticleEmitter CreateSuperJumpEmitter()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;
            emitterData.EjectionPeriodMS = 80;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 3.0f;
            emitterData.VelocityVariance = 0.25f;

            emitterData.ThetaMin = 0.0f;
            emitterData.ThetaMax = 80.0f;

            emitterData.PhiReferenceVel = 0.0f;
            emitterData.PhiVariance = 360.0f;
            emitterData.LifetimeMS = 250;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\star";
            particleData.DragCoefficient = 1.0f;
            particleData.WindCoefficient = 0.0f;
            particleData.GravityCoefficient = 0.0f;
            particleData.InheritedVelFactor = 0.0f;
            particleData.ConstantAccleration = -2.0f;
            particleData.LifeTimeMS = 500;
            particleData.LifeTimeVarianceMS = 100;
            particleData.UseInvAlpha = true;

            particleData.SpinSpeed = 90.0f;
            particleData.SpinRandomMin = -90.0f;
            particleData.SpinRandomMax = 90.0f;

            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0.9f, 0.0f, 0.0f, 1.0f),
                new Microsoft.Xna.Framework.Vector4(0.9f, 0.9f, 0.0f, 1.0f),
                new Microsoft.Xna.Framework.Vector4(0.9f, 0.9f, 0, 0.0f),
            };

            particleData.Sizes = new float[]
            {
                0.25f,
                0.25f,
                0.25f
            };

            particleData.Times = new float[]
            {
                0.0f,
                0.75f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// The largest putt spray. Particles leave at speed 38 with 1.75 of variance, one per ms
        /// for 250 ms (about 250 ejections), in a cone only 7 degrees wide around the axis.
        /// </summary>
        public static T3DParticleEmitter CreatePuttMaxEmitterA()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;
            emitterData.EjectionPeriodMS = 1;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 38.0f;
            emitterData.VelocityVariance = 1.75f;
            // EjectionOffset 0.5 starts particles 0.5 units out along the ejection direction
            // instead of at the emitter origin.
            emitterData.EjectionOffset = 0.5f;
            emitterData.ThetaMin = 0f;
            emitterData.ThetaMax = 7f;
            emitterData.PhiReferenceVel = 0f;
            emitterData.PhiVariance = 360f;
            emitterData.LifetimeMS = 250;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\spark";
            // Drag 0.31 and ConstantAccleration -0.95 let the fast particles travel far before
            // slowing, and gravity -0.1 lifts them slightly.
            particleData.DragCoefficient = 0.31f;
            particleData.GravityCoefficient = -0.1f;
            particleData.InheritedVelFactor = 0.0f;
            particleData.ConstantAccleration = -0.95f;
            particleData.LifeTimeMS = 700;
            particleData.LifeTimeVarianceMS = 200;
            particleData.UseInvAlpha = true;
            // Near-white at birth, orange with alpha 0.6 at 0.8 of life, then dark red at alpha 0.
            // Sizes grow to 1.0 at the same 0.8 key and shrink slightly to 0.9.
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(1f, 1f, 0.97f, 1f),
                new Microsoft.Xna.Framework.Vector4(1f, 0.35f, 0.0f, 0.6f),
                new Microsoft.Xna.Framework.Vector4(0.85f, 0.0f, 0.0f, 0.0f)
            };
            particleData.Sizes = new float[]
            {
                0.65f,
                1.0f,
                0.9f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.8f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// A second spark burst of the same kind. Sparks leave at speed 18 with 10 of variance,
        /// between 5 and 30 degrees of theta, one per ms for 75 ms.
        /// </summary>
        public static T3DParticleEmitter CreatePuttMaxEmitterB()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;
            emitterData.EjectionPeriodMS = 1;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 18.0f;
            emitterData.VelocityVariance = 10.0f;
            emitterData.ThetaMin = 5f;
            emitterData.ThetaMax = 30f;
            emitterData.PhiReferenceVel = 0f;
            emitterData.PhiVariance = 360f;
            emitterData.OrientParticles = true;
            emitterData.LifetimeMS = 75;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\spark2";
            particleData.DragCoefficient = 1.0f;
            // Gravity 1 pulls the sparks down. Their 1000 ms life with 300 ms of variance lasts
            // about 700 to 1300 ms.
            particleData.GravityCoefficient = 1.0f;
            particleData.InheritedVelFactor = 0.0f;
            particleData.ConstantAccleration = -0.2f;
            particleData.LifeTimeMS = 1000;
            particleData.LifeTimeVarianceMS = 300;
            particleData.UseInvAlpha = true;
            // Uses the same three colour keys as the skid sparks, but with a constant size of
            // 0.275.
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(1f, 1f, 1f, 1f),
                new Microsoft.Xna.Framework.Vector4(1f, 0.95f, 0.9f, 1f),
                new Microsoft.Xna.Framework.Vector4(0.9f, 0.8f, 0.75f, 0f)
            };
            particleData.Sizes = new float[]
            {
                0.275f,
                0.275f,
                0.275f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.75f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// Flat burst. 100 InitialParticles with a 1 ms emitter lifetime leave at a fixed speed of
        /// 8.5 between 85 and 90 degrees of theta, all the way round in phi, so they fly out almost
        /// perpendicular to the emitter axis.
        /// </summary>
        public static T3DParticleEmitter CreatePuttMaxEmitterC()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 100;
            emitterData.EjectionPeriodMS = 1;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 8.5f;
            emitterData.VelocityVariance = 0f;
            emitterData.ThetaMin = 85f;
            emitterData.ThetaMax = 90f;
            emitterData.PhiReferenceVel = 0f;
            emitterData.PhiVariance = 360f;
            emitterData.LifetimeMS = 1;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\smoke";
            particleData.DragCoefficient = 0.0f;
            particleData.GravityCoefficient = 0.0f;
            particleData.InheritedVelFactor = 0.0f;
            // No drag and no gravity act on these particles; the positive ConstantAccleration of 1
            // is the only term that changes their motion.
            particleData.ConstantAccleration = 1.0f;
            particleData.LifeTimeMS = 750;
            // UseInvAlpha is left unset here, so it keeps the T3DParticleData default.
            particleData.LifeTimeVarianceMS = 0;
            // Four keys, matched by four sizes and four times. Alpha steps 1, 0.9, 0.5 and 0 at
            // 0%, 40%, 80% and 100% of a fixed 750 ms life, which is 0, 300, 600 and 750 ms.
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(1f, 0.95f, 0.95f, 1f),
                new Microsoft.Xna.Framework.Vector4(1f, 0.95f, 0.85f, 0.9f),
                new Microsoft.Xna.Framework.Vector4(1f, 0.95f, 0.75f, 0.5f),
                new Microsoft.Xna.Framework.Vector4(0.8f, 0.8f, 0.65f, 0.0f)
            };
            particleData.Sizes = new float[]
            {
                0.5f,
                0.5f,
                0.5f,
                0.5f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.4f,
                0.8f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// Star spray. Stars are ejected every 2 ms for 40 ms (about 20 ejections) at speed 3 with
        /// 2 of variance, between 25 and 70 degrees of theta.
        /// </summary>
        public static T3DParticleEmitter CreatePuttHeavyEmitterA()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;
            emitterData.EjectionPeriodMS = 2;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 3;
            emitterData.VelocityVariance = 2;
            emitterData.EjectionOffset = 0.5f;
            emitterData.ThetaMin = 25.0f;
            emitterData.ThetaMax = 70.0f;
            emitterData.PhiReferenceVel = 0f;
            emitterData.PhiVariance = 360f;
            emitterData.LifetimeMS = 40;
            emitterData.OrientParticles = true;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            // These star particles share drag 1, gravity 0.6, ConstantAccleration -0.6 and a 700
            // ms life with 400 ms of variance with CreatePuttMediumEmitter. The medium emitter
            // differs by ejecting every 4 ms at speed 2.6 and by not setting OrientParticles.
            particleData.MaterialName = "data\\particles\\star";
            particleData.DragCoefficient = 1.0f;
            particleData.GravityCoefficient = 0.6f;
            particleData.InheritedVelFactor = 0.0f;
            particleData.ConstantAccleration = -0.6f;
            particleData.LifeTimeMS = 700;
            particleData.LifeTimeVarianceMS = 400;
            particleData.UseInvAlpha = true;
            // Red turns to yellow by 0.75 of life at full alpha, then alpha falls to 0.
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0.9f, 0f, 0f, 1.0f),
                new Microsoft.Xna.Framework.Vector4(0.9f, 0.9f, 0f, 1.0f),
                new Microsoft.Xna.Framework.Vector4(0.9f, 0.9f, 0f, 0.0f),
            };
            particleData.Sizes = new float[]
            {
                0.275f,
                0.275f,
                0.275f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.75f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// Spark companion to CreatePuttHeavyEmitterA. Its particle values match
        /// CreateSkidSparksEmitter apart from a constant size of 0.195. The emitter runs only 40
        /// ms, ejecting one particle per ms at speed 8 with 6 of variance.
        /// </summary>
        public static T3DParticleEmitter CreatePuttHeavyEmitterB()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;
            emitterData.EjectionPeriodMS = 1;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 8;
            emitterData.VelocityVariance = 6;
            emitterData.EjectionOffset = 0.5f;
            emitterData.ThetaMin = 5f;
            emitterData.ThetaMax = 30f;
            emitterData.PhiReferenceVel = 0f;
            emitterData.PhiVariance = 360f;
            emitterData.LifetimeMS = 40;
            emitterData.OrientParticles = true;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\spark2";
            particleData.DragCoefficient = 1.0f;
            particleData.GravityCoefficient = 2.0f;
            particleData.InheritedVelFactor = 0.0f;
            particleData.ConstantAccleration = -0.5f;
            particleData.LifeTimeMS = 600;
            particleData.LifeTimeVarianceMS = 100;
            particleData.UseInvAlpha = true;
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(1f, 1f, 1f, 1f),
                new Microsoft.Xna.Framework.Vector4(1f, 0.95f, 0.9f, 1f),
                new Microsoft.Xna.Framework.Vector4(0.9f, 0.8f, 0.75f, 0f)
            };
            particleData.Sizes = new float[]
            {
                0.195f,
                0.195f,
                0.195f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.75f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// A 40 ms emitter at one ejection every 4 ms gives about 10 ejections, half as many as the
        /// 2 ms heavy star spray.
        /// </summary>
        public static T3DParticleEmitter CreatePuttMediumEmitter()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;
            emitterData.EjectionPeriodMS = 4;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 2.6f;
            emitterData.VelocityVariance = 2.0f;
            emitterData.EjectionOffset = 0.5f;
            emitterData.ThetaMin = 25.0f;
            emitterData.ThetaMax = 70.0f;
            emitterData.PhiReferenceVel = 0f;
            emitterData.PhiVariance = 360f;
            emitterData.LifetimeMS = 40;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\star";
            particleData.DragCoefficient = 1.0f;
            particleData.GravityCoefficient = 0.6f;
            particleData.InheritedVelFactor = 0.0f;
            particleData.ConstantAccleration = -0.6f;
            particleData.LifeTimeMS = 700;
            particleData.LifeTimeVarianceMS = 400;
            particleData.UseInvAlpha = true;
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0.9f, 0f, 0f, 1.0f),
                new Microsoft.Xna.Framework.Vector4(0.9f, 0.9f, 0f, 1.0f),
                new Microsoft.Xna.Framework.Vector4(0.9f, 0.9f, 0, 0.0f),
            };
            particleData.Sizes = new float[]
            {
                0.275f,
                0.275f,
                0.275f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.75f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// The smallest of the star sprays. It makes about 10 ejections over 40 ms at speed 1.2
        /// with 1 of variance, at a steeper theta of 35 to 80, and an EjectionOffset of only 0.1.
        /// </summary>
        public static T3DParticleEmitter CreatePuttLowEmitter()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;
            emitterData.EjectionPeriodMS = 4;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 1.2f;
            emitterData.VelocityVariance = 1.0f;
            emitterData.EjectionOffset = 0.1f;
            emitterData.ThetaMin = 35.0f;
            emitterData.ThetaMax = 80.0f;
            emitterData.PhiReferenceVel = 0f;
            emitterData.PhiVariance = 360f;
            emitterData.LifetimeMS = 40;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\star";
            particleData.DragCoefficient = 1.0f;
            // Gravity is a weaker 0.4 and life a shorter 500 ms with 300 ms of variance, compared
            // with the medium and heavy star sprays.
            particleData.GravityCoefficient = 0.4f;
            particleData.InheritedVelFactor = 0.0f;
            particleData.ConstantAccleration = -0.5f;
            particleData.LifeTimeMS = 500;
            particleData.LifeTimeVarianceMS = 300;
            particleData.UseInvAlpha = true;
            // Alpha starts at 0.9 and then 0.8 instead of 1, and size is a constant 0.15, so these
            // stars look fainter and smaller.
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0.9f, 0f, 0f, 0.9f),
                new Microsoft.Xna.Framework.Vector4(0.9f, 0.9f, 0f, 0.8f),
                new Microsoft.Xna.Framework.Vector4(0.9f, 0.9f, 0, 0.0f),
            };
            particleData.Sizes = new float[]
            {
                0.15f,
                0.15f,
                0.15f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.75f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// Bubble stream. One ejection every 40 ms for 3000 ms gives about 75 bubbles, at a fixed
        /// speed of 8 between 10 and 15 degrees of theta.
        /// </summary>
        public static T3DParticleEmitter CreateCupBubbleEmitter()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;
            emitterData.EjectionPeriodMS = 40;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 8.0f;
            emitterData.VelocityVariance = 0.0f;
            emitterData.EjectionOffset = 0.0f;
            emitterData.ThetaMin = 10.0f;
            emitterData.ThetaMax = 15.0f;
            emitterData.PhiReferenceVel = 0f;
            emitterData.PhiVariance = 360f;
            emitterData.OrientParticles = true;
            emitterData.LifetimeMS = 3000;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\bubble";
            particleData.DragCoefficient = 0.2f;
            // Gravity 0.5 with light drag 0.2 bends the bubbles back after their fast ejection.
            particleData.GravityCoefficient = 0.5f;
            particleData.InheritedVelFactor = 0.0f;
            particleData.WindCoefficient = 0.0f;
            particleData.ConstantAccleration = 0f;
            particleData.LifeTimeMS = 2000;
            particleData.LifeTimeVarianceMS = 200;
            // SpinSpeed 10000 with a zero random range gives every bubble the same fast spin.
            particleData.SpinSpeed = 10000f;
            particleData.SpinRandomMin = 0f;
            particleData.SpinRandomMax = 0f;
            particleData.UseInvAlpha = true;
            // Yellow turns red by 0.2 of a 2000 ms life (about 400 ms). Alpha then falls to 0 as
            // the size reaches 0.6.
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(1f, 1f, 0f, 1f),
                new Microsoft.Xna.Framework.Vector4(1f, 0f, 0f, 1f),
                new Microsoft.Xna.Framework.Vector4(1f, 0f, 0, 0.0f)
            };
            particleData.Sizes = new float[]
            {
                0.4f,
                0.5f,
                0.6f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.2f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// Same emitter timing and speed as CreateCupBubbleEmitter, but with theta 0 to 10. With no
        /// drag, gravity, wind or constant acceleration on the particles, each twirl keeps its
        /// ejection speed. The twirl material and cyan-to-blue keys set it apart.
        /// </summary>
        public static T3DParticleEmitter CreateCupTwirlEmitter()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;
            emitterData.EjectionPeriodMS = 40;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 8.0f;
            emitterData.VelocityVariance = 0.0f;
            emitterData.ThetaMin = 0.0f;
            emitterData.ThetaMax = 10.0f;
            emitterData.PhiReferenceVel = 0.0f;
            emitterData.PhiVariance = 360.0f;
            emitterData.OrientParticles = true;
            emitterData.LifetimeMS = 3000;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\twirl";
            particleData.DragCoefficient = 0.0f;
            particleData.GravityCoefficient = 0.0f;
            particleData.InheritedVelFactor = 0.0f;
            particleData.WindCoefficient = 0.0f;
            particleData.ConstantAccleration = 0f;
            particleData.LifeTimeMS = 2000;
            particleData.LifeTimeVarianceMS = 200;
            particleData.SpinSpeed = 10000f;
            particleData.SpinRandomMin = 0f;
            particleData.SpinRandomMax = 0f;
            particleData.UseInvAlpha = true;
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0f, 1f, 1f, 1f),
                new Microsoft.Xna.Framework.Vector4(0f, 0f, 1f, 1f),
                new Microsoft.Xna.Framework.Vector4(0f, 0f, 1f, 0f)
            };
            particleData.Sizes = new float[]
            {
                0.2f,
                0.3f,
                0.4f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.2f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// number 0 builds the denser emitter: every 2 ms for 64 ms, about 32 ejections at speed
        /// 1.5. Any other value builds the sparser one: every 4 ms for 32 ms, about 8 ejections at
        /// 0.75 with 0.7 of variance. CreateSuperPowerEffects asks for 0 and 1.
        /// </summary>
        protected static T3DParticleEmitter CreateSpNudgeEffect(int number)
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;

            if (number == 0)
            {
                emitterData.EjectionPeriodMS = 2;
                emitterData.PeriodVarianceMS = 0;
                emitterData.EjectionVelocity = 1.5f;
                emitterData.VelocityVariance = 0.0f;
                // Both branches use an EjectionOffset of -1.5, the only negative offset in this
                // file.
                emitterData.EjectionOffset = -1.5f;
                emitterData.ThetaMin = 0.0f;
                emitterData.ThetaMax = 14.0f;
                emitterData.PhiReferenceVel = 0f;
                emitterData.PhiVariance = 360f;
                emitterData.LifetimeMS = 64;
            }
            else
            {
                emitterData.EjectionPeriodMS = 4;
                emitterData.PeriodVarianceMS = 0;
                emitterData.EjectionVelocity = 0.75f;
                emitterData.VelocityVariance = 0.7f;
                emitterData.EjectionOffset = -1.5f;
                emitterData.ThetaMin = 0.0f;
                emitterData.ThetaMax = 5.0f;
                emitterData.PhiReferenceVel = 0f;
                emitterData.PhiVariance = 360f;
                emitterData.LifetimeMS = 32;
            }

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            // The particle values below are shared by both branches: translucent green smoke at
            // alpha 0.3 that inherits the emitter's full velocity and shrinks to 0.01 by the end
            // of its 750 ms life (50 ms variance).
            particleData.MaterialName = "data\\particles\\smoke";
            particleData.DragCoefficient = 2.0f;
            particleData.GravityCoefficient = -0.1f;
            particleData.InheritedVelFactor = 1.0f;
            particleData.ConstantAccleration = 0f;
            particleData.LifeTimeMS = 750;
            particleData.LifeTimeVarianceMS = 50;
            // Only SpinRandomMax is set, so SpinRandomMin keeps the T3DParticleData default.
            particleData.SpinRandomMax = 45f;
            particleData.UseInvAlpha = true;

            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0.2f, 1f, 0.2f, 0.3f),
                new Microsoft.Xna.Framework.Vector4(0.2f, 1f, 0.2f, 0.3f),
                new Microsoft.Xna.Framework.Vector4(0.2f, 1f, 0.2f, 0.0f)
            };
            particleData.Sizes = new float[]
            {
                0.4f,
                0.4f,
                0.01f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.6f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// Three variants. 0 is a tight 2-degree column at 12 with 8 of variance for 192 ms. 1 is a
        /// wider 15-degree cone at a fixed 19 for 128 ms. Any other value is a nearly flat ring
        /// (theta 87 to 90) at 6 for 200 ms. CreateSuperPowerEffects asks for 0, 1 and 2.
        /// </summary>
        protected static T3DParticleEmitter CreateSpJumpEffect(int number)
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;

            if (number == 0)
            {
                emitterData.EjectionPeriodMS = 1;
                emitterData.PeriodVarianceMS = 0;
                emitterData.EjectionVelocity = 12f;
                emitterData.VelocityVariance = 8.0f;
                emitterData.EjectionOffset = 0.0f;
                emitterData.ThetaMin = 0.0f;
                emitterData.ThetaMax = 2.0f;
                emitterData.PhiReferenceVel = 0f;
                emitterData.PhiVariance = 360f;
                emitterData.LifetimeMS = 192;
            }
            else if (number == 1)
            {
                emitterData.EjectionPeriodMS = 1;
                emitterData.PeriodVarianceMS = 0;
                emitterData.EjectionVelocity = 19f;
                emitterData.VelocityVariance = 0.0f;
                emitterData.EjectionOffset = 0.0f;
                emitterData.ThetaMin = 0.0f;
                emitterData.ThetaMax = 15.0f;
                emitterData.PhiReferenceVel = 0f;
                emitterData.PhiVariance = 360f;
                emitterData.LifetimeMS = 128;
            }
            else
            {
                emitterData.EjectionPeriodMS = 1;
                emitterData.PeriodVarianceMS = 0;
                emitterData.EjectionVelocity = 6f;
                emitterData.VelocityVariance = 0.0f;
                emitterData.EjectionOffset = 0.0f;
                emitterData.ThetaMin = 87.0f;
                emitterData.ThetaMax = 90.0f;
                emitterData.PhiReferenceVel = 0f;
                emitterData.PhiVariance = 360f;
                emitterData.LifetimeMS = 200;
            }

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            // All three variants share this particle look: green translucent smoke living 900 ms
            // with 200 ms of variance. Its size peaks at 0.85 halfway through, then shrinks to
            // 0.01.
            particleData.MaterialName = "data\\particles\\smoke";
            particleData.DragCoefficient = 1.0f;
            particleData.GravityCoefficient = -0.1f;
            particleData.InheritedVelFactor = 1.0f;
            particleData.ConstantAccleration = 0f;
            particleData.LifeTimeMS = 900;
            particleData.LifeTimeVarianceMS = 200;
            particleData.SpinRandomMax = 90f;
            particleData.UseInvAlpha = true;

            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0.2f, 1f, 0.2f, 0.3f),
                new Microsoft.Xna.Framework.Vector4(0.2f, 1f, 0.2f, 0.3f),
                new Microsoft.Xna.Framework.Vector4(0.2f, 1f, 0.2f, 0.0f)
            };
            particleData.Sizes = new float[]
            {
                0.5f,
                0.85f,
                0.01f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.5f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// Green smoke cone 14 degrees wide, one ejection per ms at a fixed speed of 8 for 64 ms.
        /// Its particles live 1500 ms with 50 ms of variance, twice the 750 ms of the nudge smoke.
        /// </summary>
        protected static T3DParticleEmitter CreateSpBlastEffectA()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;

            emitterData.EjectionPeriodMS = 1;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 8f;
            emitterData.VelocityVariance = 0.0f;
            emitterData.EjectionOffset = 0.0f;
            emitterData.ThetaMin = 0.0f;
            emitterData.ThetaMax = 14.0f;
            emitterData.PhiReferenceVel = 0f;
            emitterData.PhiVariance = 360f;
            emitterData.LifetimeMS = 64;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\smoke";
            particleData.DragCoefficient = 2.0f;
            particleData.GravityCoefficient = -0.1f;
            particleData.InheritedVelFactor = 1.0f;
            particleData.ConstantAccleration = 0f;
            particleData.LifeTimeMS = 1500;
            particleData.LifeTimeVarianceMS = 50;
            particleData.SpinRandomMax = 45f;
            particleData.UseInvAlpha = true;

            // Pure green, not the paler 0.2/1/0.2 green of the nudge, jump and second blast
            // particles.
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0f, 1.0f, 0f, 0.3f),
                new Microsoft.Xna.Framework.Vector4(0f, 1.0f, 0f, 0.3f),
                new Microsoft.Xna.Framework.Vector4(0f, 1.0f, 0f, 0.0f)
            };
            particleData.Sizes = new float[]
            {
                0.45f,
                0.45f,
                0.1f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.6f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// The emitter matches number 1 of CreateSpNudgeEffect in theta 0 to 5 and its 32 ms life.
        /// It differs by ejecting every 1 ms at 4 with 3.9 of variance and no offset. The particle
        /// values are identical to the nudge particles.
        /// </summary>
        protected static T3DParticleEmitter CreateSpBlastEffectB()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;

            emitterData.EjectionPeriodMS = 1;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 4f;
            emitterData.VelocityVariance = 3.9f;
            emitterData.EjectionOffset = 0.0f;
            emitterData.ThetaMin = 0.0f;
            emitterData.ThetaMax = 5.0f;
            emitterData.PhiReferenceVel = 0f;
            emitterData.PhiVariance = 360f;
            emitterData.LifetimeMS = 32;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\smoke";
            particleData.DragCoefficient = 2.0f;
            particleData.GravityCoefficient = -0.1f;
            particleData.InheritedVelFactor = 1.0f;
            particleData.ConstantAccleration = 0f;
            particleData.LifeTimeMS = 750;
            particleData.LifeTimeVarianceMS = 50;
            particleData.SpinRandomMax = 45f;
            particleData.UseInvAlpha = true;

            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0.2f, 1.0f, 0.2f, 0.3f),
                new Microsoft.Xna.Framework.Vector4(0.2f, 1.0f, 0.2f, 0.3f),
                new Microsoft.Xna.Framework.Vector4(0.2f, 1.0f, 0.2f, 0.0f)
            };
            particleData.Sizes = new float[]
            {
                0.4f,
                0.4f,
                0.01f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.6f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// A single thin jet. Theta 0 to 1 and a PhiVariance of 0 fix the direction, and one
        /// particle per ms at speed 4.5 for 500 ms gives about 500 particles. Its PhiReferenceVel
        /// of 45 is the only non-zero one in this file.
        /// </summary>
        protected static T3DParticleEmitter CreateSpSuperSpinEffect()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;

            emitterData.EjectionPeriodMS = 1;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 4.5f;
            emitterData.VelocityVariance = 0f;
            emitterData.EjectionOffset = 0.0f;
            emitterData.ThetaMin = 0.0f;
            emitterData.ThetaMax = 1.0f;
            emitterData.PhiReferenceVel = 45f;
            emitterData.PhiVariance = 0f;
            emitterData.LifetimeMS = 500;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\spark";
            particleData.DragCoefficient = 2.0f;
            particleData.GravityCoefficient = 0.0f;
            particleData.InheritedVelFactor = 1.0f;
            // A positive ConstantAccleration of 0.5 works against drag 2, with no gravity.
            particleData.ConstantAccleration = 0.5f;
            particleData.LifeTimeMS = 750;
            particleData.LifeTimeVarianceMS = 0;
            particleData.UseInvAlpha = true;

            // Blue, with alpha falling from 0.4 to 0.16 at 0.6 of life and then to 0. Size grows
            // slightly from 0.15 to 0.2.
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0f, 0.35f, 1f, 0.4f),
                new Microsoft.Xna.Framework.Vector4(0f, 0.35f, 1f, 0.16f),
                new Microsoft.Xna.Framework.Vector4(0f, 0.35f, 1f, 0.0f)
            };
            particleData.Sizes = new float[]
            {
                0.15f,
                0.175f,
                0.2f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.6f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// Same emitter shape as CreateSpSuperSpinEffect except for speed 4, PhiReferenceVel 0 and
        /// a 1000 ms lifetime, so about twice as many particles, roughly 1000.
        /// </summary>
        protected static T3DParticleEmitter CreateSpExplosiveSpinEffect()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;

            emitterData.EjectionPeriodMS = 1;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 4f;
            emitterData.VelocityVariance = 0f;
            emitterData.EjectionOffset = 0.0f;
            emitterData.ThetaMin = 0.0f;
            emitterData.ThetaMax = 1.0f;
            emitterData.PhiReferenceVel = 0f;
            emitterData.PhiVariance = 0f;
            emitterData.LifetimeMS = 1000;


            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\spark";
            particleData.DragCoefficient = 2.0f;
            particleData.GravityCoefficient = 0.0f;
            particleData.InheritedVelFactor = 1.0f;
            particleData.ConstantAccleration = 0.5f;
            particleData.LifeTimeMS = 750;
            particleData.LifeTimeVarianceMS = 0;
            particleData.UseInvAlpha = true;

            // Yellow-white cools to red by half of its life and to dark red at the end. Size falls
            // from 0.165 to 0, unlike the growing blue super-spin sparks.
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(1.0f, 1f, 0.4f, 0.4f),
                new Microsoft.Xna.Framework.Vector4(0.8f, 0.1f, 0f, 0.16f),
                new Microsoft.Xna.Framework.Vector4(0.2f, 0f, 0f, 0.0f)
            };
            particleData.Sizes = new float[]
            {
                0.165f,
                0.165f,
                0.0f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.5f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// super changes only the emitter. False ejects every 32 ms at speed 2 for 480 ms, about 15
        /// ejections; true ejects at speed 3 for 1000 ms, about 31. Both keep a fixed direction,
        /// with theta 0 to 1 and no phi variance.
        /// </summary>
        protected static T3DParticleEmitter CreateSpCupAttractEffect(bool super)
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;

            if (!super)
            {
                emitterData.EjectionPeriodMS = 32;
                emitterData.PeriodVarianceMS = 0;
                emitterData.EjectionVelocity = 2f;
                emitterData.VelocityVariance = 0.0f;
                emitterData.EjectionOffset = 0.0f;
                emitterData.ThetaMin = 0.0f;
                emitterData.ThetaMax = 1.0f;
                emitterData.PhiReferenceVel = 0f;
                emitterData.PhiVariance = 0f;
                emitterData.LifetimeMS = 480;
            }
            else
            {
                emitterData.EjectionPeriodMS = 32;
                emitterData.PeriodVarianceMS = 0;
                emitterData.EjectionVelocity = 3f;
                emitterData.VelocityVariance = 0.0f;
                emitterData.EjectionOffset = 0.0f;
                emitterData.ThetaMin = 0.0f;
                emitterData.ThetaMax = 1.0f;
                emitterData.PhiReferenceVel = 0f;
                emitterData.PhiVariance = 0f;
                emitterData.LifetimeMS = 1000;
            }


            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            // Short-lived 300 ms green sparks with light drag 0.2 that inherit the emitter's full
            // velocity. UseInvAlpha is not set, so it keeps its default.
            particleData.MaterialName = "data\\particles\\spark";
            particleData.DragCoefficient = 0.2f;
            particleData.GravityCoefficient = 0.0f;
            particleData.InheritedVelFactor = 1.0f;
            particleData.ConstantAccleration = 0.0f;
            particleData.LifeTimeMS = 300;
            particleData.LifeTimeVarianceMS = 0;

            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0.8f, 1f, 0.8f, 0.35f),
                new Microsoft.Xna.Framework.Vector4(0.2f, 1f, 0.2f, 0.25f),
                new Microsoft.Xna.Framework.Vector4(0f, 1f, 0f, 0f)
            };
            // Sizes shrink from 0.4 to 0.2 while alpha falls from 0.35 to 0.
            particleData.Sizes = new float[]
            {
                0.4f,
                0.25f,
                0.2f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.6f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// The emitter values are shared: slow particles (0.2 with 0.15 of variance) every 4 ms
        /// with 3 ms of variance, for 4000 ms. Theta 0 to 180 with full phi covers every direction.
        /// number picks only the particle settings, and neither branch sets UseInvAlpha.
        /// </summary>
        protected static T3DParticleEmitter CreateSpLavaSafeEffect(int number)
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;

            emitterData.EjectionPeriodMS = 4;
            emitterData.PeriodVarianceMS = 3;
            emitterData.EjectionVelocity = 0.2f;
            emitterData.VelocityVariance = 0.15f;
            emitterData.EjectionOffset = 0.1f;
            emitterData.ThetaMin = 0.0f;
            emitterData.ThetaMax = 180.0f;
            emitterData.PhiReferenceVel = 0f;
            emitterData.PhiVariance = 360f;
            emitterData.LifetimeMS = 4000;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            // number 0 gives sparkglow particles that rise under gravity -0.4 and live 800 ms with
            // 125 ms of variance, turning from yellow to red by 0.4 of life.
            if (number == 0)
            {
                particleData.MaterialName = "data\\particles\\sparkglow";
                particleData.DragCoefficient = 1.0f;
                particleData.GravityCoefficient = -0.4f;
                particleData.InheritedVelFactor = 0.6f;
                particleData.ConstantAccleration = 0.0f;
                particleData.LifeTimeMS = 800;
                particleData.LifeTimeVarianceMS = 125;

                particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
                {
                    new Microsoft.Xna.Framework.Vector4(1f, 1f, 0.4f, 0.2f),
                    new Microsoft.Xna.Framework.Vector4(1f, 0.1f, 0.1f, 0.15f),
                    new Microsoft.Xna.Framework.Vector4(0.2f, 0.05f, 0.05f, 0.0f)
                };
                particleData.Sizes = new float[]
                {
                    0.4f,
                    0.5f,
                    0.6f
                };
                particleData.Times = new float[]
                {
                    0.0f,
                    0.4f,
                    1.0f
                };
            }
            else
            {
                // Any other number gives four keys. Alpha is 0 at both the 0 and 0.3 keys, rises
                // to 0.3 at 0.7, then returns to 0. For a 1500 ms particle, that means it stays
                // invisible for 450 ms, is brightest at 1050 ms and grows to size 1.0 at the end.
                particleData.MaterialName = "data\\particles\\spark";
                particleData.DragCoefficient = 1.0f;
                particleData.GravityCoefficient = -0.4f;
                particleData.InheritedVelFactor = 0.6f;
                particleData.ConstantAccleration = 0.0f;
                particleData.LifeTimeMS = 1500;
                particleData.LifeTimeVarianceMS = 250;
                particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
                {
                new Microsoft.Xna.Framework.Vector4(1f, 0.2f, 0.1f, 0.0f),
                new Microsoft.Xna.Framework.Vector4(1f, 0.2f, 0.1f, 0.0f),
                new Microsoft.Xna.Framework.Vector4(0.2f, 0.05f, 0.05f, 0.3f),
                new Microsoft.Xna.Framework.Vector4(0.2f, 0.05f, 0.05f, 0.0f)
                };
                particleData.Sizes = new float[]
                {
                0.4f,
                0.5f,
                0.6f,
                1.0f
                };
                particleData.Times = new float[]
                {
                0.0f,
                0.3f,
                0.7f,
                1.0f
                };
            }

            return emitter;
        }

        /// <summary>
        /// Maps a SuperPower to a new array of emitters. The five nudges get two nudge emitters,
        /// the four jumps three jump emitters and the five blasts two blast emitters. Each spin
        /// gets one emitter, each cup attract one, and LavaSafe two. Any other value returns null;
        /// passing that null straight to BuildEmitterNode as its params array would make its
        /// foreach throw.
        /// </summary>
        public static T3DParticleEmitter[] CreateSuperPowerEffects(NsMinigolf.SuperPower power)
        {
            switch (power)
            {
                case SuperPower.NudgeLeft:
                case SuperPower.NudgeRight:
                case SuperPower.NudgeForward:
                case SuperPower.NudgeBackwards:
                case SuperPower.NudgeUpwards:
                    // Arguments 0 and 1 select the two nudge variants, which are added to the
                    // effect in this array order.
                    return ( new T3DParticleEmitter[]
                        {
                        CreateSpNudgeEffect(0),
                        CreateSpNudgeEffect(1)
                        });
                case SuperPower.JumpLeft:
                case SuperPower.JumpRight:
                case SuperPower.JumpForwards:
                case SuperPower.JumpBackwards:
                    // Argument 2 reaches the final else branch of CreateSpJumpEffect, the flat
                    // ring.
                    return ( new T3DParticleEmitter[]
                        {
                        CreateSpJumpEffect(0),
                        CreateSpJumpEffect(1),
                        CreateSpJumpEffect(2)
                        });
                case SuperPower.BlastLeft:
                case SuperPower.BlastRight:
                case SuperPower.BlastForward:
                case SuperPower.BlastBackwards:
                case SuperPower.BlastUpwards:
                    return ( new T3DParticleEmitter[]
                        {
                        CreateSpBlastEffectA(),
                        CreateSpBlastEffectB()
                        });
                // The spin direction does not change the effect. All five super spins share one
                // emitter design, as do the five explosive spins below.
                case SuperPower.SuperBackspin:
                case SuperPower.SuperBackLeftspin:
                case SuperPower.SuperBackRightspin:
                case SuperPower.SuperLeftspin:
                case SuperPower.SuperRightspin:
                    return ( new T3DParticleEmitter[]
                        {
                        CreateSpSuperSpinEffect()
                        });
                case SuperPower.ExplosiveBackspin:
                case SuperPower.ExplosiveBackLeftspin:
                case SuperPower.ExplosiveBackRightspin:
                case SuperPower.ExplosiveLeftspin:
                case SuperPower.ExplosiveRightspin:
                    return ( new T3DParticleEmitter[]
                        {CreateSpExplosiveSpinEffect()});
                // false picks the shorter, slower stream and true the longer, faster one.
                case SuperPower.CupAttract:
                    return ( new T3DParticleEmitter[]
                        {
                        CreateSpCupAttractEffect(false)
                        });
                case SuperPower.SuperCupAttract:
                    return (new T3DParticleEmitter[]
                        {
                        CreateSpCupAttractEffect(true)
                        });
                case SuperPower.LavaSafe:
                    return (new T3DParticleEmitter[]
                        {
                        CreateSpLavaSafeEffect(0),
                        CreateSpLavaSafeEffect(1)
                        });
                // Covers any SuperPower value not listed above, including values added to the enum
                // later.
                default:
                    return null;
            }
        }

        /// <summary>
        /// 100 InitialParticles with a 200 ms period over a 200 ms emitter life, leaving at 4 with
        /// 0.2 of variance between 85 and 90 degrees of theta. This forms a flat ring, and
        /// ConstantAccleration -3 is the only force acting on it.
        /// </summary>
        public static T3DParticleEmitter CreateNoBounceEffect()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 100;
            emitterData.EjectionPeriodMS = 200;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 4.0f;
            emitterData.VelocityVariance = 0.2f;
            emitterData.EjectionOffset = 0.0f;
            emitterData.ThetaMin = 85.0f;
            emitterData.ThetaMax = 90.0f;
            emitterData.PhiReferenceVel = 0f;
            emitterData.PhiVariance = 360f;
            emitterData.LifetimeMS = 200;
            emitterData.OrientParticles = true;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\smoke";
            particleData.DragCoefficient = 0.0f;
            particleData.WindCoefficient = 0.0f;
            particleData.GravityCoefficient = 0.0f;
            particleData.InheritedVelFactor = 0.0f;
            particleData.ConstantAccleration = -3.0f;
            particleData.LifeTimeMS = 400;
            particleData.LifeTimeVarianceMS = 0;
            particleData.SpinRandomMax = 45f;
            particleData.UseInvAlpha = true;

            // Alpha fades in from 0 to 0.7 by 0.1 of the 400 ms life (40 ms), holds at 0.6 at half
            // life and then fades out. The size stays at 1.
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0.8f, 1f, 0.8f, 0.0f),
                new Microsoft.Xna.Framework.Vector4(0.8f, 1f, 0.8f, 0.7f),
                new Microsoft.Xna.Framework.Vector4(0.2f, 1f, 0.2f,0.6f),
                new Microsoft.Xna.Framework.Vector4(0, 0.8f, 0, 0.0f)
            };
            particleData.Sizes = new float[]
            {
                1f,
                1f,
                1f,
                1f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.1f,
                0.5f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// Bubble burst. One ejection per ms for 96 ms gives about 96 ejections at 5 with 4.5 of
        /// variance, inside a 28-degree cone. The particles inherit the emitter's full velocity.
        /// </summary>
        public static T3DParticleEmitter CreateZotImpactEffectA()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;

            emitterData.EjectionPeriodMS = 1;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 5.0f;
            emitterData.VelocityVariance = 4.5f;
            emitterData.EjectionOffset = 0.0f;
            emitterData.ThetaMin = 0.0f;
            emitterData.ThetaMax = 28.0f;
            emitterData.PhiReferenceVel = 0f;
            emitterData.PhiVariance = 360f;
            emitterData.LifetimeMS = 96;
            emitterData.OrientParticles = true;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\bubble";
            particleData.DragCoefficient = 1.0f;
            particleData.WindCoefficient = 0.0f;
            particleData.GravityCoefficient = 0.0f;
            particleData.InheritedVelFactor = 1.0f;
            particleData.ConstantAccleration = 0.0f;
            particleData.LifeTimeMS = 750;
            // A 750 ms life with 500 ms of variance gives lifetimes of about 250 to 1250 ms.
            particleData.LifeTimeVarianceMS = 500;
            particleData.SpinRandomMax = 45f;
            particleData.UseInvAlpha = true;

            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0.5f, 0.5f, 1f, 1f),
                new Microsoft.Xna.Framework.Vector4(0.5f, 0.5f, 1f, 1f),
                new Microsoft.Xna.Framework.Vector4(0.2f, 0.2f, 1f, 0.0f)
            };
            particleData.Sizes = new float[]
            {
                0.3f,
                0.2f,
                0.05f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.6f,
                1.0f
            };
            return emitter;
        }

        /// <summary>
        /// Smoke puffs over a hemisphere (theta 0 to 90) for 32 ms, at 1 with 0.9 of variance, so
        /// some puffs barely move.
        /// </summary>
        public static T3DParticleEmitter CreateZotImpactEffectB()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;

            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 1.0f;
            emitterData.VelocityVariance = 0.9f;
            emitterData.ThetaMin = 0.0f;
            emitterData.ThetaMax = 90.0f;
            emitterData.PhiReferenceVel = 0f;
            emitterData.PhiVariance = 360f;
            emitterData.LifetimeMS = 32;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\smoke";
            particleData.DragCoefficient = 1.0f;
            particleData.WindCoefficient = 0.0f;
            particleData.GravityCoefficient = 0.0f;
            particleData.InheritedVelFactor = 1.0f;
            particleData.ConstantAccleration = 0.0f;
            particleData.LifeTimeMS = 1000;
            particleData.LifeTimeVarianceMS = 500;
            particleData.SpinRandomMax = 45f;
            particleData.UseInvAlpha = true;

            // Pale blue-white at alpha 0.7, shrinking from 0.6 to 0.05 as it turns deep blue and
            // fades over 1000 ms with 500 ms of variance.
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0.95f, 0.95f, 1f, 0.7f),
                new Microsoft.Xna.Framework.Vector4(0.9f, 0.9f, 1f, 0.7f),
                new Microsoft.Xna.Framework.Vector4(0.2f, 0.2f, 1f, 0.0f)
            };
            particleData.Sizes = new float[]
            {
                0.6f,
                0.6f,
                0.05f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.6f,
                1.0f
            };
            return emitter;
        }

        /// <summary>
        /// Theta 150 to 170 aims particles almost opposite the emitter axis. One ejection every 10
        /// ms for 800 ms gives about 80 particles at 1 with 0.25 of variance. Phi settings are left
        /// at their defaults.
        /// </summary>
        protected static T3DParticleEmitter CreatePuJumpEmitter()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;
            emitterData.EjectionPeriodMS = 10;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 1.0f;
            emitterData.VelocityVariance = 0.25f;
            emitterData.ThetaMin = 150.0f;
            emitterData.ThetaMax = 170.0f;
            emitterData.LifetimeMS = 800;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\bubble";
            particleData.DragCoefficient = 0.25f;
            particleData.GravityCoefficient = 0.0f;
            particleData.InheritedVelFactor = 0.1f;
            particleData.ConstantAccleration = 0.0f;
            particleData.LifeTimeMS = 1000;
            particleData.LifeTimeVarianceMS = 150;

            particleData.SpinSpeed = 90.0f;
            particleData.SpinRandomMin = -90.0f;
            particleData.SpinRandomMax = 90.0f;

            // Fades in from alpha 0 to 1 by 0.75 of life and out by the end, growing to 0.5 in
            // that last quarter. UseInvAlpha is not set.
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0f, 0.5f, 1f, 0f),
                new Microsoft.Xna.Framework.Vector4(0f, 0.6f, 1f, 1f),
                new Microsoft.Xna.Framework.Vector4(0, 0.6f, 1, 0f)
            };
            particleData.Sizes = new float[]
            {
                0.25f,
                0.25f,
                0.5f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.75f,
                1.0f
            };
            return emitter;
        }

        /// <summary>
        /// Like CreatePuJumpEmitter, but ejects twice as often (every 5 ms, about 160 over 800 ms),
        /// over a wider theta of 130 to 170. Its spark particles live 1500 ms with 150 ms of
        /// variance.
        /// </summary>
        protected static T3DParticleEmitter CreatePuBoostEmitter()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;
            emitterData.EjectionPeriodMS = 5;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 1.0f;
            emitterData.VelocityVariance = 0.25f;
            emitterData.ThetaMin = 130.0f;
            emitterData.ThetaMax = 170.0f;
            emitterData.LifetimeMS = 800;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\spark";
            particleData.DragCoefficient = 0.25f;
            particleData.GravityCoefficient = 0.0f;
            particleData.InheritedVelFactor = 0.25f;
            particleData.ConstantAccleration = 0.0f;
            particleData.LifeTimeMS = 1500;
            particleData.LifeTimeVarianceMS = 150;

            // Yellow alpha peaks at 0.25 of life and then fades, while the size grows fourfold
            // from 0.25 to 1.
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0.8f, 0.8f, 0f, 0.0f),
                new Microsoft.Xna.Framework.Vector4(0.8f, 0.8f, 0f, 1f),
                new Microsoft.Xna.Framework.Vector4(0.8f, 0.8f, 0, 0f)
            };
            particleData.Sizes = new float[]
            {
                0.25f,
                0.25f,
                1.0f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.25f,
                1.0f
            };
            return emitter;
        }

        /// <summary>
        /// Theta fixed at 0 sends every particle straight along the emitter axis at 2 with 0.2 of
        /// variance, every 10 ms for 100 ms.
        /// </summary>
        protected static T3DParticleEmitter CreatePuStopEmitter()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;
            emitterData.EjectionPeriodMS = 10;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 2f;
            emitterData.VelocityVariance = 0.2f;
            emitterData.ThetaMin = 0f;
            emitterData.ThetaMax = 0f;
            emitterData.LifetimeMS = 100;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\smoke";
            // Drag 100 is far above any other drag in this file (the next highest is 3). Together
            // with ConstantAccleration -0.8, it slows particles that live only 200 ms with 10 ms
            // of variance.
            particleData.DragCoefficient = 100f;
            particleData.GravityCoefficient = 0f;
            particleData.InheritedVelFactor = 0.25f;
            particleData.ConstantAccleration = -0.8f;
            particleData.LifeTimeMS = 200;
            particleData.LifeTimeVarianceMS = 10;
            particleData.UseInvAlpha = true;
            particleData.SpinRandomMin = -80;
            particleData.SpinRandomMax = 80;
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0.56f, 0.36f, 0.26f, 1f),
                new Microsoft.Xna.Framework.Vector4(0.2f, 0.2f, 0.2f, 1f),
                new Microsoft.Xna.Framework.Vector4(0f, 0f, 0.2f, 0f)
            };
            particleData.Sizes = new float[]
            {
                0.1f,
                0.2f,
                0.2f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.5f,
                1.0f
            };
            return emitter;
        }

        /// <summary>
        /// 200 InitialParticles with a 1 ms emitter life leave at a fixed speed of 2 in every
        /// direction (theta 0 to 180, full phi). EjectionOffset 1.1 starts them 1.1 units out.
        /// </summary>
        protected static T3DParticleEmitter CreatePuGrowEmitter()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 200;
            emitterData.EjectionPeriodMS = 7;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 2f;
            emitterData.VelocityVariance = 0f;
            emitterData.EjectionOffset = 1.1f;
            emitterData.ThetaMin = 0f;
            emitterData.ThetaMax = 180f;
            emitterData.PhiReferenceVel = 0f;
            emitterData.PhiVariance = 360f;
            emitterData.OrientParticles = true;
            emitterData.LifetimeMS = 1;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\smoke";
            particleData.DragCoefficient = 0f;
            particleData.GravityCoefficient = 0f;
            particleData.InheritedVelFactor = 0.0f;
            particleData.WindCoefficient = 0.0f;
            particleData.ConstantAccleration = 0f;
            particleData.LifeTimeMS = 750;
            particleData.LifeTimeVarianceMS = 150;
            particleData.SpinSpeed = 10000f;
            particleData.SpinRandomMin = 0f;
            particleData.SpinRandomMax = 0f;
            particleData.UseInvAlpha = true;
            // Gold colour at alpha 1, 0.5 and 0, with size growing from 0.7 to 1 in the second
            // half of a 750 ms life (150 ms variance).
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(1f, 0.84f, 0.45f, 1f),
                new Microsoft.Xna.Framework.Vector4(1f, 0.84f, 0.45f, 0.5f),
                new Microsoft.Xna.Framework.Vector4(1f, 0.84f, 0.45f, 0f)
            };
            particleData.Sizes = new float[]
            {
                0.7f,
                0.7f,
                1.0f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.5f,
                1.0f
            };
            return emitter;
        }

        /// <summary>
        /// Returns one new emitter for each of the four listed PowerUpType values. Any other value
        /// returns null, so callers must check before building a node from it.
        /// </summary>
        public static T3DParticleEmitter CreatePowerUps(PowerUpType type)
        {
            switch (type)
            {
                case PowerUpType.SuperBoost:
                    return CreatePuBoostEmitter();
                case PowerUpType.SuperGrow:
                    return CreatePuGrowEmitter();
                case PowerUpType.SuperJump:
                    return CreatePuJumpEmitter();
                case PowerUpType.SuperStop:
                    return CreatePuStopEmitter();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Fast ring spray. Particles leave at a fixed theta of 5 and speed 22 with 2 of variance,
        /// every 5 ms for 400 ms (about 80 ejections). Its particle values equal
        /// CreateSafariEmitterB's except for colour.
        /// </summary>
        protected static T3DParticleEmitter CreateBoosterBeamEmitterA()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;
            emitterData.EjectionPeriodMS = 5;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 22;
            emitterData.VelocityVariance = 2;
            emitterData.EjectionOffset = 0;
            emitterData.ThetaMin = 5f;
            emitterData.ThetaMax = 5f;
            emitterData.PhiReferenceVel = 0f;
            emitterData.PhiVariance = 360f;
            emitterData.LifetimeMS = 400;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\splash";
            particleData.DragCoefficient = 2.0f;
            particleData.GravityCoefficient = -0.05f;
            particleData.InheritedVelFactor = 0.0f;
            particleData.ConstantAccleration = 0f;
            particleData.LifeTimeMS = 400;
            particleData.LifeTimeVarianceMS = 100;
            particleData.UseInvAlpha = false;

            particleData.SpinRandomMin = -90.0f;
            particleData.SpinRandomMax = 500.0f;

            // Red-orange shifts to yellow while alpha falls through 1, 0.5 and 0.
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(1.0f, 0.2f, 0.0f, 1.0f),
                new Microsoft.Xna.Framework.Vector4(1.0f, 0.8f, 0.1f, 0.5f),
                new Microsoft.Xna.Framework.Vector4(1f, 1f, 0.2f, 0.0f)
            };

            particleData.Sizes = new float[]
            {
                0.6f,
                0.6f,
                0.9f
            };

            particleData.Times = new float[]
            {
                0.0f,
                0.5f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// Shares drag 1, gravity 0.2 and inherited factor 0.2 with the lava splash droplets, but
        /// lives 400 ms, is size 0.2, green, and has UseInvAlpha false. The emitter runs 100 ms,
        /// ejecting every 1 ms at 11 with 1 of variance over theta 10 to 20.
        /// </summary>
        protected static T3DParticleEmitter CreateBoosterBeamEmitterB()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;
            emitterData.EjectionPeriodMS = 1;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 11;
            emitterData.VelocityVariance = 1;
            emitterData.EjectionOffset = 0;
            emitterData.ThetaMin = 10f;
            emitterData.ThetaMax = 20f;
            emitterData.PhiReferenceVel = 0f;
            emitterData.PhiVariance = 360f;
            emitterData.OrientParticles = true;
            emitterData.LifetimeMS = 100;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\splash";
            particleData.DragCoefficient = 1f;
            particleData.GravityCoefficient = 0.2f;
            particleData.InheritedVelFactor = 0.2f;
            particleData.ConstantAccleration = 0f;
            particleData.LifeTimeMS = 400;
            particleData.LifeTimeVarianceMS = 0;
            particleData.UseInvAlpha = false;

            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0.0f, 0.8f, 0.0f, 1.0f),
                new Microsoft.Xna.Framework.Vector4(0.0f, 0.6f, 0.0f, 0.5f),
                new Microsoft.Xna.Framework.Vector4(0f, 0.4f, 0f, 0.0f),
            };

            particleData.Sizes = new float[]
            {
                0.2f,
                0.2f,
                0.2f
            };

            particleData.Times = new float[]
            {
                0.0f,
                0.5f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// Ice shards, used by CreateCupBlockerExplosionEmitters for SnowyFields holes. One
        /// ejection per ms for 64 ms at 4 with 3 of variance, inside a 60-degree cone.
        /// </summary>
        protected static T3DParticleEmitter CreateCupBlockerIceEmitterA()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;

            emitterData.EjectionPeriodMS = 1;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 4f;
            emitterData.VelocityVariance = 3f;
            emitterData.ThetaMin = 0f;
            emitterData.ThetaMax = 60f;
            emitterData.PhiReferenceVel = 0.0f;
            emitterData.PhiVariance = 360f;
            emitterData.LifetimeMS = 64;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\hb_ice";
            particleData.DragCoefficient = 0.0f;
            // Gravity 1.2 and no drag let the shards fall freely for 5000 ms with 1000 ms of
            // variance. Each spins at 500 plus a random 0 to 1000, so 500 to 1500.
            particleData.GravityCoefficient = 1.2f;
            particleData.InheritedVelFactor = 0.0f;
            particleData.WindCoefficient = 0.0f;
            particleData.ConstantAccleration = 0f;
            particleData.LifeTimeMS = 5000;
            particleData.LifeTimeVarianceMS = 1000;
            particleData.SpinSpeed = 500f;
            particleData.SpinRandomMin = 0f;
            particleData.SpinRandomMax = 1000f;
            particleData.UseInvAlpha = true;
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(1f, 1f, 1f, 1f),
                new Microsoft.Xna.Framework.Vector4(1f, 1f, 1f, 1f),
                new Microsoft.Xna.Framework.Vector4(1f, 1f, 1f, 0f)
            };
            // Shards shrink to half size by 0.8 of life while fully opaque, then to a quarter as
            // they fade.
            particleData.Sizes = new float[]
            {
                0.8f,
                0.4f,
                0.2f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.8f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// Dust cloud paired with the ice shards. CreateCupBlockerStrawEmitterB and
        /// CreateCupBlockerShellEmitterB use the same values and differ only in colour. One
        /// ejection every 7 ms for 560 ms gives about 80 puffs over a hemisphere.
        /// </summary>
        protected static T3DParticleEmitter CreateCupBlockerIceEmitterB()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;
            emitterData.EjectionPeriodMS = 7;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 2.5f;
            emitterData.VelocityVariance = 2.4f;
            emitterData.EjectionOffset = 0;
            emitterData.ThetaMin = 0f;
            emitterData.ThetaMax = 90f;
            emitterData.PhiReferenceVel = 0f;
            emitterData.PhiVariance = 360f;
            emitterData.LifetimeMS = 560;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\smokeParticle";
            particleData.DragCoefficient = 0.0f;
            particleData.GravityCoefficient = 0.2f;
            particleData.InheritedVelFactor = 0.2f;
            particleData.ConstantAccleration = 0f;
            particleData.LifeTimeMS = 1500;
            particleData.LifeTimeVarianceMS = 500;

            // Only two keys, so each puff makes one straight fade from alpha 1 to 0 and grows from
            // 0.8 to 1.4 over its whole life.
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0.9f, 0.9f, 0.95f, 1f),
                new Microsoft.Xna.Framework.Vector4(0.9f, 0.9f, 0.95f, 0f)
            };

            particleData.Sizes = new float[]
            {
                0.8f,
                1.4f
            };
            particleData.Times = new float[]
            {
                0.0f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// number 0 uses the hb_straw material at sizes 0.8, 0.4 and 0.2. Any other value uses
        /// hb_strawb at three quarters of those sizes. Compared with the ice and shell debris, it
        /// ejects every 2 ms for 96 ms (about 48 ejections) at 8 with 2 of variance, and adds drag
        /// 0.5.
        /// </summary>
        protected static T3DParticleEmitter CreateCupBlockerStrawEmitterA(int number)
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;

            emitterData.EjectionPeriodMS = 2;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 8f;
            emitterData.VelocityVariance = 2f;
            emitterData.EjectionOffset = 0f;
            emitterData.ThetaMin = 0f;
            emitterData.ThetaMax = 60f;
            emitterData.PhiReferenceVel = 0.0f;
            emitterData.PhiVariance = 360f;
            emitterData.LifetimeMS = 96;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            if (number == 0)
            {
                particleData.MaterialName = "data\\particles\\hb_straw";
            }
            else
            {
                particleData.MaterialName = "data\\particles\\hb_strawb";
            }
            particleData.DragCoefficient = 0.5f;
            particleData.GravityCoefficient = 1.2f;
            particleData.InheritedVelFactor = 0.0f;
            particleData.WindCoefficient = 0.0f;
            particleData.ConstantAccleration = 0f;
            particleData.LifeTimeMS = 5000;
            particleData.LifeTimeVarianceMS = 1000;
            particleData.SpinSpeed = 500f;
            particleData.SpinRandomMin = 0f;
            particleData.SpinRandomMax = 1000f;
            particleData.UseInvAlpha = true;
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(1f, 1f, 1f, 1f),
                new Microsoft.Xna.Framework.Vector4(1f, 1f, 1f, 1f),
                new Microsoft.Xna.Framework.Vector4(1f, 1f, 1f, 0f)
            };
            // This tests number the same way as the material choice above, so hb_strawb always
            // gets the smaller sizes and hb_straw the larger.
            if(number == 0 )
            {
                particleData.Sizes = new float[]
                {
                    0.8f,
                    0.4f,
                    0.2f
                };
            }
            else
            {
                particleData.Sizes = new float[]
                {
                    0.6f,
                    0.3f,
                    0.15f
                };
            }
            

            particleData.Times = new float[]
            {
                0.0f,
                0.8f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// Same dust as CreateCupBlockerIceEmitterB, in a yellow tint.
        /// </summary>
        protected static T3DParticleEmitter CreateCupBlockerStrawEmitterB()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;
            emitterData.EjectionPeriodMS = 7;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 2.5f;
            emitterData.VelocityVariance = 2.4f;
            emitterData.EjectionOffset = 0;
            emitterData.ThetaMin = 0f;
            emitterData.ThetaMax = 90f;
            emitterData.PhiReferenceVel = 0f;
            emitterData.PhiVariance = 360f;
            emitterData.LifetimeMS = 560;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\smokeParticle";
            particleData.DragCoefficient = 0.0f;
            particleData.GravityCoefficient = 0.2f;
            particleData.InheritedVelFactor = 0.2f;
            particleData.ConstantAccleration = 0f;
            particleData.LifeTimeMS = 1500;
            particleData.LifeTimeVarianceMS = 500;

            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0.781f, 0.779f, 0.055f, 1f),
                new Microsoft.Xna.Framework.Vector4(0.781f, 0.779f, 0.055f, 0f)
            };

            particleData.Sizes = new float[]
            {
                0.8f,
                1.4f
            };
            particleData.Times = new float[]
            {
                0.0f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// Shell fragments for LavaIslands holes. Same as CreateCupBlockerIceEmitterA except for
        /// speed 3 with 3 of variance and the hb_shellb material; with the variance equal to the
        /// speed, some fragments barely move.
        /// </summary>
        protected static T3DParticleEmitter CreateCupBlockerShellEmitterA()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;

            emitterData.EjectionPeriodMS = 1;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 3f;
            emitterData.VelocityVariance = 3f;
            emitterData.EjectionOffset = 0f;
            emitterData.ThetaMin = 0f;
            emitterData.ThetaMax = 60f;
            emitterData.PhiReferenceVel = 0.0f;
            emitterData.PhiVariance = 360f;
            emitterData.LifetimeMS = 64;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\hb_shellb";
            particleData.DragCoefficient = 0.0f;
            particleData.GravityCoefficient = 1.2f;
            particleData.InheritedVelFactor = 0.0f;
            particleData.WindCoefficient = 0.0f;
            particleData.ConstantAccleration = 0f;
            particleData.LifeTimeMS = 5000;
            particleData.LifeTimeVarianceMS = 1000;
            particleData.SpinSpeed = 500f;
            particleData.SpinRandomMin = 0f;
            particleData.SpinRandomMax = 1000f;
            particleData.UseInvAlpha = true;
            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(1f, 1f, 1f, 1f),
                new Microsoft.Xna.Framework.Vector4(1f, 1f, 1f, 1f),
                new Microsoft.Xna.Framework.Vector4(1f, 1f, 1f, 0f)
            };
            particleData.Sizes = new float[]
            {
                0.8f,
                0.4f,
                0.2f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.8f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// Same dust as CreateCupBlockerIceEmitterB, in a light grey-blue tint.
        /// </summary>
        protected static T3DParticleEmitter CreateCupBlockerShellEmitterB()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;
            emitterData.EjectionPeriodMS = 7;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 2.5f;
            emitterData.VelocityVariance = 2.4f;
            emitterData.EjectionOffset = 0;
            emitterData.ThetaMin = 0f;
            emitterData.ThetaMax = 90f;
            emitterData.PhiReferenceVel = 0;
            emitterData.PhiVariance = 360f;
            emitterData.LifetimeMS = 560;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\smokeParticle";
            particleData.DragCoefficient = 0.0f;
            particleData.GravityCoefficient = 0.2f;
            particleData.InheritedVelFactor = 0.2f;
            particleData.ConstantAccleration = 0f;
            particleData.LifeTimeMS = 1500;
            particleData.LifeTimeVarianceMS = 500;

            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0.863f, 0.875f, 0.902f, 1f),
                new Microsoft.Xna.Framework.Vector4(0.863f, 0.875f, 0.902f, 0f)
            };

            particleData.Sizes = new float[]
            {
                0.8f,
                1.4f
            };
            particleData.Times = new float[]
            {
                0.0f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// Reads the style of whatever hole GameModeInfo reports as current at call time, so the
        /// same call can return different debris on different holes. LavaIslands and SnowyFields
        /// each get two emitters (fragments plus dust); the straw branch gets three.
        /// </summary>
        public static T3DParticleEmitter[] CreateCupBlockerExplosionEmitters()
        {
            HoleStyle style = GameModeInfo.GetCurrentHole().holeStyle;
            switch (style)
            {
                case HoleStyle.LavaIslands:
                    return (new T3DParticleEmitter[]
                        {
                            CreateCupBlockerShellEmitterA()
                            ,CreateCupBlockerShellEmitterB()
                        });
                case HoleStyle.SnowyFields:
                    return (new T3DParticleEmitter[]
                        {
                            CreateCupBlockerIceEmitterA()
                            ,CreateCupBlockerIceEmitterB()
                        });
                // GoldenHills shares the default branch, so any HoleStyle without its own case
                // gets straw debris.
                case HoleStyle.GoldenHills:
                default:
                    return (new T3DParticleEmitter[]
                        {
                            CreateCupBlockerStrawEmitterA(0)
                            ,CreateCupBlockerStrawEmitterA(1)
                            ,CreateCupBlockerStrawEmitterB()
                        });
            }
        }

        /// <summary>
        /// Ring of sparks. Particles leave at a fixed theta of 20 and fixed speed 9, every 4 ms for
        /// 200 ms (about 50 ejections). number 0 picks a mid-blue and any other value a cyan, both
        /// with the same alpha keys.
        /// </summary>
        public static T3DParticleEmitter CreateSafariEmitterA(int number)
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;

            emitterData.EjectionPeriodMS = 4;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 9;
            emitterData.VelocityVariance = 0;
            emitterData.EjectionOffset = 0;
            emitterData.ThetaMin = 20f;
            emitterData.ThetaMax = 20f;
            emitterData.PhiReferenceVel = 0f;
            emitterData.PhiVariance = 360f;
            emitterData.LifetimeMS = 200;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\spark";
            particleData.DragCoefficient = 0.0f;
            // Gravity 1.2, no drag, a 1600 ms life with 200 ms of variance, and a fixed spin of
            // 10000.
            particleData.GravityCoefficient = 1.2f;
            particleData.InheritedVelFactor = 0.0f;
            particleData.WindCoefficient = 0.0f;
            particleData.ConstantAccleration = 0f;
            particleData.LifeTimeMS = 1600;
            particleData.LifeTimeVarianceMS = 200;
            particleData.SpinSpeed = 10000f;
            particleData.SpinRandomMin = 0f;
            particleData.SpinRandomMax = 0f;
            particleData.UseInvAlpha = true;
            if (number == 0)
            {
                particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0.33f, 0.53f, 1f, 1f),
                new Microsoft.Xna.Framework.Vector4(0.33f, 0.53f, 1f, 0.4f),
                new Microsoft.Xna.Framework.Vector4(0.33f, 0.53f, 1f, 0f)
            };
            }
            else
            {
                particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0.24f, 0.9f, 1f, 1f),
                new Microsoft.Xna.Framework.Vector4(0.24f, 0.9f, 1f, 0.4f),
                new Microsoft.Xna.Framework.Vector4(0.24f, 0.9f, 1f, 0f)
            };
            }
            particleData.Sizes = new float[]
            {
                0.8f,
                0.4f,
                0.2f
            };
            particleData.Times = new float[]
            {
                0.0f,
                0.8f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// Particle values match CreateBoosterBeamEmitterA's apart from the cyan colour. The
        /// emitter ejects every 5 ms for 250 ms at 6 with 4 of variance, at a fixed theta of 5.
        /// </summary>
        public static T3DParticleEmitter CreateSafariEmitterB()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 1;
            emitterData.EjectionPeriodMS = 5;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 6;
            emitterData.VelocityVariance = 4;
            emitterData.EjectionOffset = 0;
            emitterData.ThetaMin = 5f;
            emitterData.ThetaMax = 5f;
            emitterData.PhiReferenceVel = 0f;
            emitterData.PhiVariance = 360f;
            emitterData.LifetimeMS = 250;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\splash";
            particleData.DragCoefficient = 2.0f;
            particleData.GravityCoefficient = -0.05f;
            particleData.InheritedVelFactor = 0.0f;
            particleData.ConstantAccleration = 0f;
            particleData.LifeTimeMS = 400;
            particleData.LifeTimeVarianceMS = 100;
            particleData.UseInvAlpha = false;

            particleData.SpinRandomMin = -90.0f;
            particleData.SpinRandomMax = 500.0f;

            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0.24f, 0.9f, 1f, 1f),
                new Microsoft.Xna.Framework.Vector4(0.24f, 0.9f, 1f, 0.5f),
                new Microsoft.Xna.Framework.Vector4(0.24f, 0.9f, 1f, 0.0f)
            };

            particleData.Sizes = new float[]
            {
                0.6f,
                0.6f,
                0.9f
            };

            particleData.Times = new float[]
            {
                0.0f,
                0.5f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// 50 InitialParticles with a 1 ms emitter life and a 7 ms period, at speed 2 with 1 of
        /// variance inside a 60-degree cone. The particles make a two-key blue fade while growing
        /// from 0.5 to 1.
        /// </summary>
        public static T3DParticleEmitter CreateSafariEmitterC()
        {
            T3DParticleEmitter emitter = new T3DParticleEmitter();

            T3DParticleEmitterData emitterData = new T3DParticleEmitterData();
            emitter.ParticleEmitterData = emitterData;

            emitterData.InitialParticles = 50;
            emitterData.EjectionPeriodMS = 7;
            emitterData.PeriodVarianceMS = 0;
            emitterData.EjectionVelocity = 2;
            emitterData.VelocityVariance = 1;
            emitterData.EjectionOffset = 0;
            emitterData.ThetaMin = 0f;
            emitterData.ThetaMax = 60f;
            emitterData.PhiReferenceVel = 0f;
            emitterData.PhiVariance = 360f;
            emitterData.LifetimeMS = 1;

            T3DParticleData particleData = new T3DParticleData();
            emitterData.ParticleData = particleData;

            particleData.MaterialName = "data\\particles\\smokeParticle";
            particleData.DragCoefficient = 0f;
            particleData.GravityCoefficient = 0.2f;
            particleData.InheritedVelFactor = 0.2f;
            particleData.ConstantAccleration = 0f;
            particleData.LifeTimeMS = 750;
            particleData.LifeTimeVarianceMS = 150;

            particleData.Colors = new Microsoft.Xna.Framework.Vector4[]
            {
                new Microsoft.Xna.Framework.Vector4(0f, 0.2f, 1f, 1f),
                new Microsoft.Xna.Framework.Vector4(0f, 0.2f, 1f, 0f)
            };

            particleData.Sizes = new float[]
            {
                0.5f,
                1.0f
            };
            particleData.Times = new float[]
            {
                0.0f,
                1.0f
            };

            return emitter;
        }

        /// <summary>
        /// Wraps the given emitters in a new TorqueObject: a scene component holds position and
        /// rotation, and a particle effect component carries the emitters. Returns null when
        /// Game.Instance.RegisterCleanup rejects the object, so callers must handle a null result.
        /// Each factory call builds new emitters, so each node can be given its own.
        /// </summary>
        public static GarageGames.Torque.Core.TorqueObject BuildEmitterNode(Microsoft.Xna.Framework.Vector3 position, Microsoft.Xna.Framework.Quaternion rotation, params T3DParticleEmitter[] emitters)
        {
            GarageGames.Torque.Core.TorqueObject obj = new GarageGames.Torque.Core.TorqueObject();
            // The object's AutoName is also given to both components below as their group name, so
            // the scene component and the effect component share one scene group.
            obj.Name = obj.AutoName;

            GarageGames.Torque.T3D.T3DSceneComponent posComp = new GarageGames.Torque.T3D.T3DSceneComponent();
            posComp.SceneGroup = obj.AutoName;
            posComp.Position = position;
            // The rotation can come from CalcAxisQuaternion, which turns a direction vector into a
            // quaternion of this type.
            posComp.Rotation = rotation;

            obj.Components.AddComponent(posComp);

            GarageGames.Torque.T3D.T3DParticleEffectComponent rootEffect = new GarageGames.Torque.T3D.T3DParticleEffectComponent();
            rootEffect.SceneGroupName = obj.AutoName;
            // Emitters are added in array order. An empty params list gives an effect with no
            // emitters, and a null array makes this foreach throw.
            foreach (T3DParticleEmitter emitter in emitters)
            {
                rootEffect.AddEmitter(emitter);
            }
            rootEffect.DeleteWhenFinished = true;

            obj.Components.AddComponent(rootEffect);

            // Registration is the last step, after both components are attached. If it fails, the
            // fully built object is dropped and null is returned.
            if (!Game.Instance.RegisterCleanup(obj))
                return null;
            return obj;
        }

        /// <summary>
        /// Builds a rotation whose Backward (local +Z) axis points along axisZ, with Right and Up
        /// perpendicular to it, and returns it as a quaternion. For example, axisZ = (1,0,0) takes
        /// the helper (0,0,1) and gives Right = (0,-1,0) and Up = (0,0,-1). axisZ must be non-zero:
        /// a zero vector leaves both cross products zero, and no direction can be recovered when
        /// they are normalised.
        /// </summary>
        public static Microsoft.Xna.Framework.Quaternion CalcAxisQuaternion(Microsoft.Xna.Framework.Vector3 axisZ)
        {
            Microsoft.Xna.Framework.Matrix rot;
            // Starts from a zeroed matrix. The Right, Backward and Up rows set below are what
            // CreateFromRotationMatrix builds the rotation from.
            rot = new Microsoft.Xna.Framework.Matrix();

            Microsoft.Xna.Framework.Vector3 axisX;
            // A helper axis is needed for the cross product. If axisZ is almost parallel to +Z or
            // -Z (|Z| > 0.95 of its length), crossing it with +Z would give a near-zero vector, so
            // +Y is used instead. For example, axisZ = (0,0,1), (0,0,-1) and (0,0,0.5) take
            // (0,1,0), while a sloped normal such as (0.32,0,0.95) still takes (0,0,1).
            Microsoft.Xna.Framework.Vector3 axisY = (Math.Abs(axisZ.Z) > 0.95 * axisZ.Length()) ? new Microsoft.Xna.Framework.Vector3(0, 1, 0) : new Microsoft.Xna.Framework.Vector3(0, 0, 1);

            // X = Z × helper, then Y = Z × X, gives three mutually perpendicular axes. For axisZ =
            // (0,0,1), the helper (0,1,0) gives X = (-1,0,0) and Y = (0,-1,0), which is a half
            // turn about Z rather than the identity.
            axisX = Microsoft.Xna.Framework.Vector3.Cross(axisZ, axisY);
            axisY = Microsoft.Xna.Framework.Vector3.Cross(axisZ, axisX);

            // Normalising after the cross products is enough, because scaling does not change a
            // direction. axisZ is a Vector3 struct passed by value, so the caller's vector is not
            // changed.
            axisX.Normalize();
            axisY.Normalize();
            axisZ.Normalize();

            // Since Y = Z × X, X × Y points along Z, so Right, Up and Backward form the
            // right-handed set that XNA matrices use.
            rot.Right = axisX;
            rot.Backward = axisZ;
            rot.Up = axisY;

            return Microsoft.Xna.Framework.Quaternion.CreateFromRotationMatrix(rot);
        }
    }
}
