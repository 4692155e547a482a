/*
 * Builds and draws a textured billboard for the Torque 3D scene graph. The static Create overloads
 * assemble a TorqueObject that carries a T3DSceneComponent and this render component, both keyed
 * to the same scene group name, and register it with the game for cleanup. Property setters store
 * placement, size, type and color, and setting the material filename looks up the RenderMaterial
 * at once. Each Render call pushes the object's local transform onto the world matrix stack, fills
 * a render instance from the stored buffers and material, hands it to the render manager and pops
 * the stack again.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using GarageGames.Torque.XNA;
using GarageGames.Torque.Core;
using GarageGames.Torque.T3D;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.Materials;
using GarageGames.Torque.GFX;
using GarageGames.Torque.RenderManager;

namespace NsMinigolf
{
    /// <summary>
    /// Render component that submits one indexed triangle list per frame, drawn with the material
    /// looked up from MaterialFilename.
    /// </summary>
    public class BillboardRenderComponent : T3DRenderComponent
    {
        protected Vector3 _position = new Vector3(0f, 0f, 0f);
        protected Vector3 _directionZ = new Vector3(0f, 0f, 1f);
        protected float _roll = 0f;
        protected Vector3 _size = new Vector3(1f, 1f, 1f);
        protected BillboardType _type;
        protected string _materialName;
        protected RenderMaterial _material;
        protected Color _color;
        /// <summary>
        /// Scene component whose world box supplies each render instance's bounds and sort point.
        /// </summary>
        protected T3DSceneComponent _sceneGroup;
        /// <summary>
        /// Geometry handed to every render instance; the vertex data is read with the
        /// VertexPositionColorTexture stride.
        /// </summary>
        protected VertexBuffer _vertexBuffer;
        protected int _vertexCount;
        protected IndexBuffer _indexBuffer;
        /// <summary>
        /// Divided by three to give the triangle count, so it should be a multiple of three.
        /// </summary>
        protected int _indexCount;

        /// <summary>
        /// Creates a billboard object with its own scene group
        /// </summary>
        /// <param name="type">The type of billboard</param>
        /// <param name="directionZ">The direction the billboard faces</param>
        /// <param name="size">The width, height and depth of the billboard</param>
        public static TorqueObject Create(string name, BillboardType type, Vector3 position, Vector3 directionZ, float roll, Vector3 size, string materialName)
        {
            // The name also serves as the scene group name below, which is how the scene component
            // and the render component find each other.
            TorqueObject billboard = new TorqueObject();
            billboard.Name = name;

            // Add a scene component to handle position and scene group properties
            T3DSceneComponent sceneComp = new T3DSceneComponent();
            sceneComp.SceneGroup = name;
            sceneComp.Position = position;
            billboard.Components.AddComponent(sceneComp);

            // Add the BillboardRenderComponent to the scene
            BillboardRenderComponent billboardRenderComp = new BillboardRenderComponent();
            // Must match sceneComp.SceneGroup so this component binds to the scene component
            // created above.
            billboardRenderComp.SceneGroupName = name;
            billboardRenderComp.Type = type;
            billboardRenderComp.Position = position;
            billboardRenderComp.DirectionZ = directionZ;
            billboardRenderComp.Roll = roll;
            billboardRenderComp.Size = size;
            // Going through the setter performs the MaterialManager lookup here, during Create,
            // rather than at render time.
            billboardRenderComp.MaterialFilename = materialName;
            billboard.Components.AddComponent(billboardRenderComp);

            // Handed to Game.Instance for cleanup before being returned; the result of the call is
            // not checked here.
            Game.Instance.RegisterCleanup(billboard);

            return billboard;
        }

        /// <summary>
        /// Overload that fixes roll at zero.
        /// </summary>
        public static TorqueObject Create(string name, BillboardType type, Vector3 position, Vector3 directionZ, Vector3 size, string materialName)
        {
            return Create(name, type, position, directionZ, 0f, size, materialName);
        }

        /// <summary>
        /// Overload that faces the billboard along +Z (0, 0, 1) with zero roll, the same as the
        /// field defaults.
        /// </summary>
        public static TorqueObject Create(string name, BillboardType type, Vector3 position, Vector3 size, string materialName)
        {
            return Create(name, type, position, new Vector3(0f, 0f, 1f), 0f, size, materialName);
        }

        /// <summary>
        /// The position of the billboard
        /// </summary>
        public Vector3 Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
            }
        }

        /// <summary>
        /// The direction the billboard faces
        /// </summary>
        public Vector3 DirectionZ
        {
            get
            {
                return _directionZ;
            }
            set
            {
                // Stored normalized, so DirectionZ reads back at unit length: setting (0, 0, 2)
                // gives (0, 0, 1).
                _directionZ = Vector3.Normalize(value);
            }
        }

        /// <summary>
        /// The roll of the billboard
        /// </summary>
        public float Roll
        {
            get
            {
                return _roll;
            }
            set
            {
                _roll = value;
            }
        }

        /// <summary>
        /// The size of the billboard
        /// </summary>
        public Vector3 Size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
            }
        }

        /// <summary>
        /// The type of billboard (see BillboardType)
        /// </summary>
        public BillboardType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        /// <summary>
        /// The RenderMaterial of this billboard
        /// </summary>
        public RenderMaterial Material
        {
            get
            {
                return _material;
            }
        }

        /// <summary>
        /// The material filename of this billboard
        /// </summary>
        public string MaterialFilename
        {
            get
            {
                return _materialName;
            }
            set
            {
                // Stores the name and refreshes Material in one step, so the two stay in step.
                _SetMaterial(value);
            }
        }

        /// <summary>
        /// The color of the billboard
        /// </summary>
        public Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
            }
        }

        /// <summary>
        /// Render hook callback
        /// </summary>
        public override void Render(SceneRenderState sceneRenderState)
        {
            // Push and Pop bracket the local transform so that it applies only to this billboard's
            // instance.
            sceneRenderState.World.Push();
            sceneRenderState.World.MultiplyMatrixLocal(_transform.LocalMatrix);

            // The instance comes from the render manager's allocator and goes back to it through
            // AddInstance; it is tagged with the Text instance type.
            RenderInstance ri = SceneRenderer.RenderManager.AllocateInstance();
            ri.Type = RenderInstance.RenderInstanceType.Text;
            _FillRenderInstance(ri, sceneRenderState);
            SceneRenderer.RenderManager.AddInstance(ri);

            sceneRenderState.World.Pop();
        }

        protected void _FillRenderInstance(RenderInstance ri, SceneRenderState sceneRenderState)
        {
            // World.Top here already includes the local matrix multiplied in Render, so this
            // method has to be called between that Push and Pop.
            ri.ObjectTransform = sceneRenderState.World.Top;
            ri.WorldBox = _sceneGroup.WorldBox;
            // The sort point is the centre of the scene group's world box, and IsSortPointSet
            // flags that it has been supplied.
            ri.SortPoint = _sceneGroup.WorldBox.Center;
            ri.IsSortPointSet = true;
            ri.VertexDeclaration = GFXVertexFormat.GetVertexDeclaration(sceneRenderState.Gfx.Device);
            ri.Opacity = 1.0f;

            ri.VertexBuffer = _vertexBuffer;
            ri.BaseVertex = 0;
            ri.VertexCount = _vertexCount;
            ri.VertexSize = VertexPositionColorTexture.SizeInBytes;
            ri.IndexBuffer = _indexBuffer;
            ri.StartIndex = 0;
            ri.PrimitiveType = PrimitiveType.TriangleList;
            // In a triangle list every three indices form one triangle, so 6 indices give a
            // PrimitiveCount of 2.
            ri.PrimitiveCount = _indexCount / 3;
            ri.Material = _material;
            // Clamp on both axes stops texture coordinates at the quad's edges from wrapping
            // around.
            ri.UTextureAddressMode = TextureAddressMode.Clamp;
            ri.VTextureAddressMode = TextureAddressMode.Clamp;
        }

        protected void _SetMaterial(string bmap)
        {
            _materialName = bmap;
            // The material is looked up by name every time the filename changes.
            _material = MaterialManager.Lookup(_materialName);
        }
    } /* BillboardRenderComponent */
} /* NsMinigolf */
