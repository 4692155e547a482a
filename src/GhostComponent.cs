using System;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Util;
using GarageGames.Torque.T3D;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.Materials;

namespace NsMinigolf
{
	/// <summary>
	/// GhostShape scene objects are a semi-transparent (ghosted) version of a 
	/// T3DTSRenderComponent, equivalent to GuiObjectShape and GuiShapeNameHud 
	/// in Torque2D.
	/// We currently use it to render the shape we attempt to place, 
	/// indicating possible placement failure.
	/// </summary>
	class GhostComponent : TorqueComponent, ITickObject
	{
		// components of our ghost object
		protected TorqueObject _ghost;
		protected T3DSceneComponent _sceneGroup;
		protected SkinComponent _skinComponent;
		protected T3DTSRenderComponent _renderComponent;
		protected T3DSceneComponent _ghostScene;
		protected SkinComponent _ghostSkin;

		protected string _ghostSkinName;
		protected RenderMaterial _ghostSkinMat;

		protected bool _visible = true;
		protected float _opacity = 0.2f;

		/// <summary>
		/// This component's SceneGroup
		/// </summary>
		public T3DSceneComponent SceneGroup
		{
			get
			{
				return _sceneGroup;
			}
		}

		/// <summary>
		/// Get/Set visibility. 
		/// Does nothing to physics.
		/// </summary>
		public bool Visible
		{
			get
			{
				return _visible;
			}
			set
			{
				_SetVisible(value);
			}
		}

		/// <summary>
		/// Get/Set opacity. 
		/// 0.0f is totally transparent, 1.0f is totally opaque.
		/// </summary>
		public float Opacity
		{
			get
			{
				return _opacity;
			}
			set
			{
				_SetOpacity(value);
			}
		}

		/// <summary>
		/// Required for ITickObject.
		/// </summary>
		public void ProcessTick(Move m, float step)
		{
			// The transform is copied every tick, so the ghost follows the owner even while the
			// skin and visibility stay unchanged.
			_SetTransform();
			_SetSkin();
			_SetVisible(_visible);
		}

		/// <summary>
		/// Required for ITickObject.
		/// </summary>
		public void InterpolateTick(float percent)
		{
			return;
		}

		protected override bool _OnRegister(TorqueObject owner)
		{
			if (!base._OnRegister(owner)) return false;

			// find components of our owner
			_skinComponent = Owner.Components.FindComponent<SkinComponent>();
			_renderComponent = Owner.Components.FindComponent<T3DTSRenderComponent>();
			if (_renderComponent == null) return false;
			_sceneGroup = Owner.Components.FindComponent<T3DSceneComponent>();

			// create ghost
			_ghost = new TorqueObject();
			// The owner must also have a T3DSceneComponent; its name is the base for the ghost's
			// name.
			_ghost.Name = _sceneGroup.Name + "_ghost";

			// scene component for ghost
			T3DSceneComponent scene = new T3DSceneComponent();
			scene.SceneGroup = _ghost.Name;
			scene.Visible = _visible;
			_ghost.Components.AddComponent(scene);

			// render component for ghost
			T3DTSRenderComponent render = new T3DTSRenderComponent();
			render.ShapeName = _renderComponent.ShapeName;
			render.SceneGroupName = _ghost.Name;
			_ghost.Components.AddComponent(render);

			// skin component for ghost
			SkinComponent skin = new SkinComponent();
			_ghost.Components.AddComponent(skin);

			// add cleanup to the game
			if (!Game.Instance.RegisterCleanup(_ghost)) return false;

			// remember references to ghost components
			_ghostScene = scene;
			_ghostSkin = skin;

			// register update function
			GarageGames.Torque.Sim.ProcessList.Instance.AddTickCallback(Owner, this);

			return true;
		}

		protected override void _PostRegister()
		{
			base._PostRegister();

			// set transform
			_SetTransform();

			// set the correct skin
			_SetSkin();
			// Applies the opacity set before registration once a material exists.
			_SetOpacity(_opacity);
		}

		protected void _SetSkin()
		{
			// currently alters the opacity of first material
			// when shapes are rendered.
			string skin;
			if (_skinComponent != null)
				skin = _skinComponent.GetSkin(false);
			else
				skin = _renderComponent.Shape.MaterialList[0].Name;

			// _ghostSkinName starts null, so the first call always goes on to build or find the
			// ghost material.
			if (String.Compare(_ghostSkinName, skin) != 0)
			{
				// get path of skin included so we can change material
				string shapePath = _renderComponent.Shape.FilePath;
				// For example, shape path "shapes\tee" and skin "red" give "shapes\tee\red", and
				// the ghost name "shapes\tee\red_xxghost".
				string materialName = shapePath + "\\" + skin;
				string ghostName = materialName + "_xxghost";

				// check if we have already created the material
				_ghostSkinMat = MaterialManager.Lookup(ghostName);

				// if it doesn't exist already
				if (_ghostSkinMat == null)
				{
					// clone original material
					RenderMaterial original = MaterialManager.Lookup(materialName);
					// The skin name is not recorded on this path, so the next tick tries again.
					if (original == null) return;
					_ghostSkinMat = (RenderMaterial)original.Clone();
					_ghostSkinMat.NameMapping = ghostName;
					_ghostSkinMat.Name = ghostName;

					// setup sane defaults
					_ghostSkinMat.IsInverseDepth = true;
					_ghostSkinMat.IsTranslucent = true;

					// SimpleMaterial setup
					if (_ghostSkinMat is SimpleMaterial)
					{
						(_ghostSkinMat as SimpleMaterial).IsColorBlended = true;
					}

					// add to manager
					MaterialManager.Add(_ghostSkinMat.NameMapping, _ghostSkinMat);
				}

				// get skin to use for render 
				string ghostSkin = skin + "_xxghost";

				// set skin & remember
				_ghostSkin.SetSkin(ghostSkin);
				_ghostSkinName = skin;
				// Reapplies the stored opacity because the material may have just been cloned with
				// the original's opacity.
				_SetOpacity(_opacity);

				// update material reference
				_ghostSkinMat = MaterialManager.Lookup(ghostName);
			}
		}

		protected void _SetOpacity(float opacity)
		{
			// remember opacity
			_opacity = opacity;

			if (_ghostSkinMat != null)
			{
				// check material type
				if (_ghostSkinMat is ReflectionMaterial)
				{
					(_ghostSkinMat as ReflectionMaterial).Opacity = _opacity;
				}
				else if (_ghostSkinMat is SimpleMaterial)
				{
					(_ghostSkinMat as SimpleMaterial).Opacity = _opacity;
				}
				else if (_ghostSkinMat is LightingMaterial)
				{
					(_ghostSkinMat as LightingMaterial).Opacity = _opacity;
				}
			}
		}

		protected void _SetVisible(bool visible)
		{
			// may not be set up yet...
			if (_ghost == null)
				return;

			// The stored flag holds the request; the ghost shows when it is requested AND the owner
			// is visible. ProcessTick passes the request back in, so the ghost follows its owner.
			_visible = visible;
			bool show = (visible && _sceneGroup.Visible);
			// Returns when the effective state is unchanged, so the ghost's scene and transform
			// are touched only on a change.
			if (_ghostScene.Visible == show) return;
			_ghostScene.Visible = show;
			// make sure we have the correct transform if we're about to show up
			if (show) _SetTransform();
		}

		protected void _SetTransform()
		{
			if (_ghost == null)
				return;
			_ghostScene.Position = _sceneGroup.Position;
			_ghostScene.Rotation = _sceneGroup.Rotation;
			_ghostScene.Scale = _sceneGroup.Scale;
		}
	}
}
