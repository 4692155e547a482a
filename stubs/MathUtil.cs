// Stand-in for the engine's math helpers (GarageGames.Torque.MathUtil): boxes and row-vector
// matrix products, as XNA computes them.
using System;
using Microsoft.Xna.Framework;

namespace GarageGames.Torque.MathUtil
{
	/// <summary>
	/// An axis-aligned box; Min and Max are its only fields.
	/// </summary>
	public struct Box3F
	{
		public Vector3 Min;
		public Vector3 Max;

		public Box3F(Vector3 min, Vector3 max)
		{
			Min = min;
			Max = max;
		}

		public Box3F(float minX, float minY, float minZ, float maxX, float maxY, float maxZ)
		{
			Min = new Vector3(minX, minY, minZ);
			Max = new Vector3(maxX, maxY, maxZ);
		}

		public Vector3 Center { get { return (Min + Max) * 0.5f; } }

		public void Extend(Vector3 point)
		{
			Min = Vector3.Min(Min, point);
			Max = Vector3.Max(Max, point);
		}

		public bool Overlaps(ref Box3F box)
		{
			return Min.X <= box.Max.X && Max.X >= box.Min.X
				&& Min.Y <= box.Max.Y && Max.Y >= box.Min.Y
				&& Min.Z <= box.Max.Z && Max.Z >= box.Min.Z;
		}
	}

	/// <summary>
	/// A screen rectangle, only handed through GUIControl.OnRender.
	/// </summary>
	public struct RectangleF { }

	public static class MatrixUtil
	{
		public static Vector3 MatMulP(ref Vector3 point, ref Matrix m) { return Vector3.Transform(point, m); }

		public static Vector3 MatMulV(ref Vector3 vector, ref Matrix m) { return Vector3.TransformNormal(vector, m); }

		/// <summary>
		/// A transform at pos whose forward axis (Y, as the game's frames use) points along dir.
		/// </summary>
		public static Matrix CreateAimedTransform(Vector3 pos, Vector3 dir)
		{
			Vector3 forward = dir.LengthSquared() > 0 ? Vector3.Normalize(dir) : Vector3.UnitY;
			Vector3 up = System.Math.Abs(forward.Z) < 0.999f ? Vector3.UnitZ : Vector3.UnitX;
			Vector3 right = Vector3.Normalize(Vector3.Cross(forward, up));
			up = Vector3.Cross(right, forward);
			Matrix m = Matrix.Identity;
			m.Right = right;
			m.Up = forward;
			m.Backward = up;
			m.Translation = pos;
			return m;
		}
	}
}
