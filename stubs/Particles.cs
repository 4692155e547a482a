// Stand-in for the engine's particles (GarageGames.Torque.T3D particle types): emitters keep their
// data and count their lifetime, so an effect that deletes itself when finished leaves the database
// once its emitters and their last particles are done. No particle is simulated or drawn.
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using Microsoft.Xna.Framework;

namespace GarageGames.Torque.T3D
{
	public class T3DParticleData
	{
		public string MaterialName { get; set; }
		public float DragCoefficient { get; set; }
		public float WindCoefficient { get; set; }
		public float GravityCoefficient { get; set; }
		public float InheritedVelFactor { get; set; }
		public float ConstantAccleration { get; set; }
		public int LifeTimeMS { get; set; }
		public int LifeTimeVarianceMS { get; set; }
		public bool UseInvAlpha { get; set; }
		public float SpinSpeed { get; set; }
		public float SpinRandomMin { get; set; }
		public float SpinRandomMax { get; set; }
		public Vector4[] Colors { get; set; }
		public float[] Sizes { get; set; }
		public float[] Times { get; set; }
	}

	public class T3DParticleEmitterData
	{
		public int InitialParticles { get; set; }
		public int EjectionPeriodMS { get; set; }
		public int PeriodVarianceMS { get; set; }
		public float EjectionVelocity { get; set; }
		public float VelocityVariance { get; set; }
		public float EjectionOffset { get; set; }
		public float ThetaMin { get; set; }
		public float ThetaMax { get; set; }
		public float PhiReferenceVel { get; set; }
		public float PhiVariance { get; set; }
		public bool OrientParticles { get; set; }

		/// <summary>
		/// How long the emitter emits; 0 is for ever.
		/// </summary>
		public int LifetimeMS { get; set; }
		public T3DParticleData ParticleData { get; set; }
	}

	public class T3DParticleEmitter
	{
		float _ageMS;

		public T3DParticleEmitterData ParticleEmitterData { get; set; }
		public Vector3 Velocity { get; set; }

		public void Reset(bool initialParticles) { _ageMS = 0; }

		/// <summary>
		/// Ages the emitter; true once it has stopped emitting and its last particle has died.
		/// </summary>
		internal bool Advance(float dtMS)
		{
			_ageMS += dtMS;
			T3DParticleEmitterData data = ParticleEmitterData;
			if (data == null || data.LifetimeMS == 0)
				return false;
			int particleLife = data.ParticleData == null ? 0 : data.ParticleData.LifeTimeMS + data.ParticleData.LifeTimeVarianceMS;
			return _ageMS >= data.LifetimeMS + particleLife;
		}
	}

	public class T3DParticleEffectComponent : TorqueComponent, ITickObject
	{
		readonly List<T3DParticleEmitter> _emitters = new List<T3DParticleEmitter>();

		public string SceneGroupName { get; set; }
		public bool DeleteWhenFinished { get; set; }
		public List<T3DParticleEmitter> Emitters { get { return _emitters; } }

		public void AddEmitter(T3DParticleEmitter emitter) { _emitters.Add(emitter); }

		protected override bool _OnRegister(TorqueObject owner)
		{
			if (!base._OnRegister(owner))
				return false;
			ProcessList.Instance.AddTickCallback(owner, this);
			return true;
		}

		public void ProcessTick(Move move, float dt)
		{
			bool finished = true;
			foreach (T3DParticleEmitter emitter in _emitters.ToArray())
				finished &= emitter.Advance(dt * 1000.0f);
			if (finished && DeleteWhenFinished)
				TorqueObjectDatabase.Instance.Unregister(Owner);
		}

		public void InterpolateTick(float k) { }
	}
}
