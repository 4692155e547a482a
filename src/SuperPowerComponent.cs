using System;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Materials;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T3D;
using GarageGames.Torque.Util;

namespace NsMinigolf
{
	/// <summary>
	/// Superpower component.
	/// Superpowers are single use items that are granted from clues
	/// The player can only use one superpower per hole. The effectiveness
	/// of the power is random. After it is used, re-rolling or death will
	/// not grant a new superpower either. They have to play all 18 holes
	/// comeplete the course before they get a new one.
	/// </summary>
	internal class SuperPowerComponent : TorqueComponent, ITickObject, IAnimatedObject
   {
      #region Private Static Data Member

      /// <summary>
		/// Absorption animation time.
		/// </summary>
		protected static float sAbsorbTime = 0.6f;

		/// <summary>
		/// Zot ball shot duration
		/// </summary>
		protected static float sZotTime = 0.6f;

		/// <summary>
		/// Minimum glow cycle time.
		/// </summary>
		protected static float sMinGlowTime = 0.1f;

		/// <summary>
		/// Maximum glow cycle time
		/// </summary>
		protected static float sMaxGlowTime = 2.0f;

		/// <summary>
		/// Glow colors as a function of the distance to the nearest ball.
		/// </summary>
		protected static Vector3[] sMinGlow = new Vector3[2] { new Vector3(0.5f, 0.2f, 1.0f), new Vector3(0.6f, 0.5f, 1.0f) };
		protected static Vector3[] sMaxGlow = new Vector3[2] { new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f) };

      #endregion

      #region Protected Data Members

		protected SuperPower _superPower;
		protected bool _active;
		protected bool _isRolling;
		protected bool _usedThisRoll;
		protected string _sceneGroupName;
		protected T3DSceneComponent _sceneGroup;
		protected SpherePhysicsComponent _physComponent;
		protected OutOfBoundsComponent _oobComponent;
		protected bool _needRelease;
		protected float _superPowerEndTime;
		protected float _superPowerTriggerTime;
		protected string _ballOldSkin;
		protected TorqueObject _superPowerShape;
		protected T3DSceneComponent _spShapeScene;
		protected RenderMaterial _spMaterial;
		protected TorqueObject[] _superPowerEmitterNode;
		protected T3DSceneComponent[] _spNodeScene;
		protected Vector3 _sideDirection;
		protected T3DSceneComponent _flagstickScene;
		protected T3DSceneComponent _arrowScene;
		protected Matrix _arrowTransform;
		protected Cue _sound;
		protected float _absorbTimer;
		protected GlowMaterial _absorbMaterial;
		protected float _chainAngle;
		protected float _glowCycle;
		protected Vector3 _zotStart;
		protected Vector3[] _zotEnd;
		protected float _zotTimer;

      #endregion

      #region Properties

      /// <summary>
		/// Name of the scene group of the ball.
		/// </summary>
		public string SceneGroupName
		{
			get { return _sceneGroupName; }
			set
			{
				if (null==value)
					_sceneGroupName = String.Empty;
				else
					_sceneGroupName = value;
			}
		}

		/// <summary>
		/// The superpower held by the ball.
		/// </summary>
		public SuperPower SuperPower
		{
			get { return _superPower; }
			set { _superPower = value; }
		}

		/// <summary>
		/// Returns true when the current superpower is active
		/// </summary>
		public bool Active
		{
			get { return _active; }
		}

		/// <summary>
		/// Returns true if the superpower has been used on the current roll 
		/// </summary>
		public bool UsedThisRoll
		{
			get { return _usedThisRoll; }
		}

      #endregion

      #region TorqueObject and Component

      /// <summary>
		/// Copy the component.
		/// We do this to replicate the component for effects.
		/// </summary>
		/// <param name="dstComponent_"></param>
		public override void CopyTo(TorqueComponent dstComponent_)
		{
			base.CopyTo(dstComponent_);

			// copy this instance
			SuperPowerComponent dstComponent = (SuperPowerComponent)dstComponent_;
			dstComponent.SceneGroupName = SceneGroupName;
		}

		#endregion

		#region ITickObject, IAnimatedObject implementation

