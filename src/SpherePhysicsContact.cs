/*
 * Holds the data for one contact in the sphere physics: the touched object, its surface physics,
 * the contact point and normal, surface and rotational velocities, normal force, distance,
 * friction values and an impulse flag. CopyTo writes all fifteen fields into an existing contact,
 * so the target instance is filled rather than replaced.
 */
using System;
using GarageGames;
using GarageGames.Torque.Core;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Util;
using GarageGames.Torque.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.Materials;

namespace NsMinigolf
{
    /// <summary>
    /// The Contact object used by the SpherePhysics Project
    /// </summary>
    public class SpherePhysicsContact
    {
        public TorqueObject Object;
        public bool IsBall;
        public Vector3 Position;
        public Vector3 Normal;
        public Vector3 SurfaceVelocity;
        public Vector3 RotVelocity;
        public Vector3 SurfaceFrictionVelocity;
        public double NormalForce;
        public double ContactDistance;
        public double StaticFriction;
        public double KineticFriction;
        public Vector3 AtC;
        public double AtCMag;
        public bool ImpulseApplied;
        public PhysicalSurfaceDefinition Physics;

        /// <summary>
        /// Copies the values contained in the contact to another contact.
        /// </summary>
        public void CopyTo(
            ref SpherePhysicsContact c)
        {
            // The target c must already exist, or this line throws a NullReferenceException.
            // Object and Physics are references, so both contacts then share those instances,
            // while the Vector3 fields are structs and are copied by value.
            c.Object = Object;
            c.IsBall = IsBall;
            c.Position = Position;
            c.Normal = Normal;
            c.SurfaceVelocity = SurfaceVelocity;
            c.RotVelocity = RotVelocity;
            c.SurfaceFrictionVelocity = SurfaceFrictionVelocity;
            c.NormalForce = NormalForce;
            c.ContactDistance = ContactDistance;
            c.StaticFriction = StaticFriction;
            c.KineticFriction = KineticFriction;
            c.AtC = AtC;
            c.AtCMag = AtCMag;
            c.ImpulseApplied = ImpulseApplied;
            c.Physics = Physics;
        }

    }
}
