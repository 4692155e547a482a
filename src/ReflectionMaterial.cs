/*
 * Render material that drives a reflective, specular, bump-mapped shader effect. Setting a texture
 * filename property stores the name and loads the texture at once, while the numeric properties
 * only store values. _LoadParameters looks up effect parameters by name and _ClearParameters drops
 * them. For each render instance, _SetupObjectParameters pushes the transforms, the camera and the
 * first scene light converted into object space, the three textures and the stored values. The
 * environment texture comes either from this material or from a static map shared by all
 * instances.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using GarageGames.Torque.Materials;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.RenderManager;
using GarageGames.Torque.Lighting;
using GarageGames.Torque.MathUtil;

namespace NsMinigolf {
    /// <summary>
    /// Implements ITextureMaterial through the Texture property, which exposes the base texture.
    /// </summary>
    public class ReflectionMaterial : RenderMaterial, GarageGames.Torque.Materials.ITextureMaterial {
        #region Static Data

        /// <summary>
        /// Shared by every instance; stays null until SetGlobalEnvironmentMap is called.
        /// </summary>
        protected static string _globalEnvTextureName = null;
        protected static Resource<Texture> _globalEnvTexture = null;

        #endregion

        #region Level Data

        protected SceneRenderState _lastSrs;

        protected string _environTexName;
        protected string _baseTexName;
        protected string _normalTexName;
        /// <summary>
        /// Even when this is false, the global map is used for any material whose
        /// EnvironmentFilename was never set.
        /// </summary>
        protected bool _useGlobalEnvMap = false;

        #endregion

        public ReflectionMaterial() : base() {
            EffectFilename = "data\\shaders\\ReflectiveSpecularBump";
        }

        #region Properties and Accessors

        /// <summary>
        /// The loaded base texture resource, null until TextureFilename has been set.
        /// </summary>
        public Resource<Texture> Texture {
            get {
                return _baseTexture;
            }
        }

        public string EnvironmentFilename {
            get {
                return _environTexName;
            }
            set {
                _SetEnvironment(value);
            }
        }

        public string TextureFilename {
            get {
                return _baseTexName;
            }
            set {
                _SetTexture(value);
            }
        }

        public string NormalMapFilename {
            get {
                return _normalTexName;
            }
            set {
                _SetNormalMap(value);
            }
        }

        public bool UseGlobalEnvironmentMap {
            get {
                return _useGlobalEnvMap;
            }
            set {
                _useGlobalEnvMap = value;
            }
        }

        /// <summary>
        /// Sent to the shader as min_reflect_percent, while FresnelReflection is sent as
        /// range_reflect_percent.
        /// </summary>
        public float Reflection {
            get {
                return _minReflect;
            }
            set {
                _minReflect = value;
            }
        }

        public float FresnelReflection {
            get {
                return _fresnelReflect;
            }

            set {
                _fresnelReflect = value;
            }
        }

        public float FresnelPower {
            get {
                return _fresnelPower;
            }
            set {
                _fresnelPower = value;
            }
        }

        public float BumpIntensity {
            get {
                return _bumpIntensity;
            }
            set {
                _bumpIntensity = value;
            }
        }

        public float SpecularPower {
            get {
                return _specularPower;
            }
            set {
                _specularPower = value;
            }
        }

        public float SpecularIntensity {
            get {
                return _specularIntensity;
            }
            set {
                _specularIntensity = value;
            }
        }

        public float Opacity {
            get {
                return _opacity;
            }
            set {
                _opacity = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Changes the environment map for every instance that falls back to the global one; the
        /// texture is loaded immediately.
        /// </summary>
        public static void SetGlobalEnvironmentMap(string env) {
            _globalEnvTextureName = env;
            _globalEnvTexture = ResourceManager.Instance.LoadTexture(_globalEnvTextureName);
        }

        /// <summary>
        /// The name is kept as well as the texture, since a null name makes rendering fall back to
        /// the global map.
        /// </summary>
        protected void _SetEnvironment(string env) {
            _environTexName = env;
            _environTexture = ResourceManager.Instance.LoadTexture(_environTexName);
        }

        protected void _SetNormalMap(string norm) {
            _normalTexName = norm;
            _normalTexture = ResourceManager.Instance.LoadTexture(_normalTexName);
        }

        protected void _SetTexture(string bmap) {
            _baseTexName = bmap;
            _baseTexture = ResourceManager.Instance.LoadTexture(_baseTexName);
        }

        #endregion

        #region Material Overrides

        /// <summary>
        /// Runs the base setup and returns the same name whatever the render state or material
        /// data.
        /// </summary>
        protected override string _SetupEffect(SceneRenderState srs, MaterialInstanceData materialData) {
            base._SetupEffect(srs, materialData);
            return "ReflectiveSpecularBump";
        }

        protected override void _SetupObjectParameters(RenderInstance renderInstance, SceneRenderState srs) {
            base._SetupObjectParameters(renderInstance, srs);

            // Set world matrix parameters
            EffectManager.SetParameter(_worldMatrixParameter, renderInstance.ObjectTransform);
            // world_matrix receives only the object transform, while this product also includes
            // the top of the world stack; in XNA's row-vector order a vertex goes through
            // world-stack top, object transform, view and projection from left to right.
            Matrix objMatrix = srs.World.Top * renderInstance.ObjectTransform * srs.View * srs.Projection;
            EffectManager.SetParameter(_worldViewProjParameter, objMatrix);


            // Convert the camera position to object space
            Matrix invMatrix = Matrix.Invert(srs.World.Top * renderInstance.ObjectTransform);
            Vector3 camPos = srs.CameraPosition;
            Vector3 objSpaceCamera = MatrixUtil.MatMulP(ref camPos, ref invMatrix);

            EffectManager.SetParameter(_viewPositionParameter, objSpaceCamera);

            // TextureFilename and NormalMapFilename must both be set before rendering, as their
            // resources are used here without a null check.
            EffectManager.SetParameter(_baseTextureParameter, _baseTexture.Instance);

            EffectManager.SetParameter(_normalTextureParameter, _normalTexture.Instance);

            // The global map is used if the flag is on or no environment name was given; e.g. with
            // the flag false and EnvironmentFilename never set, the global map is still used, so
            // SetGlobalEnvironmentMap must have run first.
            if (_useGlobalEnvMap || _environTexName == null) {
                EffectManager.SetParameter(_environTextureParameter, _globalEnvTexture.Instance);
            } else {
                EffectManager.SetParameter(_environTextureParameter, _environTexture.Instance);
            }

            EffectManager.SetParameter(_bumpinessParameter, _bumpIntensity);
            EffectManager.SetParameter(_specPowerParameter, _specularPower);
            EffectManager.SetParameter(_specIntensParameter, _specularIntensity);

            // The query box spans -1e11 to 1e11 on every axis, so the object's position does not
            // narrow the search; only the first returned light is used.
            List<Light> lights = srs.SceneGraph.GetLights(new Box3F(new Vector3(-1e11f), new Vector3(1e11f)), 1);
            if (lights.Count > 0) {
                Vector3 lightDir;

                // A directional light supplies its direction as is; any other light points from
                // its position to the centre of the object's world box, e.g. a light at (0, 10, 0)
                // over a box centred at the origin gives (0, -10, 0).
                if (lights[0] is DirectionalLight) {
                    lightDir = (lights[0] as DirectionalLight).Direction;
                } else {
                    lightDir = renderInstance.WorldBox.Center - lights[0].Position;
                }

                // A zero vector, as when a point light sits exactly at the box centre, would
                // normalize to NaN, so light_direction keeps its previous value instead.
                if (lightDir.LengthSquared() > 0) {
                    // Normalized after the transform because the inverse matrix rescales the
                    // vector when the object is scaled.
                    Vector3 objSpaceLightDir = Vector3.Normalize(MatrixUtil.MatMulV(ref lightDir, ref invMatrix));
                    EffectManager.SetParameter(_lightDirParameter, objSpaceLightDir);
                }

                // The colors are still sent when the direction was skipped; with no lights at all,
                // none of the three light parameters are updated for this draw.
                EffectManager.SetParameter(_diffuseParameter, lights[0].DiffuseColor);
                EffectManager.SetParameter(_ambientParameter, lights[0].AmbientColor);
            }

            EffectManager.SetParameter(_minReflectParameter, _minReflect);
            EffectManager.SetParameter(_fresnelReflectParameter, _fresnelReflect);
            EffectManager.SetParameter(_fresnelPowerParameter, _fresnelPower);
            EffectManager.SetParameter(_opacityParameter, _opacity);
        }

        /// <summary>
        /// Each string must match a parameter name in the effect; the handles are stored so
        /// _SetupObjectParameters can set values without looking them up again.
        /// </summary>
        protected override void _LoadParameters() {
            base._LoadParameters();

            _worldMatrixParameter = EffectManager.GetParameter(Effect, "world_matrix");
            _worldViewProjParameter = EffectManager.GetParameter(Effect, "view_proj_matrix");
            _viewPositionParameter = EffectManager.GetParameter(Effect, "view_position");

            _baseTextureParameter = EffectManager.GetParameter(Effect, "baseTexture");
            _normalTextureParameter = EffectManager.GetParameter(Effect, "normalTexture");
            _environTextureParameter = EffectManager.GetParameter(Effect, "environmentTexture");

            _lightDirParameter = EffectManager.GetParameter(Effect, "light_direction");
            _ambientParameter = EffectManager.GetParameter(Effect, "ambient");
            _diffuseParameter = EffectManager.GetParameter(Effect, "diffuse");
            _bumpinessParameter = EffectManager.GetParameter(Effect, "bumpiness");
            _specPowerParameter = EffectManager.GetParameter(Effect, "specular_power");
            _specIntensParameter = EffectManager.GetParameter(Effect, "specular_intensity");

            _minReflectParameter = EffectManager.GetParameter(Effect, "min_reflect_percent");
            _fresnelReflectParameter = EffectManager.GetParameter(Effect, "range_reflect_percent");
            _fresnelPowerParameter = EffectManager.GetParameter(Effect, "fresnel_power");

            _opacityParameter = EffectManager.GetParameter(Effect, "opacity");
        }

        /// <summary>
        /// Mirrors _LoadParameters, setting every handle it fetched back to null.
        /// </summary>
        protected override void _ClearParameters() {
            base._ClearParameters();

            _worldMatrixParameter = null;
            _worldViewProjParameter = null;
            _viewPositionParameter = null;

            _baseTextureParameter = null;
            _normalTextureParameter = null;
            _environTextureParameter = null;

            _lightDirParameter = null;
            _ambientParameter = null;
            _diffuseParameter = null;
            _bumpinessParameter = null;
            _specPowerParameter = null;
            _specIntensParameter = null;

            _minReflectParameter = null;
            _fresnelReflectParameter = null;
            _fresnelPowerParameter = null;

            _opacityParameter = null;

            _environTextureParameter = null;
        }

        protected EffectParameter _worldMatrixParameter;
        protected EffectParameter _worldViewProjParameter;
        protected EffectParameter _viewPositionParameter;

        protected EffectParameter _baseTextureParameter;
        protected EffectParameter _normalTextureParameter;
        protected EffectParameter _environTextureParameter;

        protected EffectParameter _lightDirParameter;
        protected EffectParameter _ambientParameter;
        protected EffectParameter _diffuseParameter;

        protected EffectParameter _bumpinessParameter;
        protected EffectParameter _specPowerParameter;
        protected EffectParameter _specIntensParameter;

        protected EffectParameter _minReflectParameter;
        protected EffectParameter _fresnelReflectParameter;
        protected EffectParameter _fresnelPowerParameter;

        protected EffectParameter _opacityParameter;

        protected Resource<Texture> _baseTexture;
        protected Resource<Texture> _normalTexture;
        protected Resource<Texture> _environTexture;

        /// <summary>
        /// Bump and specular values start at 1.
        /// </summary>
        protected float _bumpIntensity = 1.0f;
        protected float _specularPower = 1.0f;
        protected float _specularIntensity = 1.0f;

        /// <summary>
        /// The defaults send 0.2 as min_reflect_percent, 0 as range_reflect_percent and 1 as
        /// fresnel_power.
        /// </summary>
        protected float _minReflect = 0.2f;
        protected float _fresnelReflect = 0.0f;
        protected float _fresnelPower = 1.0f;

        /// <summary>
        /// Full opacity by default.
        /// </summary>
        protected float _opacity = 1.0f;
        #endregion
    }
}
