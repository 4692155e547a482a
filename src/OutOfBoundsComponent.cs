/*
 * Watches a sphere-physics ball each tick and starts an out-of-bounds sequence when it drops below
 * a height, is crushed, touches an instant-kill or lava surface, or comes to rest on an
 * out-of-bounds surface. The sequence runs through two timed callbacks on the real-time schedule.
 * _DoOob freezes the ball and notifies the game manager. After 1500, _ResumeOob puts the ball back
 * at the last checkpoint. After another 2000, _FinishOob clears the flag so detection and
 * checkpointing resume. The shared _isOob flag stops the sequence from being retriggered while it
 * runs.
 */
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using GarageGames.Torque.Materials;
using GarageGames.Torque.T2D;
using GarageGames.Torque.T3D;
using GarageGames.Torque.Util;
using GarageGames.Torque.XNA;
using GarageGames.Torque.Sim;

namespace NsMinigolf
{
    class OutOfBoundsComponent : TorqueComponent, ITickObject
    {
        /// <summary>
        /// Id of the pending scheduled callback, or -1 when none is pending, so that unregistering
        /// can cancel an in-flight sequence.
        /// </summary>
        protected int _resumeSched = -1;

        public bool IsOob { get { return _isOob; } }

        /// <summary>
        /// Last position saved by SetCheckpoint; the ball is sent back here.
        /// </summary>
        protected Vector3 _checkpoint;
        protected T3DSceneComponent _sceneGroup;
        protected SpherePhysicsComponent _physComponent;
        protected TorqueObject _teleporter;
        /// <summary>
        /// True from _DoOob until _FinishOob.
        /// </summary>
        protected bool _isOob;
        protected TSAnimation _tsAnimation;


        public void ProcessTick(Move m, float timeStep)
        {
            // The teleporter animation only advances while a teleporter object exists.
            if (_teleporter != null)
            {
                _tsAnimation.Thread.AdvanceTime(timeStep);
            }
            
            // If we fell...
            if (!_isOob)
            {
                // Falling below a Z of -10 counts as falling. For example, a Z of -10.5 triggers
                // this, but -10 does not.
                if (_physComponent.Position.Z < -10)
                {
                    _DoOob(null);
                }

                // We might be out of bounds if we're crushed.
                if (_physComponent.CrushCount > 1)
                {
                    // A crush count of 2 or more sends the ball out of bounds with no contact, so
                    // it is treated as a fall.
                    _DoOob(null);
                }

                // Somewhere we came in contact with an OOB.
                for (int i = 0; i < _physComponent.ContactCount; i++)
                {
                    // Instant-kill and lava contacts act at once, even while the ball is moving,
                    // and return so no later check runs this tick.
                    SpherePhysicsContact contact = _physComponent.Contacts[i];

                    // Instant kill materials will go OOB right away.
                    if (contact.Physics.IsOobImmediate || contact.Physics.IsLava)
                    {
                        if (contact.Physics.IsLava)
                        {
                           _DoOob(contact);
                            return;
                        }
                        else
                        {
                            _DoOob(contact);
                            return;
                        }
                    }
                }

                // Check BestContact for Oob materials.  Regular Oob materials take effect once
                // the ball has rested.
                if (_physComponent.BestContact != null && 
                    _physComponent.BestContact.Physics != null &&
                    _physComponent.BestContact.Physics.IsOob &&
                    _physComponent.AlmostAtRest())
                {
                    // The rest state is reset before going out of bounds, so the ball does not
                    // count as at rest when it resumes.
                    _physComponent.ResetRest();

                    _DoOob(_physComponent.BestContact);
                }
            }
        }
        
       
        public void InterpolateTick(float percent)
        {
        }

        
        /// <summary>
        /// Does nothing during the sequence, so a position reached while out of bounds can never
        /// become the respawn point.
        /// </summary>
        public void SetCheckpoint()
        {
            if (!_isOob)
            {
                _checkpoint = _physComponent.Position;
            }
        }


        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
            {
                return false;
            }

