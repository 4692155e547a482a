using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GFX;
using GarageGames.Torque.T3D;
using GarageGames.Torque.XNA;
using GarageGames.Torque.Materials;

namespace NsMinigolf
{
	/// <summary>
	/// Implements an emitter that can emit sound effects at a PositionTransformComponent location.
	/// </summary>
	class AudioEmitterComponent : TorqueComponent, ITickObject
    {
		#region Properties

        /// <summary>
        /// The name of the sound to emit. This is the cue's name as specified
        /// in your xact project file.
        /// </summary>
        public string AudioName
        {
            get { return _audioName; }
            set { _SetAudioName(value); }
        }
        protected string _audioName;

        /// <summary>
        /// The maximum distance that the sound can be heard.
        /// </summary>
        public float MaxDistance
        {
            get { return _distance; }
            set { _distance = value; }
        }
        protected float _distance = 100f;

        /// <summary>
        /// The volume of the sound that this component emits.
        /// </summary>
        public float Volume
        {
            get { return _volume; }
            set { _SetVolume(value); }
        }
        protected float _volume = 1f;

        /// <summary>
        /// Specifies whether this sound should be 3d (spatial), or
        /// just 2d (stereo).
        /// </summary>
        public bool Is3D
        {
            get { return _is3D; }
            set { _is3D = value; }
        }
        protected bool _is3D = true;

        /// <summary>
        /// The SoundCue presently being emitted by this component.
        /// </summary>
        public Microsoft.Xna.Framework.Audio.Cue AudioCue { get { return _audioCue; } }

		#endregion

		#region Fields

        protected Microsoft.Xna.Framework.Audio.Cue _audioCue;
        protected T3DSceneComponent _sceneGroup;

		#endregion

		#region ITickObject Members

        /// <summary>
        /// Runs every tick once registered, and assumes both _sceneGroup and _audioCue are
        /// non-null. _OnRegister only adds the callback after a cue was created, so this holds
        /// unless AudioName is later set to null or to a cue that fails to play.
        /// </summary>
        public void ProcessTick(Move m, float dt)
        {
            float dist = (Game.Instance.Listener.Position - _sceneGroup.Position).Length();
            // Distance is scaled by MaxDistance, so 0 means at the emitter and 1 means at the edge
            // of hearing. For example, 25 units away with MaxDistance 100 gives 0.25, and the cue
            // receives 25. Values above 100 are passed through unclamped, and a MaxDistance of
            // zero divides by zero.
            float distPercent = dist / _distance;

            _audioCue.SetVariable("DistancePercent", distPercent * 100.0f);
        }

        public void InterpolateTick(float percent)
        {
        }

        #endregion

		#region Protected methods
		
		protected override bool _OnRegister( TorqueObject owner )
		{
			if( !base._OnRegister( owner ) )
				return false;

            // Must be looked up before _SetAudioName below, because that method does nothing and
            // returns false while _sceneGroup is null. This is also why setting AudioName before
            // registration only stores the name.
            _sceneGroup = Owner.Components.FindComponent<T3DSceneComponent>();

            // A missing scene component, a null name or a failed play all fail registration.
            if (!_SetAudioName(_audioName))
            {
                return false;
            }

            // Set the volume.
            _SetVolume(_volume);

            ProcessList.Instance.AddTickCallback(owner, this);
            return true;
		}

		protected override void _OnUnregister()
		{
			base._OnUnregister();
            // Passing null stops and disposes the current cue without starting a new one. The name
            // is kept for a later registration.
            string audioName = _audioName;
            _SetAudioName(null);
            _audioName = audioName;
		}

        /// <summary>
        /// Replaces any playing cue immediately. The 3D cue takes its position from the scene
        /// component only at creation time, with zero velocity. Returns true only when a new cue is
        /// playing.
        /// </summary>
        protected bool _SetAudioName(string name)
        {
            _audioName = name;
            if (_sceneGroup != null)
            {
                // Stop and release our audio object.
                if (_audioCue != null)
                {
                    _audioCue.Stop(Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);
                    _audioCue.Dispose();
                    _audioCue = null;
                }

                // Return false if our name is null.
                if (_audioName == null)
                    return false;
                
                // Play the cue in 3d.
                if (_is3D)
                {
                    _audioCue = Game.Instance.Play3DSound(_audioName,
                        _sceneGroup.Position,
                        new Vector3(0.0f, 0.0f, 0.0f));
                }
                else
                {
                    _audioCue = Game.Instance.Play2DSound(_audioName);
                }
                _SetVolume(_volume);
                return _audioCue != null;
            }

            return false;
        }

        protected void _SetVolume(float volume)
        {
            _volume = volume;
            if (_audioCue != null)
            {
                // Set the volume.
                _audioCue.SetVariable("Volume", _volume);
            }
        }

		#endregion
	}
}