		public void ProcessTick(Move move, float timeStep)
		{
			SuperPowerData spData = GameData.SuperPowerList[(int)_superPower];

			// determine if we are not active
			_UpdateFxParticle();
			if (!_active)
			{
				// keep arrow nav updated
				if (null!=_arrowScene)
				{	
					// Yaw around the vertical axis from the ball's forward; Atan2(-X, Y) gives 0
					// when forward is +Y.
					float ballZ = (float)Math.Atan2(-_physComponent.Forward().X,_physComponent.Forward().Y);
					Matrix B = Matrix.CreateFromYawPitchRoll(0,0,ballZ);
					B.Translation = _sceneGroup.Transform.Translation;
					Matrix arrow = Matrix.Multiply(_arrowTransform,B);
					// move the transform to have the origin be at the top of the ball
					_arrowScene.Rotation = Quaternion.CreateFromRotationMatrix(arrow);
					// Lifts the arrow by two radii so it sits above the ball instead of inside it.
					_arrowScene.Position = arrow.Translation + new Vector3(0, 0, 2 * _physComponent.Radius);
					_arrowScene.Scale = _sceneGroup.Scale;
				}
				
				// check for auto-trigger
				if( !spData.NeedsTrigger )
				{
               // Powers without a trigger fire on the first inactive tick; the return skips the
               // rest of this tick.
               _Trigger(); //Automatically trigger powers that don't require triggers!
               return;
				}

				// check for need-trigger
				bool isWarped;
				float x, z;
				// A warped move is read as the trigger being held; the power fires only on the
				// first tick of a press, and the button must be released (not warped) before it
				// can fire again.
				GameManager.Instance.GetMove(timeStep,out isWarped,out x,out z);
				if( !isWarped )
				{
					// released trigger
					_needRelease =  false;
					return;
				}
				else
				{
					// check for release once
					if( !_needRelease && _ReadyToTrigger( ) )
					{
						_Trigger();
					}
					// Set after the trigger check so holding the button across ticks cannot fire
					// twice.
					_needRelease = true;
				}

				// nothing more to do, not active
				return;
			}

			// lavasafe relies on being at top
			if( _superPower == SuperPower.LavaSafe)
			{
				// Keeping the ball out of rest means the lava contact handling keeps running while
				// the power is on.
				_physComponent.ResetRest();
			}

			// absorb animation
         if( _superPower == SuperPower.NoBounce && _absorbTimer > 0.0f)
			{
				// note: we started here...
				_absorbTimer -= timeStep;
				if (_absorbTimer > 0.0f)
				{
					// Fraction of the absorb time left, from 1 down to 0; the green tint fades as
					// it drops and the power skin comes back when it reaches 0.
					float t = _absorbTimer / sAbsorbTime;
					_absorbMaterial.TintAdd = new Color(0,t,0);
					_absorbMaterial.TintMultiply = new Color(1-t,1,1-t);
				}
				else
				{
					_SetSuperSkin();
				}
			}

			// process 'every frame' Effect
			if( spData.EveryFrame )
			{
				switch(_superPower)
				{
					case SuperPower.AntisocialBall:
					{
						const float puffDistance = 11.0f;
						float nearestDist = puffDistance;
						
						// for each ball in the game
						foreach(TorqueObject golfBall in GameManager.Instance.GolfBallList )
						{
							BallModeComponent golfBallMode = golfBall.Components.FindComponent<BallModeComponent>();

							// see if it's me - skip it
							if( golfBall != base.Owner &&
								 golfBallMode.Mode != GolfBallMode.MaxPuttsMode &&
								 golfBallMode.Mode != GolfBallMode.InCupMode)
							{
								T3DSceneComponent golfBallScene = golfBall.Components.FindComponent<T3DSceneComponent>();
								SpherePhysicsComponent golfPhysics = golfBall.Components.FindComponent<SpherePhysicsComponent>();
								Vector3 diff = golfBallScene.Position - _physComponent.Position;
								// Distance is clamped to at least 1 so the normalize below and the
								// push size stay bounded when balls overlap.
								float dist = Math.Max(1.0f,diff.Length());
								
								if( dist > puffDistance )
									continue; // too far away

								// record the nearest
								if( dist < nearestDist )
									nearestDist = dist;

								// yes - yes! push it away from me :-)
								float magnitude = (float)Math.Pow(puffDistance-dist,2)*0.04f*timeStep;
								Vector3 diffNorm = Vector3.Normalize(diff);
								golfPhysics.ApplyImpulse(diffNorm*magnitude);
							}
						}

						if ( _spMaterial != null && _spMaterial is GlowMaterial)
						{
							// Get the distance nondimension, set the phase elapsed...
							float u = nearestDist / puffDistance;
							float cycleTime = sMinGlowTime + u*(sMaxGlowTime-sMinGlowTime);
							_glowCycle += MathHelper.TwoPi*timeStep/cycleTime;

							// Calculate the cycled u (phase distance)
							float cycleU = (float)(Math.Sqrt((0.5f*Math.Sin(_glowCycle)+0.5f)));
							Vector3 tmin = sMinGlow[0] + u*(sMaxGlow[0]-sMinGlow[0]);
							Vector3 tmax = sMinGlow[1] + u*(sMaxGlow[1]-sMinGlow[1]);

							Vector3 t = tmin + cycleU*(tmax-tmin);
							float scale = 0.25f;

							(_spMaterial as GlowMaterial).TintAdd = new Color(t.X,t.Y,t.Z);
							(_spMaterial as GlowMaterial).TintMultiply = new Color(scale,scale,scale);
						}
					}
					break;
					
					case SuperPower.CupAttract:
					case SuperPower.SuperCupAttract:
					{
						if( _flagstickScene == null )
						{
							TorqueObject theFlag = TorqueObjectDatabase.Instance.FindObject<TorqueObject>("CupFlag");
							if( theFlag == null ) 
								break;
							_flagstickScene = theFlag.Components.FindComponent<T3DSceneComponent>();
						}
						Vector3 diffNorm = _flagstickScene.Position - _physComponent.Position;
						// Pull is horizontal only; the length check avoids normalizing a zero
						// vector when the ball is right under the flag.
						diffNorm.Z = 0;
						if( diffNorm.LengthSquared() > 0.00000001f )
						{
							diffNorm = Vector3.Normalize(diffNorm);
							_physComponent.ApplyImpulse(diffNorm*0.012f);
						}
					}
					break;
				} // switch
			} // every frame

			// check for power finish
			if( _superPowerEndTime != -1.0f )
			{
				_superPowerEndTime -= timeStep;
				if( _superPowerEndTime <= 0.0f )
					StopPower();
			}
		}

