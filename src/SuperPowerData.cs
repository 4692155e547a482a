/*
 * Holds the settings for one super power: its name and description, an optional effect shape,
 * sound and particle flag, timing flags, and impact, minimum-impact, stop and spin values. Each of
 * the four constructors assigns every field. They differ only in which fields come from arguments
 * and which default to zero vectors, false or null. The three longer constructors turn a non-null
 * shape name into a path under the shapes images folder, while the shortest one leaves FxShape
 * null.
 */
using Microsoft.Xna.Framework;
using GarageGames.Torque.T3D;
using GarageGames.Torque.XNA;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using Microsoft.Xna.Framework.Graphics;

namespace NsMinigolf
{
	public struct SuperPowerData
	{
		public string Name;
		public string Desc;
		public bool EveryFrame;
		public bool NeedsTrigger;
		public float Time;
		public string FxShape;
		public bool FxParticle;
		public string FxSound;
		public Vector3 Impact;
		public Vector3 MinImpact;
		public bool Stop;
		public Vector3 Spin;

		public SuperPowerData(string name, string desc)
		{
			Name = name;
			Desc = desc;
			EveryFrame = false;
			// In the two-argument form, NeedsTrigger is the only setting that defaults to true;
			// every other field is zero, false or null.
			NeedsTrigger = true;
			Time = 0;
			Impact = new Vector3(0, 0, 0);
			MinImpact = new Vector3(0, 0, 0);
			Stop = false;
			Spin = new Vector3(0, 0, 0);
			FxShape = null;
			FxParticle = false;
			FxSound = null;

		}

		public SuperPowerData(string name, string desc, string fxShape, string fxSound, bool fxParticle, bool everyFrame, bool trigger, float time)
		{
			Name = name;
			Desc = desc;
			EveryFrame = everyFrame;
			NeedsTrigger = trigger;
			Time = time;
			Impact = new Vector3(0, 0, 0);
			MinImpact = new Vector3(0, 0, 0);
			Stop = false;
			Spin = new Vector3(0, 0, 0);

			// A null name stays null rather than becoming a bare folder path; a name such as
			// "ring" becomes "data\\shapes\\images\\ring".
			FxShape = fxShape == null ? null : "data\\shapes\\images\\" + fxShape;
			FxParticle = fxParticle;
			FxSound = fxSound;
		}

		public SuperPowerData(string name, string desc, string fxShape, string fxSound, bool fxParticle, bool everyFrame, bool trigger, float time, bool stopFirst, Vector3 impact, Vector3 minImpact)
		{
			Name = name;
			Desc = desc;
			EveryFrame = everyFrame;
			NeedsTrigger = trigger;
			Time = time;
			// Only this overload takes Stop and MinImpact from arguments; Spin stays zero here.
			Stop = stopFirst;
			Impact = impact;
			MinImpact = minImpact;
			Spin = new Vector3(0, 0, 0);
			
			FxShape = fxShape == null ? null : "data\\shapes\\images\\" + fxShape;
			FxParticle = fxParticle;
			FxSound = fxSound;
		}

		public SuperPowerData(string name, string desc, string fxShape, string fxSound, bool fxParticle, bool everyFrame, bool trigger, float time, Vector3 impact, Vector3 spin)
		{
			Name = name;
			Desc = desc;
			EveryFrame = everyFrame;
			NeedsTrigger = trigger;
			Time = time;
			// Only this overload sets Spin; Stop is false and MinImpact is zero.
			Spin = spin;
			Impact = impact;
			Stop = false;
			MinImpact = new Vector3(0, 0, 0);

			FxShape = fxShape == null ? null : "data\\shapes\\images\\" + fxShape;
			FxParticle = fxParticle;
			FxSound = fxSound;
		}
	}
}
