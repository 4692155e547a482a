// Stand-in for the engine's 3D scene (GarageGames.Torque.T3D, .SceneGraph, .Lighting,
// .T3D.RigidCollision): scene graphs, scene components with their transforms and boxes, cameras,
// shapes, mounts, lights and animation. Nothing is drawn and no art is loaded: a shape is a blank
// placeholder with one material named after its file and no size, except static shapes, whose
// collision triangles (given by the scene) are their bounds.
using System;
using System.Collections.Generic;
using System.IO;
using GarageGames.Torque.Core;
using GarageGames.Torque.Lighting;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.RenderManager;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T3D.RigidCollision;
using Microsoft.Xna.Framework;

namespace GarageGames.Torque.Lighting
{
	public class Light
	{
		public Vector3 Position { get; set; }
		public Vector3 DiffuseColor { get; set; }
		public Vector3 AmbientColor { get; set; }
		public float ConstantAttenuation { get; set; }
	}

	public class DirectionalLight : Light
	{
		public Vector3 Direction { get; set; }
	}
}

namespace GarageGames.Torque.SceneGraph
{
	public interface ISceneCamera
	{
		float FOV { get; set; }
		float FarDistance { get; }
		BaseSceneGraph SceneGraph { get; }
		Matrix Transform { get; }
		int WorldViewIndex { get; }
		bool SetSceneGraph(BaseSceneGraph sceneGraph);
	}

	public class BaseSceneGraph : TorqueObject
	{
		readonly List<Light> _lights = new List<Light>();

		public ISceneCamera Camera { get; set; }

		public void AddLight(Light light) { lock (_lights) _lights.Add(light); }

		public void RemoveLight(Light light) { lock (_lights) _lights.Remove(light); }

		public List<Light> GetLights(Box3F box, int max)
		{
			lock (_lights)
				return _lights.GetRange(0, System.Math.Min(max, _lights.Count));
		}
	}
}

namespace GarageGames.Torque.T3D.RigidCollision
{
	public class CollisionMeshShape
	{
		public struct Triangle
		{
			public int v0;
			public int v1;
			public int v2;
		}
	}
}

namespace GarageGames.Torque.T3D
{
	public class T3DSceneGraph : BaseSceneGraph { }

	/// <summary>
	/// Finds a sibling scene component by its scene group, or the first one when no group is named.
	/// </summary>
	static class SceneGroups
	{
		internal static T3DSceneComponent Find(TorqueObject owner, string group)
		{
			if (owner == null)
				return null;
			T3DSceneComponent first = null;
			foreach (TorqueComponent c in owner.Components.All)
			{
				T3DSceneComponent scene = c as T3DSceneComponent;
				if (scene == null)
					continue;
				if (group != null && scene.SceneGroup == group)
					return scene;
				if (first == null)
					first = scene;
			}
			return first;
		}
	}

	/// <summary>
	/// Position, rotation and scale of an object, and its boxes from its shapes.
	/// </summary>
	public class T3DSceneComponent : TorqueComponent
	{
		public T3DSceneComponent()
		{
			Rotation = Quaternion.Identity;
			Scale = Vector3.One;
			Visible = true;
		}

		public Vector3 Position { get; set; }
		public Quaternion Rotation { get; set; }
		public Vector3 Scale { get; set; }
		public string SceneGroup { get; set; }
		public bool Visible { get; set; }

		/// <summary>
		/// The boxes are worked out from the shapes whenever they are read.
		/// </summary>
		public bool DirtyObjectBox { get; set; }

		public Matrix Transform
		{
			get { return Matrix.CreateScale(Scale) * Matrix.CreateFromQuaternion(Rotation) * Matrix.CreateTranslation(Position); }
		}

		/// <summary>
		/// The scaled bounds of the owner's shapes, in object space.
		/// </summary>
		public Box3F ObjectBox
		{
			get
			{
				Box3F box = new Box3F(Vector3.Zero, Vector3.Zero);
				bool any = false;
				if (Owner != null)
					foreach (TorqueComponent c in Owner.Components.All)
					{
						T3DTSRenderComponent render = c as T3DTSRenderComponent;
						if (render == null || render.Shape == null)
							continue;
						Box3F b = render.Shape.Bounds;
						b.Min *= Scale;
						b.Max *= Scale;
						if (!any)
							box = b;
						else
						{
							box.Extend(b.Min);
							box.Extend(b.Max);
						}
						any = true;
					}
				return box;
			}
		}

