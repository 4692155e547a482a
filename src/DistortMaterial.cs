/*
 * Renders a surface whose base texture scrolls and is warped by scrolling noise, lit by a single
 * scene light. The material binds the Scroll effect file and technique. _LoadParameters looks up
 * each shader parameter handle once, _SetupObjectParameters fills them for every render instance,
 * and _ClearParameters drops the handles. The animation values are plain fields copied to the
 * shader on each draw, so a property change shows on the next draw. _LoadParameters has to run
 * before _SetupObjectParameters, because the handles are null until then.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Util;
using GarageGames.Torque.Materials;
using GarageGames.Torque.RenderManager;
using GarageGames.Torque.T3D;
using GarageGames.Torque.Lighting;

namespace NsMinigolf
{
    public class DistortMaterial : RenderMaterial, ITextureMaterial
    {
        protected string _baseTexName;

        /// <summary>
        /// Zero by default, so the base texture stays still until ScrollRate is set.
        /// </summary>
        protected Vector2 _scrollRate = new Vector2();

        protected Vector2 _distortRate = new Vector2();
        /// <summary>
        /// Scale starts at (1,1) while rate and magnitude start at zero, so a new material shows no
        /// distortion until DistortMagnitude is set.
        /// </summary>
        protected Vector2 _distortSize = new Vector2(1,1);
        protected Vector2 _distortMag = new Vector2();

        protected EffectParameter _worldViewProjParameter;
        protected EffectParameter _baseTextureParameter;

        protected EffectParameter _lightDirParameter;
        protected EffectParameter _ambientParameter;
        protected EffectParameter _diffuseParameter;

        protected EffectParameter _timeParameter;

        protected EffectParameter _flowRateParameter;
        protected EffectParameter _distortRateParameter;
        protected EffectParameter _distortSizeParameter;
        protected EffectParameter _distortMagParameter;

        /// <summary>
        /// Loaded when TextureFilename is assigned, and bound as baseTexture on every draw.
        /// </summary>
        protected Resource<Texture> _baseTexture;

        public DistortMaterial()
        {
            // Effect path without an extension; _SetupEffect then selects the Scroll technique
            // from it.
            EffectFilename = "data\\shaders\\Scroll";
        }

        public Resource<Texture> Texture
        {
            get { return _baseTexture; }
        }

        /// <summary>
        /// the name of the surface layer texture
        /// </summary>
        public string TextureFilename
        {
            get { return _baseTexName; }
            set { _SetTexture(value); }
        }

        /// <summary>
        /// The rate at which the base layer of the texture will scroll
        /// </summary>
        public Vector2 ScrollRate
        {
            get { return _scrollRate; }
            set { _scrollRate = value; }
        }

        /// <summary>
        /// The rate at which the noise functions will scroll
        /// </summary>
        public Vector2 DistortRate
        {
            get { return _distortRate; }
            set { _distortRate = value; }
        }

        /// <summary>
        /// The scale of the noise functions.
        /// </summary>
        public Vector2 DistortSize
        {
            get { return _distortSize; }
            set { _distortSize = value; }
        }

        /// <summary>
        /// How much the noise functions affect the base texture.
        /// </summary>
        public Vector2 DistortMagnitude
        {
            get { return _distortMag; }
            set { _distortMag = value; }
        }

        /// <summary>
        /// Stores the name and loads the texture at once through the shared ResourceManager, so the
        /// file is read when the property is assigned, not at the first draw.
        /// </summary>
        protected void _SetTexture(string bmap)
        {
            _baseTexName = bmap;
            _baseTexture = ResourceManager.Instance.LoadTexture(_baseTexName);
        }

        protected override string _SetupEffect(SceneRenderState srs, MaterialInstanceData materialData)
        {
            base._SetupEffect(srs, materialData);

            // Technique name handed back to the base material for this draw.
            return "Scroll";
        }

        protected override void _SetupObjectParameters(RenderInstance renderInstance, SceneRenderState srs)
        {
            base._SetupObjectParameters(renderInstance, srs);

            // Multiplied left to right in XNA's row-vector convention, so a vertex goes through
            // the world stack top, the object transform, then view and projection.
            Matrix worldViewProj = srs.World.Top * renderInstance.ObjectTransform * srs.View * srs.Projection;
            EffectManager.SetParameter(_worldViewProjParameter, worldViewProj);

            // Inverse of the same object-to-world product, used below to carry the light direction
            // into object space for the shader.
            Matrix objectWorldMatInv = Matrix.Invert(srs.World.Top * renderInstance.ObjectTransform);

            EffectManager.SetParameter(_baseTextureParameter, _baseTexture.Instance);

            // only the first light is used
            Box3F maximusBox = new Box3F(new Vector3(-1e11f), new Vector3(1e11f));
            // The huge box covers the whole scene, and the limit of 1 returns at most one light.
            List<Light> lights = srs.SceneGraph.GetLights(maximusBox, 1);

            // With no light in the scene, this call sets no light direction, diffuse or ambient
            // values.
            if (lights.Count > 0)
            {
                Vector3 dir;
                if (lights[0] is DirectionalLight)
                {
                    dir = ((DirectionalLight)lights[0]).Direction;
                }
                else
                {
                    // Other lights give a direction from the light toward the centre of the
                    // object's world bounds; e.g. a light at (0,10,0) and a centre at (0,0,0) give
                    // (0,-10,0).
                    dir = renderInstance.WorldBox.Center - lights[0].Position;
                }

                // A zero vector, with the light exactly at the box centre, cannot be normalized,
                // so light_direction is not set for this draw.
                if (dir.LengthSquared() > 0)
                {
                    Vector3 lightObjVec = Vector3.Normalize(MatrixUtil.MatMulV(ref dir, ref objectWorldMatInv));
                    EffectManager.SetParameter(_lightDirParameter, lightObjVec);
                }

                EffectManager.SetParameter(_diffuseParameter, lights[0].DiffuseColor);
                EffectManager.SetParameter(_ambientParameter, lights[0].AmbientColor);
            }

            // ScrollRate feeds the shader's flow_rate and DistortSize feeds its distort_scale; the
            // shader names differ from the property names.
            EffectManager.SetParameter(_flowRateParameter, _scrollRate);
            EffectManager.SetParameter(_distortRateParameter, _distortRate);
            EffectManager.SetParameter(_distortSizeParameter, _distortSize);
            EffectManager.SetParameter(_distortMagParameter, _distortMag);

            // Engine time divided by 1000 for elapsed_time; e.g. 2500 becomes 2.5.
            EffectManager.SetParameter(_timeParameter, Game.Instance.Engine.TorqueTime / 1000.0f);
        }

        protected override void _LoadParameters()
        {
            base._LoadParameters();

            // Each handle is looked up by name, so these strings must match the parameter names
            // declared in the effect.
            _worldViewProjParameter = EffectManager.GetParameter(Effect, "view_proj_matrix");

            _baseTextureParameter = EffectManager.GetParameter(Effect, "baseTexture");

            _lightDirParameter = EffectManager.GetParameter(Effect, "light_direction");
            _ambientParameter = EffectManager.GetParameter(Effect, "ambient");
            _diffuseParameter = EffectManager.GetParameter(Effect, "diffuse");
            _timeParameter = EffectManager.GetParameter(Effect, "elapsed_time");

            _flowRateParameter = EffectManager.GetParameter(Effect, "flow_rate");
            _distortRateParameter = EffectManager.GetParameter(Effect, "distort_rate");
            _distortSizeParameter = EffectManager.GetParameter(Effect, "distort_scale");
            _distortMagParameter = EffectManager.GetParameter(Effect, "distort_mag");
        }

        protected override void _ClearParameters()
        {
            base._ClearParameters();

            // Nulls every handle taken in _LoadParameters; they must be looked up again before the
            // next _SetupObjectParameters.
            _worldViewProjParameter = null;
            _baseTextureParameter = null;
            _lightDirParameter = null;
            _ambientParameter = null;
            _diffuseParameter = null;
            _timeParameter = null;
            _flowRateParameter = null;
            _distortRateParameter = null;
            _distortSizeParameter = null;
            _distortMagParameter = null;
        }
    }
}