		public void InterpolateTick(float pct)
		{
		}

		public void UpdateAnimation(float time)
		{
			_UpdateFxShape(time);
			_UpdateFxParticle();
		}
		#endregion

		#region Public Methods

		public void BeginRolling()
		{
			_isRolling = true;

			// make arrow visible
			if( _arrowScene != null )
				_arrowScene.Visible = true;
		}

		public void EndRolling()
		{
			// auto cancel power
			if( GameData.SuperPowerList[(int)_superPower].NeedsTrigger )
			{
				// A power still waiting for its trigger is cancelled when the roll ends; StopPower
				// returns at once if it never became active.
				StopPower();
				//Cancel un-triggered powers at the end of a swing
			}
			_isRolling = false;
			_usedThisRoll = false;
 
			// make arrow invisible
			if (null!=_arrowScene)
				_arrowScene.Visible = false;
		}

		public void StopPower()
		{
			// all done
			if( !_active )
				return;

			_active = false;

			// kill the emitter
			if( _superPowerEmitterNode != null )
			{
				foreach(TorqueObject toDestroy in _superPowerEmitterNode )
                {
                     // Only emitter nodes whose first emitter has a zero lifetime are unregistered
                     // here; the others are left to finish on their own.
                     if (toDestroy.Components.FindComponent<T3DParticleEffectComponent>().Emitters[0].ParticleEmitterData.LifetimeMS == 0)
                    {
					TorqueObjectDatabase.Instance.Unregister(toDestroy);
                    }
				}
			}

			// remove the tsshape
			if( _superPowerShape!=null )
				TorqueObjectDatabase.Instance.Unregister(_superPowerShape);
			_superPowerShape = null;
			
			// turn off sound
			if( _sound != null && _sound.IsCreated && !_sound.IsDisposed )
			{
				_sound.Stop(AudioStopOptions.Immediate);
				_sound.Dispose();
				_sound =  null;
			}

			// put back the skin
			if( _ballOldSkin != null )
			{
				SkinComponent skinComponent;
				skinComponent = base.Owner.Components.FindComponent<SkinComponent>();
				skinComponent.SetSkin(_ballOldSkin);
			}
		}
		
		public void OnCollision(SpherePhysicsContact contact, float speed)
		{
         if (_superPower != SuperPower.NoBounce || !_active)
				return;

         //I don't give a damn about slower sides
         if (speed < 12.5f)
         {
            return;
         }
			Quaternion direction = ParticleHelper.CalcAxisQuaternion(contact.Normal);

			// note: we aren't really looking for a return value, will have to restructure
			ParticleHelper
				.BuildEmitterNode(contact.Position,direction,new T3DParticleEmitter[] { ParticleHelper.CreateNoBounceEffect()});	
			
			// point 2: we've seen it
			SkinComponent skinComponent;
			skinComponent = base.Owner.Components.FindComponent<SkinComponent>();
			skinComponent.SetSkin("spabsorbbounce");
			// The glow material is kept so ProcessTick can fade its tint while the absorb timer
			// runs.
			_absorbMaterial = skinComponent.GetSkinMaterial(false) as GlowMaterial;

			// point 1: setup timer to show 'absorbtion'
			// note: GlowMaterial uses time delta to increment phase cycle...
			_absorbTimer = sAbsorbTime;
		}

