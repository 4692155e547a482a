/*
 * Moves an object along a timed path of nodes, driven by PathManager's clock. Each update has two
 * phases. CalculateNext samples the subclass's _InterpolatePath at the elapsed time to get the
 * next pose, velocities and a movement-extruded box, and AdvanceToNext then commits that pose to
 * the owner's scene component. StandardPathComponent blends consecutive nodes linearly, with an
 * ease curve or with a Catmull-Rom spline, while TNSPathComponent builds per-node tangents at
 * registration and follows a Hermite curve. Elapsed time is PathManager.Instance.Time minus
 * _startTime, so starting, ending, pausing and initial progress are all done by moving _startTime.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Sim;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.T3D;
using GarageGames.Torque.XNA;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;
using GarageGames.Torque.Materials;
using GarageGames.Torque.Util;

namespace NsMinigolf
{
    public class PathNode
    {
        public Vector3 position;
        /// <summary>
        /// Euler angles in degrees (X pitch, Y yaw, Z roll), converted to a quaternion in
        /// CalculateNext.
        /// </summary>
        public Vector3 rotation;
        /// <summary>
        /// Duration of the segment that starts at this node, in units of PathManager.Instance.Time;
        /// the sum over all nodes is the path's total time.
        /// </summary>
        public float timeToNext;
    }
    public class StandardPathNode : PathNode
    {
        public SmoothingType smoothType;

        /// <summary>
        /// The node at the start of a segment decides how that segment is interpolated.
        /// </summary>
        public enum SmoothingType
        {
            Linear = 0,
            Spline = 1,
            Accelerate = 2
        }
    }

    public abstract class PathComponent : TorqueComponent
    {
        protected bool _loop = true;

        protected float _totalTime;
        /// <summary>
        /// Clock value at which the path was at progress 0; elapsed time is the clock minus this.
        /// </summary>
        protected float _startTime;
        protected float _lastTime;
        protected bool _paused;
        /// <summary>
        /// Time sampled while paused. SetPaused stores an elapsed time here, while SetAtStart and
        /// SetAtEnd store the current clock.
        /// </summary>
        protected float _beginPauseTime;
        protected float _initialProgress;

        protected Vector3 _position;
        protected Quaternion _rotation;

        protected Vector3 _nextPosition;
        protected Quaternion _nextRotation;

        /// <summary>
        /// Set by CalculateNext when either velocity is nonzero; AdvanceToNext commits a pose only
        /// while it is set, then clears it.
        /// </summary>
        protected bool _didMove;
        protected Vector3 _velocity;
        /// <summary>
        /// Degrees per time unit on each Euler axis, from a 0.001 time difference.
        /// </summary>
        protected Vector3 _rotVelocity;
        /// <summary>
        /// The scene object's world box stretched along this step's movement, so it covers both the
        /// current and the next placement.
        /// </summary>
        protected Box3F _extrudedBox;

        protected string _sceneGroupName;
        protected T3DSceneComponent _sceneGroup;

        #region Properties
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
        public Box3F ExtrudedBox
        {
            get
            {
                return _extrudedBox;
            }
        }
        public Vector3 Position
        {
            get
            {
                return _position;
            }
        }
        public Quaternion Rotation
        {
            get
            {
                return _rotation;
            }
        }
        public bool Loop
        {
            get
            {
                return _loop;
            }
            set
            {
                _loop = value;
            }
        }
        public bool Paused
        {
            get
            {
                return _paused;
            }
            set
            {
                _paused = value;
            }
        }
        public float StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;
            }
        }
        public float TotalTime
        {
            get
            {
                return _totalTime;
            }
        }
        public float InitialProgress
        {
            get
            {
                return _initialProgress;
            }
            set
            {
                // Moves _startTime back by the change, so Progress jumps by the same amount.
                // Example: going from 0 to 3 lowers _startTime by 3 and raises Progress by 3.
                _startTime -= (value - _initialProgress);
                _initialProgress = value;
            }
        }
        public float Progress
        {
            get
            {
                return (float)PathManager.Instance.Time - _startTime;
            }
        }
        #endregion

        protected abstract PathNode _GetNode(int index);
        protected abstract int _GetNodeCount();
        protected abstract void _InterpolatePath(double time, out Vector3 position, out Vector3 rotation);

        /// <summary>
        /// step is the interval the linear velocity is measured over. While paused, the frozen time
        /// is sampled and both velocities are zeroed. Otherwise a second sample 0.001 earlier
        /// supplies the previous rotation.
        /// </summary>
        public void CalculateNext(double step)
        {
            double time = PathManager.Instance.Time - _startTime;
            if (_paused)
                time = _beginPauseTime;

            Vector3 nextPos;
            Vector3 position = new Vector3(0.0f);
            Vector3 nextRot;
            Vector3 rotation = new Vector3(0.0f);

            _InterpolatePath(time, out nextPos, out nextRot);

            if (!_paused)
            {
                _InterpolatePath(time - 0.001, out position, out rotation);
            }
            // The previous position for velocity and box extrusion is the last committed pose;
            // only the rotation from the earlier sample is used.
            position = _position;

            float AngToRad = (float)(Math.PI / 180.0f);
            // Angles are negated and converted to radians; the concatenation applies roll, then
            // pitch, then yaw.
            Quaternion pitchQ = Quaternion.CreateFromYawPitchRoll(0.0f,  -nextRot.X * AngToRad, 0.0f);
            Quaternion yawQ = Quaternion.CreateFromYawPitchRoll(-nextRot.Y * AngToRad, 0.0f,0.0f);
            Quaternion rollQ = Quaternion.CreateFromYawPitchRoll(0.0f, 0.0f, -nextRot.Z * AngToRad);

            _nextRotation = Quaternion.Concatenate(Quaternion.Concatenate(rollQ, pitchQ), yawQ);
            _nextPosition = nextPos;

            if (!_paused)
            {
                _velocity = (nextPos - position) / (float)step;
                _rotVelocity = nextRot - rotation;

                // Removes 360-degree jumps when an angle wraps around. Example: previous 1 and
                // next 359 differ by 358, which exceeds 320 and becomes -2.
                while (Math.Abs(_rotVelocity.X) > 360.0f - 40.0f)
                    _rotVelocity.X += 360.0f * ((_rotVelocity.X > 0) ? -1 : 1);

                while (Math.Abs(_rotVelocity.Y) > 360.0f - 40.0f)
                    _rotVelocity.Y += 360.0f * ((_rotVelocity.Y > 0) ? -1 : 1);

                while (Math.Abs(_rotVelocity.Z) > 360.0f - 40.0f)
                    _rotVelocity.Z += 360.0f * ((_rotVelocity.Z > 0) ? -1 : 1);

                // The difference spans 0.001 time units, so multiplying by 1000 gives degrees per
                // time unit.
                _rotVelocity *= 1000.0f;

                if (_velocity.Length() > 0 || _rotVelocity.Length() > 0)
                    _didMove = true;

                if (null != _sceneGroup)
                {
                    _extrudedBox = _sceneGroup.WorldBox;
                    // Each axis of the box grows on the side the object moves toward. Example: a
                    // move of -3 in X lowers Min.X by 3 and leaves Max.X alone.
                    Vector3 relMove = nextPos - position;
                    if (relMove.X > 0)
                        _extrudedBox.Max.X += relMove.X;
                    else
                        _extrudedBox.Min.X += relMove.X;

                    if (relMove.Y > 0)
                        _extrudedBox.Max.Y += relMove.Y;
                    else
                        _extrudedBox.Min.Y += relMove.Y;

                    if (relMove.Z > 0)
                        _extrudedBox.Max.Z += relMove.Z;
                    else
                        _extrudedBox.Min.Z += relMove.Z;
                }
            }
            else
            {
                _velocity = new Vector3(0.0f);
                _rotVelocity = new Vector3(0.0f);
            }
        }

        /// <summary>
        /// Commits the pose computed by CalculateNext, so it must follow that call. When paused it
        /// only clears the flag and moves nothing on that call. When no movement was seen, the pose
        /// stays as it is.
        /// </summary>
        public void AdvanceToNext()
        {
            if (_paused)
            {
                _paused = false;
                return;
            }

            if (!_didMove)
                return;

            _position = _nextPosition;
            _rotation = _nextRotation;

            if (null != _sceneGroup)
            {
                _sceneGroup.Position = _nextPosition;
                _sceneGroup.Rotation = _nextRotation;
            }
            _didMove = false;
        }

        /// <summary>
        /// Velocity of a world point carried along rigidly: the linear velocity plus the negated
        /// cross product of the angular rate (converted from degrees to radians) with the point's
        /// offset from the path position.
        /// </summary>
        public Vector3 GetVelocity(Vector3 worldPosition)
        {
            Vector3 relativePos = worldPosition - _position;

            const float xyzToRad = (float)(Math.PI / 180.0f);
            Vector3 rotVelocity = _rotVelocity * xyzToRad;
            Vector3 pointVelocity = -Vector3.Cross(rotVelocity, relativePos);
            return _velocity + pointVelocity;
        }

        public Vector3 GetRotVelocity()
        {
            return _rotVelocity;
        }

        public bool IsDone()
        {
            return !_loop && Progress >= _totalTime;
        }

        /// <summary>
        /// Places the path at elapsed time 0 and commits that pose immediately; 1/125 only sets the
        /// step used for the velocity estimate.
        /// </summary>
        public void SetAtStart()
        {
            _startTime = (float)PathManager.Instance.Time;
            _beginPauseTime = (float)PathManager.Instance.Time;
            CalculateNext(1.0/125.0);
            AdvanceToNext();
        }

        /// <summary>
        /// Elapsed time becomes _totalTime, so a non-looping path sits on its last node and IsDone
        /// is true.
        /// </summary>
        public void SetAtEnd()
        {
            _startTime = (float)PathManager.Instance.Time - _totalTime;
            _beginPauseTime = (float)PathManager.Instance.Time;
            CalculateNext(1.0 / 125.0);
            AdvanceToNext();
        }

        /// <summary>
        /// Pausing stores the elapsed time minus four 1/125 steps as the frozen time and recomputes
        /// the pose there. Resuming sets _startTime so elapsed time continues from the frozen
        /// value. Example: started at clock 10 and paused at 15, the frozen time is 4.968; resumed
        /// at 20, _startTime becomes 15.032 and Progress is 4.968.
        /// </summary>
        public void SetPaused(bool value)
        {
            if (_paused == value)
                return;

            _paused = value;

            if (value)
            {
                _beginPauseTime = (float)(PathManager.Instance.Time - _startTime) - 4.0f / 125.0f;
                CalculateNext(1.0 / 125.0);
            }
            else
            {
                _startTime = (float)PathManager.Instance.Time - _beginPauseTime;
            }
        }
        
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            // Determine total time
            _totalTime = 0;
            for (int i = 0; i < _GetNodeCount(); i++)
            {
                _totalTime += _GetNode(i).timeToNext;
            }

            // Only the presence of a name matters; the owner's T3DSceneComponent is found by type.
            // With no name, nothing in the scene is moved and the extruded box is built from fixed
            // ±1 values.
            if (_sceneGroupName != null && _sceneGroupName.Length > 0)
            {
                _sceneGroup = base.Owner.Components.FindComponent<T3DSceneComponent>();
                _extrudedBox = _sceneGroup.WorldBox;
            }
            else
            {
                _extrudedBox = new Box3F(1.0f, 1.0f, 1.0f, -1.0f, -1.0f, -1.0f);
            }

            _lastTime = (float)PathManager.Instance.Time;
            PathManager.Instance.AddPathObject(this);

            return true;
        }

        protected void _SetProgress(float progress, bool fromLinked)
        {
        }
    }

    internal class StandardPathComponent : PathComponent
    {
        protected List<StandardPathNode> _nodeList;

        #region Properties
        public List<StandardPathNode> NodeList
        {
            get
            {
                return _nodeList;
            }
            set
            {
                _nodeList = value;
            }
        }
        #endregion

        protected override PathNode _GetNode(int index)
        {
            return _nodeList[index];
        }
        protected override int _GetNodeCount()
        {
            return _nodeList.Count;
        }
        /// <summary>
        /// Finds the segment containing the time, then blends its start node toward the next node
        /// by the fraction of the segment elapsed.
        /// </summary>
        protected override void _InterpolatePath(double time, out Vector3 position, out Vector3 rotation)
        {
            double remainingTime = 0.0f;
            int curNode = 0;

            //Find remainingTime and curNode
            if (false == _loop && time >= _totalTime - 0.0001f)
            {
                // A finished non-looping path clamps to the last node with no remainder, so it
                // rests on that node's position.
                curNode = _nodeList.Count - 1;              
            }
            else
            {
                // Looping time wraps by the total, and the walk subtracts each segment's duration
                // until the rest fits. Example: durations 2, 3, 5 and time 13 wrap to 3, which
                // leaves node 1 with 1 remaining, so pct = 1/3.
                remainingTime = (time) % _totalTime;
                curNode = 0;
                while (remainingTime - _nodeList[curNode].timeToNext >= 0.00001f)
                {
                    remainingTime -= _nodeList[curNode].timeToNext;
                    curNode++;
                }
            }

            // A non-looping path on its last node holds there instead of heading back toward node
            // 0.
            if (false == _loop && curNode == _nodeList.Count - 1)
            {
                remainingTime = 0.0f;
            }

            // Calculate position with here
            StandardPathNode node0 = _nodeList[curNode];
            // The next node wraps to 0 after the last, which closes the loop.
            StandardPathNode node1 = _nodeList[(curNode + 1) % _nodeList.Count];

            double pct = 0.0f;
            // A zero-length segment keeps pct at 0 rather than dividing by zero.
            if (0 < node0.timeToNext)
            {
                pct = remainingTime / node0.timeToNext;
            }
            
            double invPct = 1.0 - pct;

            //Interpolate smoothly only if necessary
            position = new Vector3(0.0f);
            if (node0.smoothType == StandardPathNode.SmoothingType.Linear)
            {
                position = node0.position * (float)invPct + node1.position * (float)pct;
            }
            else if (node0.smoothType == StandardPathNode.SmoothingType.Accelerate)
            {
                // Eases in and out: pct 0, 0.5 and 1 map to 0, 0.5 and 1, with zero slope at both
                // ends.
                float valc = 0.5f * (float)Math.Sin(pct * Math.PI - Math.PI / 2.0) + 0.5f;
                position = node0.position * (1.0f - valc) + node1.position * valc;
            }
            else if (node0.smoothType == StandardPathNode.SmoothingType.Spline)
            {
                //Do catmull spline here

                StandardPathNode node_1 = _nodeList[(curNode + _nodeList.Count - 1) % _nodeList.Count];
                // Catmull-Rom needs the nodes before and after the segment; the indices wrap, so
                // the first and last segments borrow from the other end of the list.
                StandardPathNode node2 = _nodeList[(curNode + 2) % _nodeList.Count];
                Vector3 p0 = node_1.position;
                Vector3 p1 = node0.position;
                Vector3 p2 = node1.position;
                Vector3 p3 = node2.position;

                position = Vector3.CatmullRom(p0, p1, p2, p3, (float)pct);
            }

            //Rotation just interpolates
            rotation = node0.rotation * (float)invPct + node1.rotation * (float)pct;
            
        }
    }
}

namespace NsMinigolf
{
    public class TNSPathNode : PathNode
    {
        /// <summary>
        /// Share of the total time spent on the segment that starts at this node, filled at
        /// registration; XmlIgnore keeps this and velocity out of XML serialization.
        /// </summary>
        [XmlIgnore]
        public float distance;
        
        /// <summary>
        /// Tangent per unit of whole-path fraction, built at registration.
        /// </summary>
        [XmlIgnore]
        public Vector3 velocity;
    }

    class TNSPathComponent : PathComponent
    {
        protected List<TNSPathNode> _nodeList;
        public List<TNSPathNode> NodeList { get { return _nodeList; } set { _nodeList = value; } }

        private float _totalDistance;

        /// <summary>
        /// Runs after the base registration, so _totalTime is already summed. Tangents are seeded
        /// from neighbour directions, then refined by three smoothing passes.
        /// </summary>
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            _CalculateDistances();
            _CalculateVelocities();
            for (int i = 0; i < 3; i++)
            {
                _SmoothVelocities();
            }

            return true;
        }

        protected void _CalculateDistances()
        {
            for (int i = 0; i < _nodeList.Count; i++)
            {
                float distance = 0;
                // The last node gets 0 and starts no section. Example: durations 2, 3, 0 with
                // total 5 give shares 0.4, 0.6 and 0.
                if (i != _nodeList.Count - 1)
                {
                    distance = _nodeList[i].timeToNext / _totalTime;
                }


                _nodeList[i].distance = distance;
                _totalDistance += distance;
            }            
        }

        protected void _CalculateVelocities()
        {
            for (int i = 1; i < _nodeList.Count - 1; i++)
            {
                Vector3 fwd = _nodeList[i +1].position - _nodeList[i].position;
                Vector3 bkwd = _nodeList[i-1].position - _nodeList[i].position;

                if (fwd.LengthSquared() > 0)
                    fwd.Normalize();
                if (bkwd.LengthSquared() > 0)
                    bkwd.Normalize();

                // The unit vector to the next node minus the unit vector to the previous one,
                // normalized, points along the bisector of the turn.
                _nodeList[i].velocity = fwd - bkwd;
                if (_nodeList[i].velocity.LengthSquared() > 0) 
                    _nodeList[i].velocity.Normalize();
            }

            // Endpoints are set after the interior because each one uses its neighbour's tangent.
            _nodeList[0].velocity = _CalculateTerminusVelocity(0, 1);
            _nodeList[_nodeList.Count - 1].velocity = _CalculateTerminusVelocity(_nodeList.Count-1, -1);
        }

        /// <summary>
        /// Estimates the tangent at index from the segment toward index+step: half of (three times
        /// the segment vector divided by the earlier node's share, minus the neighbour's tangent).
        /// index+step must lie inside the list.
        /// </summary>
        protected Vector3 _CalculateTerminusVelocity(int index, int step)
        {
            int max = Math.Max(index, index + step);
            int min = Math.Min(index, index + step);
            Vector3 fwd = _nodeList[max].position - _nodeList[min].position;
            Vector3 vt = 3 *fwd / _nodeList[min].distance;
            return (0.5f * (vt- _nodeList[index + step].velocity));
        }

        protected void _SmoothVelocities()
        {
            // Each interior tangent blends the estimates from its left and right segments, each
            // weighted by the opposite segment's share. Results are written one node late, so
            // every estimate in this pass reads the tangents from before the pass.
            Vector3 velocity = _CalculateTerminusVelocity(0, 1);
            for (int i = 1; i < _nodeList.Count - 1; i++)
            {
                Vector3 vt = 
                    _CalculateTerminusVelocity(i, -1) * _nodeList[i].distance
                    + _CalculateTerminusVelocity(i, 1) * _nodeList[i - 1].distance;
                vt /= _nodeList[i - 1].distance + _nodeList[i].distance;

                _nodeList[i - 1].velocity = velocity;
                velocity = vt;
            }

            _nodeList[_nodeList.Count - 1].velocity = _CalculateTerminusVelocity(_nodeList.Count - 1, -1);
            _nodeList[_nodeList.Count - 2].velocity = velocity;

            // Scales each interior tangent by 4*vi*vii/(vi+vii)^2, where vi and vii are the speeds
            // along the two adjoining segments. The factor is 1 when they match and shrinks as
            // they differ. Example: vi 1 and vii 3 give 12/16 = 0.75. The scaling repeats in each
            // of the three passes.
            for (int i = 1; i < _nodeList.Count - 1; i++)
            {
                float vi, vii;
                Vector3 vt1 = _nodeList[i].position - _nodeList[i - 1].position;
                vi = vt1.Length() / _nodeList[i - 1].distance;
                vii = (_nodeList[i + 1].position - _nodeList[i].position).Length() / _nodeList[i].distance;

                if (vi > 0 || vii > 0)
                    _nodeList[i].velocity *= 4 * vi * vii / ((vi + vii) * (vi+ vii));
            }
        }

        protected override PathNode _GetNode(int index)
        {
            return _nodeList[index];
        }

        protected override int _GetNodeCount()
        {
            return _nodeList.Count;
        }

        protected override void _InterpolatePath(double time, out Vector3 position, out Vector3 rotation)
        {
            // determine our percent
            double percent = 0;

            // percent is the fraction of the total time; a finished non-looping path is held at 1.
            if (!_loop && time >= _totalTime)
            {
                percent = 1;
            }
            else
            {
                percent = time % _totalTime / _totalTime;
            }           

            // determine our section and partial distance
            int section = 0;
            float sectionStart = 0;
            // Walks through the sections until the accumulated shares reach percent; afterwards
            // sectionStart holds the start of the section.
            while (section < _nodeList.Count - 1 && sectionStart + _nodeList[section].distance < percent )
            {
                sectionStart += _nodeList[section].distance;
                section++;
            }

            // Local parameter within the section. Example: shares 0.25 and 0.5 with percent 0.3
            // stop at section 1 with start 0.25, giving (0.3-0.25)/0.5 = 0.1.
            double distance = percent - sectionStart;

            // Exactly on a section boundary, the end of the previous section is used instead of
            // the start of this one.
            if (distance == 0 && section > 0)
            {
                distance = 1;
                section--;
            }
            else if (_nodeList[section].distance > 0)       // normalize the distance within the section.
                distance /= _nodeList[section].distance;
            
            TNSPathNode point1 = _nodeList[section];
            TNSPathNode point2 = _nodeList[(section + 1) % _nodeList.Count];

            // calculate the hermite curve

            #region Interpolation Function

            // p(t) = (2t^3 - 3t^2 + 1)p0 + (-2t^3+3t^2)p1 + (t^3 - 2t^2 + t)m0 + (t^3 - t^2)m1

            double distanceSq = distance * distance;
            double distanceCub = distanceSq * distance;

            double multP0 = ((2d * distanceCub) - (3d * distanceSq) + 1d);
            double multP1 = ((-2d*distanceCub) + (3d*distanceSq));
            double multM0 = ((1d * distanceCub) - (2d * distanceSq) + (1d * distance));
            double multM1 = ((1d*distanceCub) - (1d*distanceSq));

            Vector3 p0 = point1.position;
            Vector3 p1 = point2.position;
            // Tangents are per unit of whole-path fraction, so they are scaled by the section's
            // share to match a local parameter that runs from 0 to 1 across the section.
            Vector3 m0 = point1.velocity * point1.distance;
            Vector3 m1 = point2.velocity * point1.distance;

            #endregion Interpolation Function

            // Hermite basis: t = 0 gives p0 and t = 1 gives p1.
            position = (float)multP0 * p0 + (float)multP1 * p1 + (float)multM0 * m0 + (float)multM1 * m1;

            // calculate rotation
            rotation = point1.rotation * (float)(1 - distance) + point2.rotation * (float)distance;
        }
    }
}
