/*
 * Fades a 3D shape's materials by how close the level camera is to the owning object. Registration
 * collects the shape's simple materials, switches them to alpha blending and subscribes to ticks.
 * Each tick then writes one opacity into all of them. The camera is looked up lazily, so ticks
 * before the game has one leave opacity untouched. Registration fails, and no ticks are scheduled,
 * when the owner has no TS render component or none of its materials resolve to a SimpleMaterial.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GarageGames.Torque.Core;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Materials;
using GarageGames.Torque.T3D;

using Microsoft.Xna.Framework;

namespace NsMinigolf
{
    class FadeComponent : TorqueComponent, ITickObject
    {
        /// <summary>
        /// With FadeInDistance above FadeOutDistance, opacity is 1 at or beyond this distance from
        /// the camera.
        /// </summary>
        protected float   _fadeInDistance;
        /// <summary>
        /// Distance at or inside which opacity clamps to 0.
        /// </summary>
        protected float   _fadeOutDistance;
        /// <summary>
        /// When set, each tick writes opacity 1 and skips the distance check entirely.
        /// </summary>
        protected bool _forceDisplay;
        /// <summary>
        /// Zeroes Z of the camera-to-object offset, so only horizontal distance counts.
        /// </summary>
        protected bool _force2D = true;

        protected string _sceneGroupName;
        protected T3DSceneComponent _sceneGroup;
        protected List<SimpleMaterial> _materialList;
        protected TorqueObject _sceneObject;
        protected T3DCameraComponent _camComponent;

        public string SceneGroupName
        {
            get
            {
                return _sceneGroupName;
            }
            set
            {
                if (null == value)
                    _sceneGroupName = string.Empty;
                else
                    _sceneGroupName = value;
            }
        }
        public float FadeInDistance
        {
            get
            {
                return _fadeInDistance;
            }
            set
            {
                _fadeInDistance = value;
            }
        }
        public float FadeOutDistance
        {
            get
            {
                return _fadeOutDistance;
            }
            set
            {
                _fadeOutDistance = value;
            }
        }
        public bool Force2D
        {
            get
            {
                return _force2D;
            }
            set
            {
                _force2D = value;
            }
        }
        public bool ForceDisplay
        {
            get
            {
                return _forceDisplay;
            }
            set
            {
                _forceDisplay = value;
            }
        }
        /// <summary>
        /// Only the two fade distances are carried to the copy; Force2D, ForceDisplay and the scene
        /// group name keep the copy's own values. The cast throws if the destination is not a
        /// FadeComponent.
        /// </summary>
        public override void CopyTo(TorqueComponent dstComponent_)
        {
            base.CopyTo(dstComponent_);
            FadeComponent dstComponent = (FadeComponent)dstComponent_;
            dstComponent.FadeInDistance = FadeInDistance;
            dstComponent.FadeOutDistance = FadeOutDistance;
        }
        public void ProcessTick(Move move, float timeStep)
        {
            // Until Game.Instance.LevelCamera returns a camera the tick does nothing; once found
            // it is cached for later ticks.
            if (null == _camComponent)
            {
                _camComponent = Game.Instance.LevelCamera;
                if (null == _camComponent)
                    return;
            }

            float opacity = 1;

            if (!_forceDisplay)
            {
                Vector3 playerPosition = _camComponent.PositionOffset;
                Vector3 position = _sceneGroup.Position;
                Vector3 relativePosition = playerPosition - position;
                
                if (_force2D)
                    relativePosition.Z = 0;

                float dist = relativePosition.Length();

                // Linear ramp between the two distances, clamped to [0,1]. Example: FadeInDistance
                // 10, FadeOutDistance 2 and the camera 6 units away give (6-2)/(10-2) = 0.5. At 1
                // unit it clamps to 0, and at 12 units it clamps to 1.
                float range = _fadeInDistance - _fadeOutDistance;
                float relativeDist = dist - _fadeOutDistance;
                opacity = Math.Max(0, Math.Min(1, relativeDist / range));
            }

            // The same opacity goes to every collected material.
            foreach (SimpleMaterial material in _materialList)
            {
                material.Opacity = opacity;
            }
        }
        public void InterpolateTick(float pct)
        {
        }
        
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            _sceneObject = base.Owner;
            _sceneGroup = base.Owner.Components.FindComponent<T3DSceneComponent>();
            
            T3DTSRenderComponent render = base.Owner.Components.FindComponent<T3DTSRenderComponent>();
            if (render == null)
                return false;

            _materialList = new List<SimpleMaterial>();
            for (int i = 0; i < render.Shape.MaterialList.Length; i++)
            {
                // Materials are looked up by the shape's file path joined to the material name
                // with a backslash. Names that don't resolve, or that resolve to another material
                // type, are skipped.
                string materialName = render.Shape.FilePath + "\\" + render.Shape.MaterialList[i].Name;
                RenderMaterial mtl = MaterialManager.Lookup(materialName);

                if (null != mtl &&
                    mtl is SimpleMaterial)
                {
                    // Source-alpha / inverse-source-alpha blending plus the translucent flag let
                    // the Opacity written each tick blend with what lies behind.
                    mtl.DestinationBlend = Microsoft.Xna.Framework.Graphics.Blend.InverseSourceAlpha;
                    mtl.SourceBlend = Microsoft.Xna.Framework.Graphics.Blend.SourceAlpha;
                    mtl.IsTranslucent = true;

                    _materialList.Add(mtl as SimpleMaterial);
                }
            }

            if (_materialList.Count == 0)
            {
                Console.Write(" -- FadeComponent: failed to register because no transparent materials.");
                return false;
            }

            // The component joins the tick list only after a successful setup, so ProcessTick can
            // rely on a filled _materialList.
            ProcessList.Instance.AddTickCallback(base.Owner, this);
            return true;
        }
    }
}