		public void ProcessContact(ref SpherePhysicsContact contact)
		{
			// Only the first surface-changing powers (up to NoBounce) alter the contact;
			// every other power leaves the surface untouched.
			if ( !_active || _superPower > SuperPower.NoBounce)
				return;

			PhysicalSurfaceDefinition oldSurface = contact.Physics;
			// note: we won't be canceling this reference, so allow the new definition to persist on its own
			// note: could leak, but we'll just waste some memory if that occurs
			contact.Physics = new PhysicalSurfaceDefinition(true);
			// The copy must follow the allocation: the old surface is copied into the new one so
			// that each case below only overrides what it changes.
			oldSurface.CopyTo(ref contact.Physics);

			switch( _superPower )
			{
				case SuperPower.StickyIce:
					if( contact.Physics.IsSnow )
					{
						// make sticky
						contact.Physics.SetRestitution(0.6f);
						contact.Physics.SetFriction( 0.1f,
							0.32f,
							0.045f );
					}
					break;
					
				case SuperPower.NoFriction:
					contact.Physics.SetFriction(0.0f,
						0.0f,
						0.0f );
					break;
					
				case SuperPower.NoBounce:
					if (contact.Physics.Force>0.0f)
					{
						// On a contact with force, bounce is halved rather than removed; with no
						// force it is removed entirely below.
						contact.Physics.SetRestitution(contact.Physics.Restitution*0.5f);
					}
					else
					{
						contact.Physics.SetRestitution(0.0f);
					}
					break;
					
				case SuperPower.LavaSafe:
					// remove lava
					if( contact.Physics.IsLava )
					{
						contact.Physics.SetFlags(null,
							null,
							false,
							null);
					}
					break;

				default:
					break;
			}

			// reground spins in sand and snow
			if( GameData.SuperPowerList[(int)_superPower].Spin.LengthSquared() > 0.0f )
			{
				contact.Physics.SetFriction(0.44f,
					0.025f,
					null);
			}
		}
		#endregion
		
		#region Protected Methods
		
		protected override bool _OnRegister( TorqueObject owner )
		{
			// call parent
			if(!base._OnRegister(owner))
				return false;
            
			// get our group
			TorqueInterfaceWrap<T3DSceneComponent> SceneInterface = 
				base.Owner.Components.GetInterface<TorqueInterfaceWrap<T3DSceneComponent>>("sceneComponent",_sceneGroupName);
			_sceneGroup = SceneInterface.Wrap;

			// arrows are only on arrow based superpowers
			if( _superPower >= SuperPower.NudgeLeft && _superPower <= SuperPower.ExplosiveRightspin )
			{
				// make an arrow
				TorqueObject newArrow = new TorqueObject();
				newArrow.Name = "SpArrow_"+_sceneGroupName;

				// create the scene communicator
				T3DSceneComponent tsscene = new T3DSceneComponent();

				// this new object gets its own scene group named after the object
				tsscene.SceneGroup = newArrow.Name;
				// start with the ball's position
				tsscene.Position = _sceneGroup.Position;

				// nav arrows are off normally
				tsscene.Visible = false;
				// add the component to 
				newArrow.Components.AddComponent(tsscene);

				//Create the T3DTSRenderComponent and add it to the new object
				T3DTSRenderComponent tsRender = new T3DTSRenderComponent();

				// this new object is a member of the same scene group as the scene component we previously fetched
				tsRender.SceneGroupName = newArrow.Name;
				// specify the shape
				tsRender.ShapeName = "data\\shapes\\images\\sp_arrow.dts";
				// add the component
				newArrow.Components.AddComponent(tsRender);

				// register this object, which adds it as a visible member to TorqueObjectDatabase.Instance.Scene
				if(!Game.Instance.RegisterCleanup(newArrow))
					return false;
				
				_arrowScene = tsscene;
				
				// figure out rotational motion
				SuperPowerData pwrData = GameData.SuperPowerList[(int)_superPower];
				
				_arrowTransform = Matrix.Identity;

				// Spinning powers aim the arrow along the spin axis crossed with up; near-vertical
				// impacts tip the arrow up; otherwise it points along the flat part of the impact.
				if( pwrData.Spin.LengthSquared() > 0.000001f )
				{
					Vector3 around = Vector3.Cross(pwrData.Spin,-Game.Instance.GravityDirection);
					_arrowTransform = MatrixUtil.CreateAimedTransform(new Vector3(0,0,0),around);
				}
				else if( Math.Abs(pwrData.Impact.X) < 0.001f && Math.Abs(pwrData.Impact.Y) < 0.001f && Math.Abs(pwrData.Impact.Z) > 0.1f ||
					Math.Abs(pwrData.MinImpact.X) < 0.001f && Math.Abs(pwrData.MinImpact.Y) < 0.001f && Math.Abs(pwrData.MinImpact.Z) > 0.1f )
				{
					// NOTE: could handle in the common lines, but I need to flip the top points up
					_arrowTransform = Matrix.Transform(_arrowTransform,Quaternion.CreateFromYawPitchRoll(0.0f,MathHelper.PiOver2,0.0f));
				}
				else if( pwrData.Impact.LengthSquared() > 0.0000001f )
				{
					Vector3 toImpact = new Vector3( pwrData.Impact.X,pwrData.Impact.Y,0);
					_arrowTransform = MatrixUtil.CreateAimedTransform(new Vector3(0,0,0),toImpact);
				}
				else if( pwrData.MinImpact.LengthSquared() > 0.0000001f )
				{
					Vector3 toImpact = new Vector3( pwrData.MinImpact.X,pwrData.MinImpact.Y,0);
					_arrowTransform = MatrixUtil.CreateAimedTransform(new Vector3(0,0,0),toImpact);
				}
			}

			// tick system
			if( _superPower!=SuperPower.None )
			{
				GarageGames.Torque.Sim.ProcessList.Instance.AddTickCallback(base.Owner,this);
				GarageGames.Torque.Sim.ProcessList.Instance.AddAnimationCallback(base.Owner,this);
			}
			
			return true;
		}

