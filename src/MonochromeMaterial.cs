/*
 * Lighting material that draws with the Monochrome shader's TexturedTechnique, passing each
 * object's combined world-view-projection matrix and the material texture. Parameter handles are
 * looked up in _LoadParameters and nulled in _ClearParameters, so _SetupObjectParameters depends
 * on a load having run for the current effect.
 */
using GarageGames.Torque.Materials;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.RenderManager;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NsMinigolf
{
    /// <summary>
    /// Material that uses effect-enabled lighting.
    /// </summary>
    public class MonochromeMaterial : LightingMaterial
    {
        protected EffectParameter _worldViewProjParameter;
        protected EffectParameter _textureParameter;

        public MonochromeMaterial()
        {
            // Path of the shader effect whose parameters _LoadParameters reads.
            EffectFilename = "data\\shaders\\Monochrome";
        }

        protected override string _SetupEffect(SceneRenderState srs, MaterialInstanceData materialData)
        {
            base._SetupEffect(srs, materialData);
            // The returned name selects the technique within that effect; the base setup runs
            // first.
            return "TexturedTechnique";
        }

        protected override void _SetupObjectParameters(RenderInstance renderInstance, SceneRenderState srs)
        {
            base._SetupObjectParameters(renderInstance, srs);

            // This is the full world-view-projection matrix, built by
            // multiplying in row-vector order: world stack, then object, then view, then
            // projection.
            Matrix worldViewProj = srs.World.Top * renderInstance.ObjectTransform * srs.View * srs.Projection;

            EffectManager.SetParameter(_worldViewProjParameter, worldViewProj);
            // Texture.Instance is bound to the shader's baseTexture parameter for every object
            // drawn.
            EffectManager.SetParameter(_textureParameter, Texture.Instance);
        }

        protected override void _LoadParameters()
        {
            base._LoadParameters();

            // Looked up by name once per load and reused for every object until _ClearParameters
            // runs.
            _worldViewProjParameter = EffectManager.GetParameter(Effect, "worldViewProjection");
            _textureParameter = EffectManager.GetParameter(Effect, "baseTexture");
        }

        protected override void _ClearParameters()
        {
            base._ClearParameters();

            _worldViewProjParameter = null;
            _textureParameter = null;
        }
    }
}