            // Ticks only arrive once registration succeeds.
            ProcessList.Instance.AddTickCallback(Owner, this);
            return true;
        }


        protected override void _PostRegister()
        {
            base._PostRegister();

            // ProcessTick and the resume callbacks use these components, so they must be found
            // before the first tick.
            _physComponent = Owner.Components.FindComponent<SpherePhysicsComponent>();
            _sceneGroup = Owner.Components.FindComponent<T3DSceneComponent>();
        }


        protected override void _OnUnregister()
        {
            base._OnUnregister();

            // Cancels a pending resume or finish callback, so it cannot run against an
            // unregistered owner.
            if (_resumeSched != -1)
            {
                Game.Instance.Engine.RealTimeSchedule.Remove(_resumeSched);
            }

            _resumeSched = -1;
        }


        /// <summary>
        /// The ball has been determined to be Oob.  We instantly set it's velocity to 0
        /// to preent Oob balls from hitting each other etc. and start the OobResumeEvent.
        /// </summary>
        protected void _DoOob(SpherePhysicsContact contact)
        {
            // Several checks can call this in the same tick; only the first call takes effect.
            if (_isOob)
            {
                return;
            }

            _isOob = true;

            _physComponent.Velocity = new Vector3(0, 0, 0);
            _physComponent.Omega = new Vector3(0, 0, 0);

            // A lava contact gives false. A null contact (falling or crushed) or a non-lava
            // instant-kill or resting out-of-bounds contact gives true.
            bool fell = ((contact != null) && contact.Physics.IsLava) ? false : true;

            if (fell)
            {

                // Fell
                _MakeTeleporterEffect(_physComponent.Position);
            }

            GameManager.Instance.OnOOB(Owner, contact);

            // The fell value is passed on, so _ResumeOob knows whether to replay the teleporter
            // effect.
            _resumeSched = Game.Instance.Engine.RealTimeSchedule.Schedule(1500, _ResumeOob, fell);
        }


        /// <summary>
        /// Gets the ball back into the game.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        protected void _ResumeOob(object obj, ScheduledEventArguments args)
        {
            TriggerComponent.NeedReset = true;

            // Both the scene and physics positions are set, so the rendered and simulated ball
            // agree at the checkpoint.
            _sceneGroup.Position = _checkpoint;
            _physComponent.Position = _checkpoint;

            _physComponent.Velocity = new Vector3(0, 0, 0);
            _physComponent.Omega = new Vector3(0, 0, 0);
            
            // change the view mode from the ball view back to putt view...
            if (GameManager.Instance.GetCurrentBall() == this.Owner)
            {
                ViewModeComponent viewModeComp = ViewModeComponent.Find();
                if (viewModeComp != null)
                {
                    viewModeComp.SetViewMode(CameraViewMode.PuttViewMode);
                }
            }

            // Remove the teleporter and show the effect again at the checkpoint.
            if (args.DataToSend != null && args.DataToSend is bool && (bool)args.DataToSend)
            {
                // The old teleporter is unregistered before a new effect is made at the
                // checkpoint.
                if (_teleporter != null && _teleporter.IsRegistered)
                {
                    TorqueObjectDatabase.Instance.Unregister(_teleporter);
                }

                _MakeTeleporterEffect(_physComponent.Position);
            }
            GameManager.Instance.OnResumeOOB(Owner);
                        
            // The id is overwritten, so unregistering now cancels the finish step instead.
            _resumeSched = Game.Instance.Engine.RealTimeSchedule.Schedule(2000, _FinishOob);            
        }  


        protected void _FinishOob(object obj, ScheduledEventArguments args)
        {
            _isOob = false;

            if (_teleporter != null && _teleporter.IsRegistered)
            {
                TorqueObjectDatabase.Instance.Unregister(_teleporter);
            }
            // Cleared so ProcessTick stops advancing the animation.
            _teleporter = null;
        }


        protected void _MakeTeleporterEffect(Vector3 position)
        {
        }
    
    }
}