		protected override void _PostRegister()
		{
			base._PostRegister();

			// get the physics component from owner
			_physComponent = base.Owner.Components.FindComponent<SpherePhysicsComponent>();
			_oobComponent = base.Owner.Components.FindComponent<OutOfBoundsComponent>();
			
			// store original skin name
			SkinComponent skinComponent;
			skinComponent = base.Owner.Components.FindComponent<SkinComponent>();
			// Captured after all components are registered, before any power skin is set, so
			// StopPower can restore it.
			_ballOldSkin = skinComponent.GetSkin(false);
		}

		protected override void _OnUnregister()
		{

			base._OnUnregister();
		}

		/// <summary>
		/// Handle super-shape updates
		/// </summary>
		/// <param name="timeStep"></param>
		protected void _UpdateFxShape(float timeStep)
		{
			if( _superPowerShape != null )
			{
				// handle movement with the ball
				_spShapeScene.Position = _physComponent.Position;
				_spShapeScene.Scale = _sceneGroup.Scale;

				float velocMag = _physComponent.Velocity.Length();
				// Below this speed the shape keeps its last rotation so it does not spin on a
				// resting ball.
				if( velocMag > 0.032f )  // moving
				{
					float z = 0.0f;
					float y = 0.0f;

					Vector3 tgVelocity = new Vector3(0,1.0f,0);
					if( _superPower == SuperPower.LavaSafe ||
						 _superPower == SuperPower.StickyIce ) 
						// use ball as forward indicator, since it spins more than once along its nose on each roll
						tgVelocity = _physComponent.Forward();
					else if( _superPower == SuperPower.CupAttract ||
						_superPower == SuperPower.SuperCupAttract )
					{
						if( _flagstickScene != null )
                     tgVelocity = _flagstickScene.Position - _physComponent.Position;

						else // anything
							tgVelocity = new Vector3(0,1.0f,0);
					}
					else // anything
						tgVelocity = new Vector3(0,1.0f,0);

					// find ball movement space coordinates
					z = (float)Math.Atan2(-tgVelocity.X,tgVelocity.Y);

					// calculate chain rotation
					// ndA = ndS / (pi * r)
					Quaternion Qz = Quaternion.CreateFromYawPitchRoll(0,0,z);
					if( _superPower == SuperPower.LavaSafe ) // flame particular
					{
						// Flame tilt grows with speed: at speed 19.6 it leans 45 degrees.
						y = (float)Math.Atan2(velocMag,19.6f);
					}
					else if( _superPower == SuperPower.StickyIce ) // particular
					{
						// Rolled angle is distance over pi times radius, so the chain turns with
						// the ball's rolling.
						_chainAngle += timeStep * velocMag / (float)(_physComponent.Radius * Math.PI);
						y = -_chainAngle;
					}
					Quaternion Qy = Quaternion.CreateFromYawPitchRoll(0,y,0);

					// calculate the rotation
               Quaternion qDir = Quaternion.Multiply(Qz, Qy);
					if( _superPower == SuperPower.LavaSafe ) // flame particular
					{
						qDir = Quaternion.Multiply(qDir, Quaternion.CreateFromYawPitchRoll((float)Math.Sin(Game.Instance.Engine.TorqueTime * 0.01f), 0, 0));
					}

					_spShapeScene.Rotation = qDir;
				}
			}
		}
		
