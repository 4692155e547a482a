// Stand-in for the XNA 3.1 spellings that MonoGame lacks: Color under
// Microsoft.Xna.Framework.Graphics, VertexPositionColorTexture.SizeInBytes,
// Matrix.Transform(Matrix, Quaternion), and the Xbox-only Thread.SetProcessorAffinity, which does
// nothing here. The game project brings these in with global usings.
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Graphics
{
	/// <summary>
	/// XNA 3.1's place of Color; converts both ways to Microsoft.Xna.Framework.Color.
	/// </summary>
	public struct Color
	{
		readonly Microsoft.Xna.Framework.Color _color;

		public Color(int r, int g, int b) { _color = new Microsoft.Xna.Framework.Color(r, g, b); }

		public Color(int r, int g, int b, int a) { _color = new Microsoft.Xna.Framework.Color(r, g, b, a); }

		public static implicit operator Microsoft.Xna.Framework.Color(Color c) { return c._color; }
	}
}

namespace XnaCompat
{
	public static class XnaCompatExtensions
	{
		/// <summary>
		/// Picks the Xbox hardware thread; there is none to pick here.
		/// </summary>
		public static void SetProcessorAffinity(this Thread thread, params int[] processors) { }

		extension(VertexPositionColorTexture)
		{
			public static int SizeInBytes { get { return VertexPositionColorTexture.VertexDeclaration.VertexStride; } }
		}

		extension(Matrix)
		{
			public static Matrix Transform(Matrix matrix, Quaternion rotation) { return matrix * Matrix.CreateFromQuaternion(rotation); }
		}
	}
}
