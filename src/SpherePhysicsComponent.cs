using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using Microsoft.Xna.Framework;

namespace NsMinigolf
{
    /// <summary>
    /// The ball's rigid-sphere physics.
    /// </summary>
    public class SpherePhysicsComponent : TorqueComponent, ITickObject
    {
        public static double DefaultRadius = 0.2;

        protected List<SpherePhysicsContact> _contacts = new List<SpherePhysicsContact>();

        public string SceneGroupName { get; set; }
        public float Mass { get; set; }
        public float Radius { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 Velocity { get; set; }
        public Vector3 Omega { get; set; }
        public float SlipMagnitude { get; protected set; }
        public bool PhysicsActive { get; set; }
        public int CrushCount { get; protected set; }
        public int ContactCount { get; protected set; }
        public List<SpherePhysicsContact> Contacts { get { return _contacts; } }
        public SpherePhysicsContact BestContact { get; protected set; }

        public void SetPhysicsActive(bool active)
        {
            PhysicsActive = active;
        }

        public void ClearPhysics()
        {
            Velocity = Vector3.Zero;
            Omega = Vector3.Zero;
            PhysicsActive = false;
        }

        public void ApplyImpulse(Vector3 impulse)
        {
            Velocity += impulse / Mass;
        }

        public bool AtRest()
        {
            return true;
        }

        public bool AlmostAtRest()
        {
            return true;
        }

        public void ResetRest()
        {
        }

        public Vector3 Forward()
        {
            return Vector3.UnitY;
        }

        public void ProcessTick(Move move, float dt)
        {
        }

        public void InterpolateTick(float k)
        {
        }
    }
}
