// Stand-in for the engine's renderer (GarageGames.Torque.Materials, .RenderManager, .SceneGraph
// render state, .GFX): materials keep their settings and the material registry is real, but nothing
// is drawn, no effect is loaded and the material hooks are never called.
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Materials;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.RenderManager;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GarageGames.Torque.Materials
{
	/// <summary>
	/// Marks a material that draws a texture.
	/// </summary>
	public interface ITextureMaterial { }

	public class MaterialInstanceData { }

	public class RenderMaterial
	{
		public RenderMaterial() { }

		public string Name { get; set; }
		public string NameMapping { get; set; }
		public string EffectFilename { get; set; }
		/// <summary>
		/// Effect is always null here, while the engine's material returns the effect it loaded
		/// from EffectFilename; setting EffectFilename changes nothing in this stub.
		/// </summary>
		public Resource<Effect> Effect { get { return null; } }
		public bool IsTranslucent { get; set; }
		public bool IsInverseDepth { get; set; }
		public Blend SourceBlend { get; set; }
		public Blend DestinationBlend { get; set; }

		/// <summary>
		/// A copy of the same type with the same settings.
		/// </summary>
		public object Clone() { return MemberwiseClone(); }

		protected virtual string _SetupEffect(GarageGames.Torque.SceneGraph.SceneRenderState srs, MaterialInstanceData materialData) { return null; }

		protected virtual void _SetupObjectParameters(RenderInstance renderInstance, GarageGames.Torque.SceneGraph.SceneRenderState srs) { }

		protected virtual void _LoadParameters() { }

		protected virtual void _ClearParameters() { }
	}

	public class SimpleMaterial : RenderMaterial
	{
		public float Opacity { get; set; }
		public bool IsColorBlended { get; set; }
	}

	public class LightingMaterial : RenderMaterial
	{
		public float Opacity { get; set; }
		public Resource<Texture> Texture { get; set; }
	}

	/// <summary>
	/// Materials by name mapping; shared by the loader threads and the main thread.
	/// </summary>
	public static class MaterialManager
	{
		static readonly Dictionary<string, RenderMaterial> _materials = new Dictionary<string, RenderMaterial>(StringComparer.OrdinalIgnoreCase);

		public static void Add(string nameMapping, RenderMaterial material)
		{
			lock (_materials)
				_materials[nameMapping] = material;
		}

		public static RenderMaterial Lookup(string nameMapping)
		{
			RenderMaterial material;
			lock (_materials)
				return nameMapping != null && _materials.TryGetValue(nameMapping, out material) ? material : null;
		}

		/// <summary>
		/// Does nothing with content in this stub, while the engine loads the materials it
		/// registers; materials come only from MaterialManager.Add.
		/// </summary>
		public static void PreloadMaterials(object content) { }
	}

	/// <summary>
	/// No effect is loaded, so there are no parameters to find or set.
	/// </summary>
	public static class EffectManager
	{
		public static EffectParameter GetParameter(Resource<Effect> effect, string name) { return null; }
		public static void SetParameter(EffectParameter parameter, Matrix value) { }
		public static void SetParameter(EffectParameter parameter, Texture value) { }
		public static void SetParameter(EffectParameter parameter, Vector4 value) { }
		public static void SetParameter(EffectParameter parameter, Vector3 value) { }
		public static void SetParameter(EffectParameter parameter, Vector2 value) { }
		public static void SetParameter(EffectParameter parameter, float value) { }
	}
}

namespace GarageGames.Torque.RenderManager
{
	public class RenderInstance
	{
		public enum RenderInstanceType { Text }

		public RenderInstanceType Type { get; set; }
		public Matrix ObjectTransform { get; set; }
		public Box3F WorldBox { get; set; }
		public Vector3 SortPoint { get; set; }
		public bool IsSortPointSet { get; set; }
		public VertexDeclaration VertexDeclaration { get; set; }
		public float Opacity { get; set; }
		public VertexBuffer VertexBuffer { get; set; }
		public int BaseVertex { get; set; }
		public int VertexCount { get; set; }
		public int VertexSize { get; set; }
		public IndexBuffer IndexBuffer { get; set; }
		public int StartIndex { get; set; }
		public PrimitiveType PrimitiveType { get; set; }
		public int PrimitiveCount { get; set; }
		public RenderMaterial Material { get; set; }
		public TextureAddressMode UTextureAddressMode { get; set; }
		public TextureAddressMode VTextureAddressMode { get; set; }
	}

	public class SceneRenderManager
	{
		public RenderInstance AllocateInstance() { return new RenderInstance(); }
		/// <summary>
		/// Drops the instance in this stub, while the engine's render manager queues it to be
		/// drawn.
		/// </summary>
		public void AddInstance(RenderInstance instance) { }
	}
}

namespace GarageGames.Torque.SceneGraph
{
	public class SceneRenderer
	{
		internal static readonly SceneRenderer Instance = new SceneRenderer();
		readonly SceneRenderManager _renderManager = new SceneRenderManager();

		public SceneRenderManager RenderManager { get { return _renderManager; } }
	}

	public class MatrixStack
	{
		readonly Stack<Matrix> _stack = new Stack<Matrix>();

		public MatrixStack() { _stack.Push(Matrix.Identity); }

		public Matrix Top { get { return _stack.Peek(); } }
		public void Push() { _stack.Push(_stack.Peek()); }
		public void Pop() { _stack.Pop(); }
		public void MultiplyMatrixLocal(Matrix m) { _stack.Push(m * _stack.Pop()); }
	}

	public class GFXDevice
	{
		public GraphicsDevice Device { get; set; }
	}

	public class SceneRenderState
	{
		public MatrixStack World { get; set; }
		public Matrix View { get; set; }
		public Matrix Projection { get; set; }
		public Vector3 CameraPosition { get; set; }
		public BaseSceneGraph SceneGraph { get; set; }
		public GFXDevice Gfx { get; set; }
	}
}

namespace GarageGames.Torque.GFX
{
	public static class GFXVertexFormat
	{
		public static VertexDeclaration GetVertexDeclaration(GraphicsDevice device) { return VertexPositionColorTexture.VertexDeclaration; }
	}
}