		/// <summary>
		/// Used to update the position of all the emitters, used for spins and stuff.
		/// </summary>
		protected void _UpdateFxParticle()
		{
			if( _superPowerEmitterNode != null )
			{
				Matrix dirMat;
				// With two emitter nodes they sit on opposite sides of the ball; sideOf flips sign
				// each pass.
				Vector3 sideOf = _spNodeScene.Length>1?_sideDirection:new Vector3(0,0,0);
				float curTime = Game.Instance.Engine.TorqueTime-_superPowerTriggerTime;
				Vector3 ioBallVelocity = _physComponent.Velocity;
				foreach(T3DSceneComponent scene in _spNodeScene)
				{
					// move position
					scene.Position = _physComponent.Position + (sideOf * _physComponent.Radius);
					sideOf = -sideOf;

					// move direction
					switch( _superPower )
					{
						case SuperPower.SuperBackspin:
						case SuperPower.SuperBackLeftspin:
						case SuperPower.SuperBackRightspin:
						case SuperPower.SuperLeftspin:
						case SuperPower.SuperRightspin:
						case SuperPower.ExplosiveBackspin:
						case SuperPower.ExplosiveBackLeftspin:
						case SuperPower.ExplosiveBackRightspin:
						case SuperPower.ExplosiveLeftspin:
						case SuperPower.ExplosiveRightspin:		
							Vector3 spinAxis = _sideDirection;
							Vector3 outAxis = Vector3.Normalize(Vector3.Cross(spinAxis,-Game.Instance.GravityDirection));
							Vector3 sideAxis = Vector3.Normalize(Vector3.Cross(spinAxis,outAxis));
							outAxis = Vector3.Normalize(Vector3.Cross(-spinAxis,sideAxis));
							// The emitter plane rotates around the spin axis at pi/200 radians per
							// time unit of trigger-relative time.
							float sBA = (float)Math.Sin(-curTime*MathHelper.Pi/200);
							float cBA = (float)Math.Cos(-curTime*MathHelper.Pi/200);
							Vector3 P = sBA * outAxis + cBA * sideAxis;
							Vector3 U = cBA * outAxis - sBA * sideAxis;
							dirMat = Matrix.Identity;
							dirMat.Right = spinAxis;
							dirMat.Backward = P;
							dirMat.Up = U;
							scene.Rotation = Quaternion.CreateFromRotationMatrix(dirMat);
							// Adds the rotating up direction so spin particles leave the ball
							// sideways from its motion.
							ioBallVelocity += U;
							break;
						case SuperPower.CupAttract:
						case SuperPower.SuperCupAttract:
							if( _flagstickScene != null )
							{
								Vector3 dirTo = new Vector3(
									_flagstickScene.Position.X-_sceneGroup.Position.X,
									_flagstickScene.Position.Y-_sceneGroup.Position.Y,
									0);
								scene.Rotation = ParticleHelper.CalcAxisQuaternion(dirTo);
							}
							scene.Position += new Vector3(0,0,_physComponent.Radius);
							break;
						default:
							break;
					}
				}

				// update velocity if using it
				if( GameData.SuperPowerList[(int)_superPower].Time > 0.0f )
				{
					foreach(TorqueObject toDestroy in _superPowerEmitterNode )
					{
						T3DParticleEffectComponent fx = toDestroy.Components.FindComponent<T3DParticleEffectComponent>();
                  for (int i = 0; i < fx.Emitters.Count; i++)
                  {
                     fx.Emitters[i].Velocity = ioBallVelocity;
                  }
					}
				}
			}
		}

		/// <summary>
		/// Called internally
		/// </summary>
		protected bool _ReadyToTrigger()
		{
			// conditions for failure
			if( !_isRolling ||
				_usedThisRoll ||
				!GameData.SuperPowerList[(int)_superPower].NeedsTrigger ||
				_superPower == SuperPower.None ||
				_oobComponent.IsOob ||
				_physComponent.AtRest() )
			{
				return false;
			}

			// ready to go!
			return true;
		}

