/*
 * Caches collision triangles for scene objects and casts line segments against them.
 * BuildStaticMeshInformation has to run first: it fills StaticMeshList with one StaticMesh per
 * object that passes ContactMask and has a collision-enabled static render component, and each
 * mesh keeps its triangles in object space. The single-mesh CastRay moves the segment into the
 * mesh's local space, tests each triangle that faces against it, keeps the nearest hit as a
 * fraction of the segment in hitTime, and turns the result back into world space. The list-wide
 * CastRay filters meshes by exclude, type mask and bounding box, then keeps the nearest hit across
 * all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GarageGames.Torque.Core;
using GarageGames.Torque.T3D;
using Microsoft.Xna.Framework;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.T3D.RigidCollision;

namespace NsMinigolf
{
    /// <summary>
    /// This class is used to store collision information from world objects. This information
    /// is used to speed collision detection by storing playfield objects instead of completely
    /// building the collision information on the fly.
    /// </summary>
    class PolyHelper
    {
        /// <summary>
        /// Scratch list shared by every CastRay call; it is cleared and refilled each time, so its
        /// contents last only until the next call.
        /// </summary>
        protected static List<Poly> sPolyList = new List<Poly>(100 * 6);
        /// <summary>
        /// Read only while the cache is built; objects that fail this test never enter
        /// StaticMeshList.
        /// </summary>
        public static TorqueObjectType ContactMask = TorqueObjectType.AllObjects;
        /// <summary>
        /// Null until BuildStaticMeshInformation runs, and the lookup and cast methods iterate it
        /// directly.
        /// </summary>
        public static List<StaticMesh> StaticMeshList;

        /// <summary>
        /// Uses the T3DStaticTSRenderComponent to retrieve the collision data.
        /// </summary>
        public static void BuildStaticMeshInformation()
        {
            // A rebuild replaces the whole list, dropping meshes from the previous build.
            StaticMeshList = new List<StaticMesh>();

            // Let's look at all the objects in the game.
            List<TorqueObject> objList = TorqueObjectDatabase.Instance.FindObjects<TorqueObject>();
            for (int i = 0; i < objList.Count; i++)
            {
                // Verify the object is of the correct collision type. 
                if (!objList[i].TestObjectType(ContactMask))
                    continue;

                // This is for the render component, which does the data storing.
                T3DStaticTSRenderComponent staticTs =
                    objList[i].Components.FindComponent<T3DStaticTSRenderComponent>();

                // This is the scene component. We use the positioning information in here.
                var sceneComp = objList[i].Components.FindComponent<T3DSceneComponent>();


                // Objects with no static render component, or with collision turned off, are left
                // out of the cache.
                if (staticTs == null || !staticTs.CollisionEnabled)
                    continue;

                StaticMesh curMesh = new StaticMesh();
                curMesh.Owner = objList[i];
                curMesh.StaticTs = staticTs;
                curMesh.SceneComponent = sceneComp;

                List<Vector3> vertexPoints = new List<Vector3>();
                List<CollisionMeshShape.Triangle> triangles = new List<CollisionMeshShape.Triangle>();
                List<uint> materialList = new List<uint>();

                staticTs.GetCollisionData(vertexPoints, triangles, materialList);

                curMesh.PolyList = new List<Poly>();

                for (int iTri = 0; iTri < triangles.Count; iTri++)
                {
                    // The vertices go in as v2, v1, v0, which reverses the winding and so flips
                    // the sign of the plane normal built in the Poly constructor; CastRay counts
                    // only faces whose normal points against the ray. Each triangle takes the
                    // material at the same index, and all are stored untransformed.
                    Poly poly = new Poly(curMesh, 
                        vertexPoints[triangles[iTri].v2],
                        vertexPoints[triangles[iTri].v1],
                        vertexPoints[triangles[iTri].v0],
                        false,
                        materialList[iTri]);
                    curMesh.PolyList.Add(poly);
                }

                StaticMeshList.Add(curMesh);
            }
        }

        /// <summary>
        /// Linear search by reference; returns null for an object that is not in the cache.
        /// </summary>
        public static StaticMesh FindStaticMesh(TorqueObject obj)
        {
            foreach(StaticMesh it in StaticMeshList)
                if (it.Owner == obj)
                    return it;
            return null;
        }

        /// <summary>
        /// Poly is a struct, so each poly here is a copy. ApplyTransform changes only the copy
        /// added to list, and mesh.PolyList stays in object space.
        /// </summary>
        public static void BuildCollisionPolylist(ref StaticMesh mesh, ref List<Poly> list, bool transformPoints)
        {
            if (transformPoints)
            {
                for (int i = 0; i < mesh.PolyList.Count; i++)
                {
                    Poly poly = mesh.PolyList[i];
                    poly.ApplyTransform();
                    list.Add(poly);
                }
            }
            else
            {
                for (int i = 0; i < mesh.PolyList.Count; i++)
                    list.Add(mesh.PolyList[i]);
            }
        }

        /// <summary>
        /// Appends to polyList without clearing it. A null _box skips the bounds test, a null _mask
        /// means all object types, and exclude is compared by reference.
        /// </summary>
        public static void BuildCollisionPolylist(ref List<Poly> polyList,
                                                  Box3F? _box,
                                                  TorqueObjectType? _mask,
                                                  ref TorqueObject exclude,
                                                 bool transformPoints)
        {
            TorqueObjectType type = _mask == null ? TorqueObjectType.AllObjects : _mask.Value;
            Box3F box = _box == null ? new Box3F() : _box.Value;
            foreach (StaticMesh mesh in StaticMeshList)
            {
                if (mesh.Owner == exclude)
                    continue;
                if (!mesh.Owner.TestObjectType(type))
                    continue;

                T3DStaticTSRenderComponent ts = mesh.StaticTs;
                if(_box != null)
                    if(!ts.WorldBox.Overlaps(ref box))
                        continue;

                // A foreach variable cannot be passed by ref, so it goes through a local.
                StaticMesh newMesh = mesh;
                BuildCollisionPolylist(ref newMesh, ref polyList, transformPoints);
            }
        }

        /// <summary>
        /// hitTime is both input and output: only intersections with a segment fraction below its
        /// incoming value count, and it ends at the nearest one found. Casting in local space gives
        /// the same fraction as in world space, because an affine transform keeps the ratios along
        /// a line.
        /// </summary>
        public static bool CastRay(Vector3 start, Vector3 end, StaticMesh mesh, out Poly hit, out Vector3 hitPoint, ref float hitTime)
        {
            Matrix transform = mesh.SceneComponent.Transform;
            Matrix invTransform = Matrix.Invert(mesh.SceneComponent.Transform);

            Vector3 collStart = MatrixUtil.MatMulP(ref start, ref invTransform);
            Vector3 collEnd = MatrixUtil.MatMulP(ref end, ref invTransform);
            Vector3 collMovement = collEnd - collStart;

            bool hitSomething = false;

            Vector3 localHitPoint = new Vector3();
	        // If nothing is hit, the caller gets this empty Poly with no mesh.
	        hit = new Poly(null, 0);
            hitPoint = new Vector3(0.0f);

            sPolyList.Clear();
            BuildCollisionPolylist(ref mesh, ref sPolyList, false);

            for (int i = 0; i < sPolyList.Count; i++)
            {
                Poly poly = sPolyList[i];
                // Skips back faces and faces nearly parallel to the movement; that also keeps the
                // divisor below away from zero.
                if (Vector3.Dot(poly.Plane.Normal, collMovement) <= -0.001)
                {
                    // First find out when the object intersects the plane
                    double height = poly.Plane.DotCoordinate(collStart);
                    // height is the start's signed distance from the plane, and bottom is how fast
                    // the movement closes that distance. For example, height 2 and bottom 4 give
                    // distance 0.5, the midpoint of the segment. A start behind the plane gives a
                    // negative distance and is rejected.
                    double bottom = -poly.Plane.DotNormal(collMovement);
                    double distance = height / bottom;

                    Vector3 intersection = collStart + collMovement * (float)distance;
                    // Is the intersection point in our triangle?	
                    if (distance < hitTime && distance >= 0)
                    {
                        // Lets see if there is a point on the collision path that 
                        // is inside the triangle. Use point-plane distance

                        Vector3 oldVertex = poly.VertexC;
                        bool isInside = true;
                        // Each edge, together with the face normal, defines a side plane. The
                        // point is rejected as soon as it falls on the negative side of any of
                        // them, and an edge whose two vertices are equal is skipped.
                        for (int p = 0; isInside && p < 3; p++)
                        {
                            Vector3 vertex = poly.GetVertex(p);
                            if (vertex == oldVertex) continue;
                            Plane plane = new Plane(vertex + poly.Plane.Normal, vertex, oldVertex);
                            oldVertex = vertex;
                            double d = plane.DotCoordinate(intersection);
                            if (d < 0)
                                isInside = false;
                        }

                        if (isInside)
                        {
                            // Lowering hitTime means a later triangle must be nearer to replace
                            // this one, so the last hit kept is the nearest.
                            hitTime = (float)distance;
                            localHitPoint = intersection;
                            // Rebuilt with the mesh set, so that ApplyTransform below can reach
                            // its scene transform.
                            hit = new Poly(mesh, poly.VertexA, poly.VertexB, poly.VertexC,
                                poly.Transformed, poly.Material);

                            hitSomething = true;
                        }
                    }
                }
            }

            if (hitSomething)
            {
                // The hit point and the hit triangle are returned in world space; ApplyTransform
                // uses the mesh's transform and marks the poly transformed.
                hitPoint = MatrixUtil.MatMulP(ref localHitPoint, ref transform);
                hit.ApplyTransform();
            }

            return hitSomething;
        }

        public static bool CastRay(Vector3 start,
                                    Vector3 end,
                                    Box3F? _box,
                                    TorqueObjectType? _mask,
                                    TorqueObject exclude,
                                    out Poly hit,
                                    out Vector3 hitPoint,
                                    ref float hitTime)
        {
            hit = new Poly(null, 0);
            hitPoint = new Vector3(0.0f);

            TorqueObjectType type = _mask == null ? TorqueObjectType.AllObjects : _mask.Value;
            // Without a box, the bounds of the segment itself are used, from start extended to
            // end.
            Box3F box = _box == null ? new Box3F(start, start) : _box.Value;
            if (_box == null)
                box.Extend(end);

            bool hitSomething = false;

            foreach (StaticMesh mesh in StaticMeshList)
            {
                if (mesh.Owner == exclude)
                    continue;
                if (!mesh.Owner.TestObjectType(type))
                    continue;

                T3DStaticTSRenderComponent ts = mesh.StaticTs;
                if (ts.WorldBox.Overlaps(ref box))
                {
                    Poly hitPoly;
                    Vector3 hitPos;
                    float newTime = hitTime;

                    // newTime starts at hitTime and only drops on a hit, so the comparison below
                    // both detects a hit and checks that it is nearer than earlier meshes.
                    CastRay(start, end, mesh, out hitPoly, out hitPos, ref newTime);

                    if (newTime < hitTime)
                    {
                        hitTime = newTime;
                        hitPoint = hitPos;
                        hit = hitPoly;
                        hitSomething = true;
                    }
                }
            }

            return hitSomething;

        }

        public static bool CastRay(Vector3 start,
                                    Vector3 end,
                                    Box3F? _box,
                                    TorqueObjectType? _mask,
                                    TorqueObject exclude)
        {
            Poly hit;
            Vector3 hitPoint;
            // A starting fraction of 1 limits hits to the segment between start and end.
            float hitTime = 1;

            return CastRay(start, end, _box, _mask, exclude, out hit, out hitPoint, ref hitTime);
        }
    }

}
