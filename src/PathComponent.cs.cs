using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Materials;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.XNA;
using GarageGames.Torque.Util;
using GarageGames.Torque.Sim;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.T3D;

namespace NsMinigolf
{
    /// <summary>
    /// Path node that also holds per-node values derived at registration; these are not serialized.
    /// </summary>
    public class TNSPathNode : PathNode
    {
        /// <summary>
        /// Share of the total path time for the segment that starts at this node; the last node's
        /// share is 0.
        /// </summary>
        [XmlIgnore]
        public float distance;
        
        [XmlIgnore]
        public Vector3 velocity;
    }

    /// <summary>
    /// Path that moves an object along a Hermite curve through its nodes, with tangents smoothed at
    /// registration.
    /// </summary>
    class TNSPathComponent : PathComponent
    {
        protected List<TNSPathNode> _nodeList;
        public List<TNSPathNode> NodeList { get { return _nodeList; } set { _nodeList = value; } }

        private float _totalDistance;

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            // Order matters: velocities divide by distances, and smoothing reads the velocities
            // from the previous pass.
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
                if (i != _nodeList.Count - 1)
                {
                    // Normalized share of time, e.g. timeToNext 2 with _totalTime 8 gives 0.25.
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

                // The tangent at an inner node bisects the directions to its neighbours.
                _nodeList[i].velocity = fwd - bkwd;
                if (_nodeList[i].velocity.LengthSquared() > 0) 
                    _nodeList[i].velocity.Normalize();
            }

            _nodeList[0].velocity = _CalculateTerminusVelocity(0, 1);
            _nodeList[_nodeList.Count - 1].velocity = _CalculateTerminusVelocity(_nodeList.Count-1, -1);
        }

        /// <summary>
        /// End tangent from the chord and the neighbour's tangent: 0.5 * (3 * chord / segment share
        /// - neighbour velocity). A zero segment share divides by zero.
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
            Vector3 velocity = _CalculateTerminusVelocity(0, 1);
            for (int i = 1; i < _nodeList.Count - 1; i++)
            {
                // Blends the backward and forward estimates, each weighted by the share of the
                // opposite segment.
                Vector3 vt = 
                    _CalculateTerminusVelocity(i, -1) * _nodeList[i].distance
                    + _CalculateTerminusVelocity(i, 1) * _nodeList[i - 1].distance;
                vt /= _nodeList[i - 1].distance + _nodeList[i].distance;

                // The result is stored one node behind, so each estimate still reads the
                // unmodified velocity of its neighbour.
                _nodeList[i - 1].velocity = velocity;
                velocity = vt;
            }

            _nodeList[_nodeList.Count - 1].velocity = _CalculateTerminusVelocity(_nodeList.Count - 1, -1);
            _nodeList[_nodeList.Count - 2].velocity = velocity;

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

            // A non-looping path stays at its end once time reaches the total time.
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
            float temp = 0;
            // Walks through the sections until the accumulated shares reach percent; afterwards
            // temp holds the start of the section.
            while (section < _nodeList.Count - 1 && temp + _nodeList[section].distance < percent )
            {
                temp += _nodeList[section].distance;
                section++;
            }

            double distance = percent - temp;

            // At an exact boundary the position is taken as the end of the previous section
            // instead of the start of the next one.
            if (distance == 0 && section > 0)
            {
                distance = 1;
                section--;
            }
            else if (_nodeList[section].distance > 0)       // normalize the distance within the section.
                distance /= _nodeList[section].distance;
            
            TNSPathNode point1 = _nodeList[section];
            // The modulo wraps to the first node when looping from the last one.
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
            // Tangents are scaled by the segment's time share to match the 0..1 parameter inside
            // that section.
            Vector3 m0 = point1.velocity * point1.distance;
            Vector3 m1 = point2.velocity * point1.distance;

            #endregion Interpolation Function

            position = (float)multP0 * p0 + (float)multP1 * p1 + (float)multM0 * m0 + (float)multM1 * m1;

            // calculate rotation
            rotation = point1.rotation * (float)(1 - distance) + point2.rotation * (float)distance;
        }
    }
}