		/// <summary>
		/// Called internally
		/// </summary>
		protected void _Trigger()
		{
			// data
			SuperPowerData spData = GameData.SuperPowerList[(int)_superPower];

			// we're off
			_active = true;
			_usedThisRoll = true;
			_superPowerEndTime = spData.Time;
			_superPowerTriggerTime = Game.Instance.Engine.TorqueTime;

			if( _arrowScene != null)
				_arrowScene.Visible = false;

			// get ball directiony stuff
			Vector3 ballForward = Vector3.Normalize(_physComponent.Forward());
			float ballSpeed = _physComponent.Velocity.Length();
			// Up is rebuilt as right cross forward so the three axes are orthonormal even if the
			// ball's forward has a vertical part.
			Vector3 ballUp = -Game.Instance.GravityDirection;
			Vector3 ballRight = Vector3.Normalize(Vector3.Cross(ballForward,ballUp));
			ballUp = Vector3.Normalize(Vector3.Cross(ballRight,ballForward));
			Quaternion shapeDir = Quaternion.Identity;

			// create shape if there is one
			if( spData.FxShape != null )
			{
				// note: only one
				if( _superPowerShape != null )
				{
					TorqueObjectDatabase.Instance.Unregister(_superPowerShape);
					_superPowerShape = null;
				}

				// make an fx shape
				TorqueObject newShape = new TorqueObject();
				newShape.Name = "SpFxShape_"+_sceneGroupName;

				// create the scene communicator
				T3DSceneComponent tsscene = new T3DSceneComponent();

				// this new object gets its own scene group named after the object
				tsscene.SceneGroup = newShape.Name;
				// start with the ball's position
				tsscene.Position = _physComponent.Position;
				// add the component to 
				newShape.Components.AddComponent(tsscene);

				//Create the T3DTSRenderComponent and add it to the new object
				T3DTSRenderComponent tsRender = new T3DTSRenderComponent();

				// this new object is a member of the same scene group as the scene component we previously fetched
				tsRender.SceneGroupName = newShape.Name;
				// specify the shape
				tsRender.ShapeName = spData.FxShape;
				// add the component
				newShape.Components.AddComponent(tsRender);

				// register this object
				if(Game.Instance.RegisterCleanup(newShape))
				{
					_superPowerShape = newShape;
					_spShapeScene = tsscene;
				}
			}

			// apply impulse from power
			Vector3 dir = _ApplyPowerForces(
				spData,
				ballRight,
				ballForward,
				ballUp,
				ballSpeed);

			// determine direction of smoke, based on forward flame vector
			if( dir.LengthSquared() > 0.000001f)
				shapeDir = ParticleHelper.CalcAxisQuaternion(dir);
			
			// create particle system if there is one
			if( spData.FxParticle )
			{
				T3DParticleEmitter[] spEmitters = ParticleHelper.CreateSuperPowerEffects(_superPower);

				if( spEmitters.Length > 0 )
				{
					TorqueObject fxEffect = ParticleHelper.BuildEmitterNode(_physComponent.Position,shapeDir,spEmitters);

					// special twin emitter handling
					if( _superPower >= SuperPower.SuperBackspin && _superPower <= SuperPower.ExplosiveRightspin )
					{
						T3DParticleEmitter[] spDualEmitters = ParticleHelper.CreateSuperPowerEffects(_superPower);
						TorqueObject fxEffect2 = ParticleHelper.BuildEmitterNode(_physComponent.Position,shapeDir,spDualEmitters);
						_superPowerEmitterNode = new TorqueObject[] { fxEffect, fxEffect2 };
						_spNodeScene = new T3DSceneComponent[] { fxEffect.Components.FindComponent<T3DSceneComponent>(),fxEffect2.Components.FindComponent<T3DSceneComponent>()};
					}
					else
					{
						_superPowerEmitterNode = new TorqueObject[] { fxEffect };
						_spNodeScene = new T3DSceneComponent[] { fxEffect.Components.FindComponent<T3DSceneComponent>()};
					}
				}
			}
			
			// this is hacky but fast
			if( _superPower == SuperPower.ZotBall )
			{
				_DoZotBalls();
			}
			if( _superPower == SuperPower.ImmediateStop )
			{
				_DoImmediateStop();
			}

			// set the skin for an appropriate power
			_SetSuperSkin();

			// create sound if there is one
			if( spData.FxSound != null )
				_sound = Game.Instance.Play2DSound(spData.FxSound);
		}

		/// <summary>
		/// Apply the power force, return the applied unmagnitude
		/// </summary>
		protected Vector3 _ApplyPowerForces(
			SuperPowerData spData,
			Vector3 ballRight,
			Vector3 ballForward,
			Vector3 ballUp,
			float speed)
		{
			// note: speed+userForce just exists to give better appreciation over direction
			Vector3 dir = new Vector3(0,0,0);
			if( spData.Impact.LengthSquared() > 0.0f || spData.MinImpact.LengthSquared() > 0.0f )
			{
        // default velocity to zero
        if (spData.Stop)
        {
          _physComponent.Velocity = new Vector3(0, 0, 0);
        }

        // right, forward, up, speed, control
        Vector3 magnitude = speed * _physComponent.Mass * new Vector3(spData.Impact.X, spData.Impact.Y, spData.Impact.Z);

				// compensate for min-speed boosting everywhere
				if( Math.Abs(magnitude.X) < Math.Abs(spData.MinImpact.X) ||
					 magnitude.X*spData.MinImpact.X < 0.0f )
            magnitude.X = spData.MinImpact.X;
				if( Math.Abs(magnitude.Y) < Math.Abs(spData.MinImpact.Y) ||
					 magnitude.Y*spData.MinImpact.Y < 0.0f )
            magnitude.Y = spData.MinImpact.Y;
				if( Math.Abs(magnitude.Z) < Math.Abs(spData.MinImpact.Z) ||
					 magnitude.Z*spData.MinImpact.Z < 0.0f )
            magnitude.Z = spData.MinImpact.Z;

				// make it into RFU from right, forward, up
            magnitude = magnitude.X * ballRight + magnitude.Y * ballForward + magnitude.Z * ballUp;

				// apply it
				_physComponent.ApplyImpulse(magnitude);
            _sideDirection = ballRight; //This will give a REALLY BAD EFFECT if you perform a bending shot
            
            // record direction
            dir = Vector3.Normalize(magnitude);
			}

			// if there is omega, apply it too
			if( spData.Spin.LengthSquared() > 0.0f )
			{
				// right, forward, up, speed, control
				Vector3 magnitude = new Vector3(spData.Spin.X,spData.Spin.Y,spData.Spin.Z);

				// make it into RFU from right, forward, up
				magnitude = magnitude.X * ballRight + magnitude.Y * ballForward + magnitude.Z * ballUp;

				// apply it
				_physComponent.Omega = magnitude;
				// When a power has both impact and spin, the spin axis wins as the side direction
				// used by twin emitters.
				_sideDirection = Vector3.Normalize(magnitude);
			}
			
			// return direction
			return dir;
		}