		/// <summary>
		/// The object box turned and moved into the world.
		/// </summary>
		public Box3F WorldBox
		{
			get
			{
				Box3F local = ObjectBox;
				Matrix rotation = Matrix.CreateFromQuaternion(Rotation);
				Box3F box = new Box3F(Position, Position);
				bool first = true;
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) != 0 ? local.Max.X : local.Min.X, (i & 2) != 0 ? local.Max.Y : local.Min.Y, (i & 4) != 0 ? local.Max.Z : local.Min.Z);
					Vector3 world = Vector3.Transform(corner, rotation) + Position;
					if (first)
						box = new Box3F(world, world);
					else
						box.Extend(world);
					first = false;
				}
				return box;
			}
		}

		internal override object _GetInterface(string type, string name)
		{
			if (type == "sceneComponent" && (name == null || name == SceneGroup))
				return new TorqueInterfaceWrap<T3DSceneComponent>(this);
			return null;
		}
	}

	public class T3DStaticGeometryComponent : T3DSceneComponent { }

	/// <summary>
	/// A camera: its transform is that of its object's scene component.
	/// </summary>
	public class T3DCameraComponent : TorqueComponent, ISceneCamera
	{
		BaseSceneGraph _sceneGraph;

		public T3DCameraComponent()
		{
			FOV = MathHelper.PiOver4;
			FarDistance = 1000.0f;
		}

		public float FOV { get; set; }
		public float FarDistance { get; set; }
		public BaseSceneGraph SceneGraph { get { return _sceneGraph; } }
		public int WorldViewIndex { get { return 0; } }

		public Matrix Transform
		{
			get
			{
				T3DSceneComponent scene = SceneGroups.Find(Owner, null);
				return scene == null ? Matrix.Identity : scene.Transform;
			}
		}

		/// <summary>
		/// The camera's position in the world.
		/// </summary>
		public Vector3 PositionOffset { get { return Transform.Translation; } }

		public bool SetSceneGraph(BaseSceneGraph sceneGraph)
		{
			_sceneGraph = sceneGraph;
			return true;
		}
	}

	public class Transform3D
	{
		public Vector3 Position { get; set; }
		public Quaternion Rotation { get; set; }

		public Matrix LocalMatrix
		{
			get { return Matrix.CreateFromQuaternion(Rotation) * Matrix.CreateTranslation(Position); }
		}
	}

	public class Transform3DInPlace : Transform3D
	{
		public Transform3DInPlace() { Rotation = Quaternion.Identity; }
	}

	public class TSMaterial
	{
		public string Name { get; set; }

		public void Refresh() { }
	}

	/// <summary>
	/// A blank placeholder shape: FilePath is its folder, its one material is named after its file.
	/// </summary>
	public class TSShape
	{
		internal TSShape(string shapeName)
		{
			string path = (shapeName ?? "").Replace('/', '\\');
			int slash = path.LastIndexOf('\\');
			FilePath = slash >= 0 ? path.Substring(0, slash) : "";
			string file = path.Substring(slash + 1);
			int dot = file.LastIndexOf('.');
			MaterialList = new TSMaterial[] { new TSMaterial { Name = dot >= 0 ? file.Substring(0, dot) : file } };
		}

		public Box3F Bounds { get; internal set; }
		public string FilePath { get; private set; }
		public TSMaterial[] MaterialList { get; private set; }
	}

	public class TSShapeInstance
	{
		public void ReloadMaterials() { }
	}

	public class TSThread
	{
		public void AdvanceTime(float dt) { }
	}

	public class TSAnimation
	{
		readonly TSThread _thread = new TSThread();

		public string Name { get; set; }
		public string ThreadName { get; set; }
		public string SequenceName { get; set; }
		public TSThread Thread { get { return _thread; } }
	}

	public class T3DAnimationComponent : TorqueComponent
	{
		readonly List<TSAnimation> _animations = new List<TSAnimation>();

		public string SceneGroupName { get; set; }

		public void AddAnimation(TSAnimation animation) { _animations.Add(animation); }
	}

	/// <summary>
	/// Keeps mounted scene components at their local offset from the owner's scene component.
	/// </summary>
	public class T3DMountComponent : TorqueComponent, IAnimatedObject
	{
		readonly List<KeyValuePair<T3DSceneComponent, Transform3D>> _mounts = new List<KeyValuePair<T3DSceneComponent, Transform3D>>();

		public string SceneGroupName { get; set; }

		public void MountObject(T3DSceneComponent child, Transform3D local)
		{
			_mounts.Add(new KeyValuePair<T3DSceneComponent, Transform3D>(child, local));
		}

		protected override bool _OnRegister(TorqueObject owner)
		{
			if (!base._OnRegister(owner))
				return false;
			ProcessList.Instance.AddAnimationCallback(owner, this);
			return true;
		}

		public void UpdateAnimation(float dt)
		{
			T3DSceneComponent parent = SceneGroups.Find(Owner, SceneGroupName);
			if (parent == null)
				return;
			foreach (KeyValuePair<T3DSceneComponent, Transform3D> mount in _mounts)
			{
				Matrix world = mount.Value.LocalMatrix * Matrix.CreateFromQuaternion(parent.Rotation) * Matrix.CreateTranslation(parent.Position);
				mount.Key.Position = world.Translation;
				mount.Key.Rotation = Quaternion.CreateFromRotationMatrix(world);
			}
		}
	}

	public class T3DLightComponent : TorqueComponent
	{
		readonly List<Light> _lightList = new List<Light>();

		public List<Light> LightList { get { return _lightList; } }
		public string SceneGroupName { get; set; }
	}

	public class T3DRenderComponent : TorqueComponent
	{
		protected Transform3D _transform = new Transform3DInPlace();

		public string SceneGroupName { get; set; }

		protected SceneRenderer SceneRenderer { get { return SceneRenderer.Instance; } }

		public virtual void Render(SceneRenderState sceneRenderState) { }
	}

	/// <summary>
	/// Shows a shape; setting ShapeName makes the placeholder shape at once.
	/// </summary>
	public class T3DTSRenderComponent : T3DRenderComponent, IAnimatedObject
	{
		string _shapeName;
		readonly TSShapeInstance _shapeInstance = new TSShapeInstance();

		public string ShapeName
		{
			get { return _shapeName; }
			set
			{
				_shapeName = value;
				Shape = new TSShape(value);
				_OnNewShape();
			}
		}

		public TSShape Shape { get; private set; }
		public TSShapeInstance ShapeInstance { get { return _shapeInstance; } }

		internal virtual void _OnNewShape() { }

		public void UpdateAnimation(float dt) { }
	}

	/// <summary>
	/// A shape that balls collide with. The scene gives its triangles in object space as
	/// CollisionVertices, three a triangle; all are of the shape's one material.
	/// </summary>
	public class T3DStaticTSRenderComponent : T3DTSRenderComponent
	{
		List<Vector3> _collisionVertices = new List<Vector3>();

		public T3DStaticTSRenderComponent()
		{
			CollisionEnabled = true;
		}

		public bool CollisionEnabled { get; set; }

		public List<Vector3> CollisionVertices
		{
			get { return _collisionVertices; }
			set { _collisionVertices = value; _OnNewShape(); }
		}

		public Box3F WorldBox
		{
			get
			{
				T3DSceneComponent scene = SceneGroups.Find(Owner, SceneGroupName);
				return scene == null ? Shape.Bounds : scene.WorldBox;
			}
		}

		internal override void _OnNewShape()
		{
			if (Shape == null)
				ShapeName = "";
			if (_collisionVertices.Count == 0)
				return;
			Box3F bounds = new Box3F(_collisionVertices[0], _collisionVertices[0]);
			foreach (Vector3 v in _collisionVertices)
				bounds.Extend(v);
			Shape.Bounds = bounds;
		}

		public void GetCollisionData(List<Vector3> points, List<CollisionMeshShape.Triangle> triangles, List<uint> materials)
		{
			for (int i = 0; i + 2 < _collisionVertices.Count; i += 3)
			{
				int start = points.Count;
				points.Add(_collisionVertices[i]);
				points.Add(_collisionVertices[i + 1]);
				points.Add(_collisionVertices[i + 2]);
				triangles.Add(new CollisionMeshShape.Triangle { v0 = start, v1 = start + 1, v2 = start + 2 });
				materials.Add(0);
			}
		}
	}

	public interface IFSMObject { }

	public abstract class AnimationState
	{
		public abstract string Execute(IFSMObject obj);
	}
}
