using System.Collections.Generic;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.RenderManager;
using GarageGames.Torque.T3D;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Platform;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Util;
using GarageGames.Torque.T2D;
using GarageGames.Torque.XNA;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Materials;

namespace NsMinigolf
{
    /// <summary>
    /// The base static TSShape information. This shape information is derived from a static TSShape
    /// </summary>
    public struct Poly
    {
		/// <summary>
        /// Vertex A
        /// </summary>
		public Vector3 VertexA;
		
		/// <summary>
        /// Vertex B
        /// </summary>
		public Vector3 VertexB;
		
		/// <summary>
        /// Vertex C
        /// </summary>
		public Vector3 VertexC;

        /// <summary>
        /// This stores the calculated body plane
        /// </summary>
		public Plane Plane;
		
        /// <summary>
        /// The texture attached to the polygon.
        /// </summary>
		public uint Material;
		
		/// <summary>
        /// This simply verifies if the points has already been transformed already.
        /// </summary>
        public bool Transformed;

        /// <summary>
        /// The mesh this face is a part of.
        /// </summary>
        public StaticMesh Mesh;

        /// <summary>
        /// Initializes a poly configuration.
        /// </summary>
        /// <param name="A">Vertex A</param>
        /// <param name="B">Vertex B</param>
        /// <param name="C">Vertex C</param>
        /// <param name="transformed">A boolean representing whether the Vertex points
        /// are in world space.</param>
        /// <param name="material">An integer token for the polygons material type
        /// based on texture name</param>
        public Poly(StaticMesh mesh, Vector3 A, Vector3 B, Vector3 C, bool transformed, uint material)
        {
            Mesh = mesh;
            VertexA = A;
            VertexB = B;
            VertexC = C;
            // The plane comes from the winding A, B, C, and the ray test only counts faces whose
            // normal points against the ray.
            Plane = new Plane(A, B, C);
            Material = material;
            Transformed = transformed;
        }

        /// <summary>
        /// Empty placeholder with zero vertices and a default plane, used as the out value when a
        /// ray hits nothing.
        /// </summary>
        public Poly(StaticMesh mesh, uint material)
        {
            Mesh = mesh;
            VertexA = VertexB = VertexC = new Vector3(0.0f);
            Plane = new Plane();
            Material = material;
            Transformed = false;
        }

        /// <summary>
        /// Any index outside 0..2 falls back to vertex A.
        /// </summary>
        public Vector3 GetVertex(int i)
        {
            switch (i)
            {
                case 0: return VertexA;
                case 1: return VertexB;
                case 2: return VertexC;
            }
            return VertexA;
        }

        /// <summary>
        /// Moves the vertices into the space of the given matrix and rebuilds the plane from the
        /// new points. It does not set Transformed, so calling it twice applies the matrix twice.
        /// </summary>
        public void ApplyTransform(ref Matrix transform)
        {
            Vector3 a = MatrixUtil.MatMulP(ref VertexA, ref transform);
            Vector3 b = MatrixUtil.MatMulP(ref VertexB, ref transform);
            Vector3 c = MatrixUtil.MatMulP(ref VertexC, ref transform);

            VertexA = a;
            VertexB = b;
            VertexC = c;
            Plane = new Plane(a, b, c);
        }

        /// <summary>
        /// Moves the face into world space using its mesh's current scene transform, at most once.
        /// Mesh must be non-null here.
        /// </summary>
        public void ApplyTransform()
        {
            if (Transformed)
                return;

            Matrix t = Mesh.SceneComponent.Transform;
            ApplyTransform(ref t);
            Transformed = true;
        }

    }

	/// <summary>
	/// A collection of static TSShape polygons.
	/// </summary>
    public class StaticMesh
    {
        /// <summary>
        /// The game object this mesh is attached to.
        /// </summary>
        public TorqueObject Owner = null;

        /// <summary>
        /// A list of polygons in object space.
        /// </summary>
        public List<Poly> PolyList;

        /// <summary>
        /// The rendering component
        /// </summary>
        public T3DStaticTSRenderComponent StaticTs = null;

        /// <summary>
        /// The scene component..
        /// </summary>
        public T3DSceneComponent SceneComponent = null;
    }
}
