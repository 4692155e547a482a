using System;
using Microsoft.Xna.Framework;

namespace NsMinigolf
{
    /// <summary>
    /// Extension helpers. Named apart from XNA's MathHelper, which the game's files use unqualified.
    /// </summary>
    static class MathExtensions
    {
        public static Vector3 ToVector3(this Vector4 vec)
        {
            return new Vector3(vec.X, vec.Y, vec.Z);
        }

        /// <summary>
        /// Returns the axis in X, Y, Z and the angle in radians in W. An identity rotation (W == 1
        /// or -1, or rounded just past either) gives the Z axis with angle 0, which avoids
        /// dividing by zero, or the root of a negative number, below.
        /// </summary>
        public static Vector4 ToAngAxis(this Quaternion quat)
        {
            Vector4 ret = new Vector4();
            
            if (Math.Abs(quat.W) >= 1.0)
                return new Vector4(0, 0, 1, 0);

            // This is sin(angle/2), the length of the vector part. For example W = 0.7071 gives x
            // ≈ 0.7071 and an angle of π/2.
            float x = (float) Math.Sqrt(1 - quat.W * quat.W);
            ret.W = 2.0f * (float) Math.Acos(quat.W);
            ret.X = quat.X / x;
            ret.Y = quat.Y / x;
            ret.Z = quat.Z / x;

            return ret;
        }

    }
}