		/// <summary>
		/// Called internally
		/// </summary>
		protected void _SetSuperSkin()
		{
			// not if we're not active, or not the right type
			if( !_active ||
				(_superPower != SuperPower.NoBounce &&
				 _superPower != SuperPower.NoFriction &&
				 _superPower != SuperPower.LavaSafe &&
				 _superPower != SuperPower.AntisocialBall ) )
				return;

			// apply skin
			SkinComponent skinComponent;
			skinComponent = base.Owner.Components.FindComponent<SkinComponent>();
			switch(_superPower)
			{
				case SuperPower.NoBounce:
					skinComponent.SetSkin("spnobounce");
					break;
				
				case SuperPower.NoFriction:
					skinComponent.SetSkin("spnofriction");
					break;
				
				case SuperPower.LavaSafe:
					skinComponent.SetSkin("spflame");
					break;

				case SuperPower.AntisocialBall:
					skinComponent.SetSkin("spantisocial");
					break;
			}

			_spMaterial = skinComponent.GetSkinMaterial(false);
		}
		
		/// <summary>
		/// Creates zot ball effects
		/// </summary>
		protected void _DoZotBalls()
		{
			// Setup the holding timer
			_zotTimer = 1.0f;
			_zotStart = _physComponent.Position;
			// Holds at most three targets; the loop writes one entry per eligible ball, so a
			// fourth eligible ball would index past the end.
			_zotEnd = new Vector3[3];
			
			// this could probably be serverized to make everything fair
			int zotBalls = 0;
			foreach(TorqueObject golfBall in GameManager.Instance.GolfBallList )
			{
				BallModeComponent golfBallComp = golfBall.Components.FindComponent<BallModeComponent>();

				// see if it's me - skip it
				if( golfBall != base.Owner && 
					 golfBallComp.Mode != GolfBallMode.MaxPuttsMode &&
					 golfBallComp.Mode != GolfBallMode.InCupMode )
				{
					SpherePhysicsComponent physComponent = golfBall.Components.FindComponent<SpherePhysicsComponent>();
					float lenToBall = (physComponent.Position-_physComponent.Position).Length();
					// Skips a ball at exactly the same position, since normalizing a zero
					// difference would give an undefined direction.
					if( lenToBall > 0 )
					{
						Vector3 dirToBall = Vector3.Normalize(physComponent.Position-_physComponent.Position);
						
						// vaporize incoming balls!
						float fraction = 1.0f;
						Poly poly;
						Vector3 normal;
						if( PolyHelper.CastRay(_physComponent.Position,
							physComponent.Position,
							null,
							null,
							base.Owner,
							out poly,
							out normal,
							ref fraction) )
						{
							// The ray hit geometry first, so the zot ends at the hit point (start
							// plus direction times distance times the hit fraction) and the target
							// ball gets no bump.
							_zotEnd[zotBalls] = _zotStart + dirToBall * lenToBall * fraction;
						}
						else
						{
							_zotEnd[zotBalls] = physComponent.Position;

							// do a mini-bump if we aren't vaporizing
							physComponent.ApplyImpulse(dirToBall*1.8f);
						}
						
						// create the emitter end for the balls
						Quaternion impactEffectAxis = ParticleHelper.CalcAxisQuaternion(-dirToBall);
						TorqueObject impactEmitters = ParticleHelper
							.BuildEmitterNode(_zotEnd[zotBalls],impactEffectAxis,new T3DParticleEmitter[] {ParticleHelper.CreateZotImpactEffectA(),ParticleHelper.CreateZotImpactEffectB()});
						
						// next zot ball
						zotBalls++;
					}
				}
			}
		}
		
		/// <summary>
		/// this 'Do' function is temporary - depends on being an immediate superpower
		/// </summary>
		protected void _DoImmediateStop()
		{
			// trigger the superstop power-up
			PowerUpComponent powerUpComponent;
			powerUpComponent = base.Owner.Components.FindComponent<PowerUpComponent>();
			// The power-up component does the stop itself; this works only because the power fires
			// immediately.
			powerUpComponent.Trigger(PowerUpType.SuperStop,null);
    }
		#endregion
	}
}
