using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T3D;
using Microsoft.Xna.Framework;

namespace NsMinigolf
{
    /// <summary>
    /// The ball's rigid-sphere physics. Each tick the ball falls under gravity and collides with
    /// the course triangles of PolyHelper and with the other active golf balls. The tick is cut
    /// into sub-steps short enough that the ball never moves more than half its radius at once,
    /// so it cannot pass through thin walls. Contacts are solved on velocities first (bounce,
    /// sliding friction that couples Velocity and Omega, rolling resistance), then the ball
    /// moves, and any overlap is pushed out at the next sub-step. Units: 1 world unit is about
    /// 1 dm, speeds are in units per second and Omega is in radians per second.
    /// </summary>
    public class SpherePhysicsComponent : TorqueComponent, ITickObject
    {
        /// <summary>
        /// Radius of an ordinary ball, which SuperGrow scales and then restores.
        /// </summary>
        public static double DefaultRadius = 0.2;

        /// <summary>
        /// Gravity in units per second squared: 9.8 m/s² at 1 unit = 1 dm.
        /// </summary>
        protected static float sGravity = 98.0f;

        /// <summary>
        /// Longest move of one sub-step, as a fraction of the radius.
        /// </summary>
        protected static float sMaxStepFraction = 0.5f;
        protected static int sMaxSubSteps = 64;

        /// <summary>
        /// Longest tick simulated at once, in seconds; a longer frame is simulated as this.
        /// </summary>
        protected static float sMaxTickTime = 0.1f;

        /// <summary>
        /// A surface closer than radius + skin counts as touching, so a resting ball keeps its
        /// contact from one sub-step to the next.
        /// </summary>
        protected static float sContactSkin = 0.005f;

        /// <summary>
        /// Approach speeds below this do not bounce and count as resting contact, not as an impact.
        /// </summary>
        protected static float sBounceSpeed = 2.0f;

        /// <summary>
        /// A contact whose normal is within 60° of straight up supports the ball.
        /// </summary>
        protected static float sSupportCos = 0.5f;

        /// <summary>
        /// Opposing contacts overlapping the ball by more than this fraction of the radius in
        /// total squeeze it.
        /// </summary>
        protected static float sCrushDepth = 0.2f;

        /// <summary>
        /// The ball is at rest once it has moved slower than sRestSpeed relative to its support for
        /// sRestTime seconds, and almost at rest after sAlmostRestTime seconds below
        /// sAlmostRestSpeed.
        /// </summary>
        protected static float sRestSpeed = 0.25f;
        protected static float sRestTime = 0.5f;
        protected static float sAlmostRestSpeed = 1.0f;
        protected static float sAlmostRestTime = 0.25f;

        /// <summary>
        /// The heading of Forward() follows the velocity only above this speed.
        /// </summary>
        protected static float sHeadingSpeed = 0.5f;

        /// <summary>
        /// A triangle found near the ball this sub-step, before it is solved.
        /// </summary>
        protected struct Candidate
        {
            public int Index;
            public float Distance;
            public Vector3 Normal;
        }

        protected string _sceneGroupName;
        protected T3DSceneComponent _sceneGroup;
        private SuperPowerComponent _superPower;

        protected bool _physicsActive;
        protected Quaternion _rotation = Quaternion.Identity;
        protected Vector3 _forward = Vector3.UnitY;
        protected float _restTime;
        protected float _almostRestTime;
        protected float _tickSlip;
        protected float _tickTime;
        protected float _lastTickTime = -1.0f;
        protected bool _squeezed;

        protected List<SpherePhysicsContact> _contacts = new List<SpherePhysicsContact>();
        protected SpherePhysicsContact _bestContact = new SpherePhysicsContact();

        protected List<Poly> _polyList = new List<Poly>();
        protected List<Poly> _nearPolys = new List<Poly>();
        protected List<PathComponent> _nearPaths = new List<PathComponent>();
        protected List<SpherePhysicsComponent> _nearBalls = new List<SpherePhysicsComponent>();
        protected List<Candidate> _candidates = new List<Candidate>();
        protected List<Plane> _solvedFaces = new List<Plane>();

        public SpherePhysicsComponent()
        {
            Radius = (float)DefaultRadius;
            _bestContact.Normal = Vector3.UnitZ;
        }

        public string SceneGroupName
        {
            get { return _sceneGroupName; }
            set { _sceneGroupName = value; }
        }

        public float Mass { get; set; }
        public float Radius { get; set; }

        /// <summary>
        /// World position of the centre. Writing it is a teleport.
        /// </summary>
        public Vector3 Position { get; set; }
        public Vector3 Velocity { get; set; }
        public Vector3 Omega { get; set; }

        /// <summary>
        /// Fastest sliding speed at a contact point during the last tick.
        /// </summary>
        public float SlipMagnitude { get; protected set; }

        /// <summary>
        /// Ticks in a row the ball has been squeezed between opposing surfaces.
        /// </summary>
        public int CrushCount { get; protected set; }

        /// <summary>
        /// Number of valid entries of Contacts, all touched during the last tick.
        /// </summary>
        public int ContactCount { get; protected set; }
        public List<SpherePhysicsContact> Contacts { get { return _contacts; } }

        /// <summary>
        /// The contact that last held the ball up. It is kept while the ball is in the air, and
        /// before any contact its normal points against gravity. Never null.
        /// </summary>
        public SpherePhysicsContact BestContact { get { return _bestContact; } }

        /// <summary>
        /// An inactive ball neither moves nor collides. While it is inactive its scene component
        /// owns the position, so switching it on takes the position from the scene.
        /// </summary>
        public bool PhysicsActive
        {
            get { return _physicsActive; }
            set
            {
                if (value && !_physicsActive && _sceneGroup != null)
                    Position = _sceneGroup.Position;
                _physicsActive = value;
            }
        }

        public void SetPhysicsActive(bool active)
        {
            PhysicsActive = active;
        }

        /// <summary>
        /// Stops the ball where it is and switches it off.
        /// </summary>
        public void ClearPhysics()
        {
            Velocity = Vector3.Zero;
            Omega = Vector3.Zero;
            ContactCount = 0;
            CrushCount = 0;
            SlipMagnitude = 0.0f;
            _bestContact.Object = null;
            _bestContact.Physics = null;
            _bestContact.Normal = _UpDirection();
            ResetRest();
            PhysicsActive = false;
        }

        /// <summary>
        /// Changes the momentum: the velocity changes by impulse / Mass.
        /// </summary>
        public void ApplyImpulse(Vector3 impulse)
        {
            Velocity += impulse / Mass;
        }

        public bool AtRest()
        {
            return _restTime >= sRestTime;
        }

        public bool AlmostAtRest()
        {
            return _almostRestTime >= sAlmostRestTime;
        }

        public void ResetRest()
        {
            _restTime = 0.0f;
            _almostRestTime = 0.0f;
        }

        /// <summary>
        /// Unit heading of travel, level with the ground. A ball that is not moving keeps its last
        /// heading.
        /// </summary>
        public Vector3 Forward()
        {
            Vector3 up = _UpDirection();
            Vector3 level = Velocity - up * Vector3.Dot(Velocity, up);
            if (level.Length() > sHeadingSpeed)
                _forward = Vector3.Normalize(level);
            return _forward;
        }

        public void ProcessTick(Move move, float dt)
        {
            if (!_physicsActive || dt <= 0.0f)
                return;
            dt = Math.Min(dt, sMaxTickTime);

            Vector3 gravity = -_UpDirection() * sGravity;
            _tickTime = dt;
            ContactCount = 0;
            _tickSlip = 0.0f;
            _squeezed = false;
            _GatherNearby(dt);

            // Sub-steps: each moves the ball at most half a radius.
            float elapsed = 0.0f;
            int steps = 0;
            while (dt - elapsed > 1e-6f)
            {
                float h = dt - elapsed;
                float travel = (Velocity.Length() + sGravity * h) * h;
                float maxStep = sMaxStepFraction * Radius;
                if (travel > maxStep && steps < sMaxSubSteps - 1)
                    h = Math.Max(h * maxStep / travel, dt / sMaxSubSteps);

                Velocity += gravity * h;
                _Collide(elapsed, h);
                Position += Velocity * h;
                _Rotate(h);

                elapsed += h;
                steps++;
            }

            SlipMagnitude = _tickSlip;
            CrushCount = _squeezed ? CrushCount + 1 : 0;
            _UpdateRest(dt);
            // Keeps the heading for when the ball stops.
            Forward();

            if (_sceneGroup != null)
            {
                _sceneGroup.Position = Position;
                _sceneGroup.Rotation = _rotation;
            }
            _lastTickTime = ProcessList.Instance.CurrentTimeMS;
        }

        public void InterpolateTick(float k)
        {
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            TorqueInterfaceWrap<T3DSceneComponent> scene =
                owner.Components.GetInterface<TorqueInterfaceWrap<T3DSceneComponent>>("sceneComponent", _sceneGroupName);
            if (scene == null)
                return false;

            _sceneGroup = scene.Wrap;
            Position = _sceneGroup.Position;
            _rotation = _sceneGroup.Rotation;

            // The first heading is the ball's own forward axis, level with the ground.
            Vector3 up = _UpDirection();
            Vector3 forward = Vector3.Transform(Vector3.UnitY, _rotation);
            forward -= up * Vector3.Dot(forward, up);
            if (forward.LengthSquared() > 1e-6f)
                _forward = Vector3.Normalize(forward);

            _bestContact.Normal = up;

            ProcessList.Instance.AddTickCallback(owner, this);
            return true;
        }

        protected override void _PostRegister()
        {
            base._PostRegister();
            _superPower = Owner.Components.FindComponent<SuperPowerComponent>();
        }

        protected static Vector3 _UpDirection()
        {
            return Game.Instance == null ? Vector3.UnitZ : -Game.Instance.GravityDirection;
        }

        /// <summary>
        /// Collects the triangles and active balls the ball can reach during this tick.
        /// </summary>
        protected void _GatherNearby(float dt)
        {
            float reach = Radius + sContactSkin + (Velocity.Length() + sGravity * dt) * dt;
            Vector3 extent = new Vector3(reach, reach, reach);
            Box3F box = new Box3F(Position - extent, Position + extent);

            _nearPolys.Clear();
            _nearPaths.Clear();
            if (PolyHelper.StaticMeshList != null)
            {
                // The box test of PolyHelper uses a mesh's current place, so moving meshes get a
                // wider box here to catch one that arrives during the tick.
                Box3F wideBox = box;
                wideBox.Min -= Vector3.One;
                wideBox.Max += Vector3.One;

                _polyList.Clear();
                TorqueObject exclude = Owner;
                PolyHelper.BuildCollisionPolylist(ref _polyList, wideBox, null, ref exclude, true);

                StaticMesh lastMesh = null;
                PathComponent path = null;
                Box3F meshBox = box;
                foreach (Poly poly in _polyList)
                {
                    // The cup blocker is switched on and off after the snapshot was taken.
                    if (!poly.Mesh.StaticTs.CollisionEnabled)
                        continue;
                    if (poly.Mesh != lastMesh)
                    {
                        // Against a moving mesh the box grows by the mesh's move in this tick.
                        lastMesh = poly.Mesh;
                        path = lastMesh.Owner.Components.FindComponent<PathComponent>();
                        float move = path != null ? path.GetVelocity(Position).Length() * dt : 0.0f;
                        meshBox = new Box3F(box.Min - new Vector3(move), box.Max + new Vector3(move));
                    }

                    Box3F polyBox = new Box3F(poly.VertexA, poly.VertexA);
                    polyBox.Extend(poly.VertexB);
                    polyBox.Extend(poly.VertexC);
                    if (!polyBox.Overlaps(ref meshBox))
                        continue;

                    _nearPolys.Add(poly);
                    _nearPaths.Add(path);
                }
            }

            _nearBalls.Clear();
            if (GameManager.Instance != null && GameManager.Instance.GolfBallList != null)
            {
                foreach (TorqueObject ball in GameManager.Instance.GolfBallList)
                {
                    if (ball == Owner)
                        continue;
                    SpherePhysicsComponent other = ball.Components.FindComponent<SpherePhysicsComponent>();
                    if (other == null || !other.PhysicsActive)
                        continue;
                    if ((other.Position - Position).Length() < reach + other.Radius + other.Velocity.Length() * dt)
                        _nearBalls.Add(other);
                }
            }
        }

        /// <summary>
        /// Finds and solves this sub-step's contacts, triangles first, then balls. Triangles are
        /// solved one at a time in the order of _CompareCandidates, each tested again after the
        /// ones before it have pushed the ball.
        /// </summary>
        protected void _Collide(float time, float h)
        {
            Vector3 point, normal, surfaceVelocity;
            float distance;
            bool onFace;

            _candidates.Clear();
            _solvedFaces.Clear();
            for (int i = 0; i < _nearPolys.Count; i++)
            {
                if (_TestPoly(i, time, out point, out normal, out distance, out surfaceVelocity, out onFace))
                    _candidates.Add(new Candidate { Index = i, Distance = distance, Normal = normal });
            }
            _candidates.Sort(_CompareCandidates);

            // Squeezed: two surfaces from opposite sides overlap the ball deeply together.
            for (int i = 0; i < _candidates.Count; i++)
                for (int j = i + 1; j < _candidates.Count; j++)
                    if (Vector3.Dot(_candidates[i].Normal, _candidates[j].Normal) < -0.5f &&
                        2 * Radius - _candidates[i].Distance - _candidates[j].Distance > sCrushDepth * Radius)
                        _squeezed = true;

            foreach (Candidate candidate in _candidates)
            {
                if (!_TestPoly(candidate.Index, time, out point, out normal, out distance, out surfaceVelocity, out onFace))
                    continue;

                // An edge or corner lying in the plane of a face already solved is an inner edge
                // of the floor (or the foot of a wall): its tilted normal would make the ball hop.
                if (!onFace && _OnSolvedFace(point))
                    continue;

                if (onFace)
                    _solvedFaces.Add(new Plane(normal, -Vector3.Dot(normal, point)));

                Poly poly = _nearPolys[candidate.Index];
                PathComponent path = _nearPaths[candidate.Index];
                SpherePhysicsContact contact = _AddContact(poly.Mesh.Owner, false, normal);
                contact.Position = point;
                contact.SurfaceVelocity = surfaceVelocity;
                contact.RotVelocity = path != null ? path.GetRotVelocity() : Vector3.Zero;
                contact.ContactDistance = distance;
                contact.Physics = _FindSurface(poly);
                _Respond(contact, null, h);
            }

            foreach (SpherePhysicsComponent other in _nearBalls)
            {
                // The other ball ticks on its own, before or after this one, so its place at this
                // moment of the tick is worked out from its velocity.
                float lead = other._lastTickTime == ProcessList.Instance.CurrentTimeMS ? time - _tickTime : time;
                Vector3 offset = Position - (other.Position + other.Velocity * lead);
                distance = offset.Length();
                if (distance >= Radius + other.Radius + sContactSkin || distance < 1e-6f)
                    continue;

                normal = offset / distance;
                SpherePhysicsContact contact = _AddContact(other.Owner, true, normal);
                contact.Position = Position - normal * Radius;
                contact.SurfaceVelocity = other.Velocity;
                contact.RotVelocity = Vector3.Zero;
                contact.ContactDistance = distance;
                contact.Physics = SurfaceManager.Instance.GetDefaultBallSurface();
                _Respond(contact, other, h);
            }
        }

        /// <summary>
        /// Moving triangles come first and fixed ones last, so that a fixed wall has the last word
        /// on where the ball ends up: a ball pushed against it stays in front of it and is
        /// squeezed, instead of being pushed through. Within each group the nearest comes first.
        /// </summary>
        protected int _CompareCandidates(Candidate a, Candidate b)
        {
            bool aMoving = _nearPaths[a.Index] != null;
            bool bMoving = _nearPaths[b.Index] != null;
            if (aMoving != bMoving)
                return aMoving ? -1 : 1;
            return a.Distance.CompareTo(b.Distance);
        }

        /// <summary>
        /// Whether the point lies in the plane of a face solved earlier in this sub-step.
        /// </summary>
        protected bool _OnSolvedFace(Vector3 point)
        {
            foreach (Plane face in _solvedFaces)
                if (Math.Abs(face.DotCoordinate(point)) < 1e-3f)
                    return true;
            return false;
        }

        /// <summary>
        /// Tests triangle i against the ball at this point of the tick. A triangle on a path is
        /// moved along by its velocity for the time already simulated. Only the front side of a
        /// triangle collides. onFace tells whether the nearest point is inside the face rather
        /// than on an edge or corner.
        /// </summary>
        protected bool _TestPoly(int i, float time, out Vector3 point, out Vector3 normal, out float distance, out Vector3 surfaceVelocity, out bool onFace)
        {
            Poly poly = _nearPolys[i];
            PathComponent path = _nearPaths[i];
            point = normal = surfaceVelocity = Vector3.Zero;
            distance = 0.0f;
            onFace = false;

            Vector3 shift = Vector3.Zero;
            if (path != null)
                shift = path.GetVelocity(Position) * time;
            Vector3 centre = Position - shift;

            float side = poly.Plane.DotCoordinate(centre);
            if (float.IsNaN(side) || side <= 0.0f || side >= Radius + sContactSkin)
                return false;

            Vector3 closest = _ClosestPointOnTriangle(centre, poly.VertexA, poly.VertexB, poly.VertexC);
            Vector3 offset = centre - closest;
            distance = offset.Length();
            if (distance >= Radius + sContactSkin)
                return false;

            onFace = (closest - (centre - poly.Plane.Normal * side)).LengthSquared() < 1e-8f;
            normal = onFace || distance < 1e-6f ? poly.Plane.Normal : offset / distance;
            point = closest + shift;
            if (path != null)
                surfaceVelocity = path.GetVelocity(point);
            return true;
        }

        /// <summary>
        /// Returns the entry of Contacts for this touch. A touch of the same object from the same
        /// side earlier in the tick shares its entry.
        /// </summary>
        protected SpherePhysicsContact _AddContact(TorqueObject obj, bool isBall, Vector3 normal)
        {
            SpherePhysicsContact contact;
            for (int i = 0; i < ContactCount; i++)
            {
                contact = _contacts[i];
                if (contact.Object == obj && contact.IsBall == isBall && Vector3.Dot(contact.Normal, normal) > 0.95f)
                {
                    contact.Normal = normal;
                    return contact;
                }
            }

            if (ContactCount == _contacts.Count)
                _contacts.Add(new SpherePhysicsContact());
            contact = _contacts[ContactCount++];
            contact.Object = obj;
            contact.IsBall = isBall;
            contact.Normal = normal;
            return contact;
        }

        /// <summary>
        /// Solves one contact: pushes the ball out of the surface, then applies the normal impulse
        /// (with bounce and bumper push on an impact), sliding friction at the contact point and,
        /// on a surface, rolling resistance. other is the touched ball, or null for a surface.
        /// </summary>
        protected void _Respond(SpherePhysicsContact contact, SpherePhysicsComponent other, float h)
        {
            // The power may swap Physics for a changed copy, so it goes first.
            if (_superPower != null)
                _superPower.ProcessContact(ref contact);

            PhysicalSurfaceDefinition surface = contact.Physics;
            Vector3 n = contact.Normal;
            float invMass = 1.0f / Mass;
            float otherInvMass = other != null ? 1.0f / other.Mass : 0.0f;
            float radii = other != null ? Radius + other.Radius : Radius;

            contact.AtC = contact.Position - Position;
            contact.AtCMag = contact.AtC.Length();
            contact.StaticFriction = surface.FrictionSliding;
            contact.KineticFriction = surface.FrictionSliding;
            contact.SurfaceFrictionVelocity = Vector3.Zero;
            contact.NormalForce = 0.0;
            contact.ImpulseApplied = false;

            // Overlap is shared between two balls by their masses.
            float depth = radii - (float)contact.ContactDistance;
            if (depth > 0.0f)
            {
                float share = invMass / (invMass + otherInvMass);
                Position += n * depth * share;
                if (other != null)
                    other.Position -= n * depth * (1.0f - share);
            }

            float approach = -Vector3.Dot(Velocity - contact.SurfaceVelocity, n);
            if (approach <= 0.0f)
                return;

            // Only the speed the ball crossed the surface with makes an impact and bounces back:
            // not this sub-step's gravity, already in the velocity, nor what gravity added while
            // it sank depth into the surface. Else a hopping ball would come back faster than it
            // left and never settle.
            float g = other == null ? sGravity * Math.Max(0.0f, Vector3.Dot(n, _UpDirection())) : 0.0f;
            float incoming = approach - g * h;
            if (depth > 0.0f && incoming > 0.0f)
                incoming -= g * depth / incoming;
            bool impact = incoming > sBounceSpeed;
            float normalMass = 1.0f / (invMass + otherInvMass);
            float jn = (approach + (impact ? surface.Restitution * incoming : 0.0f)) * normalMass;
            if (impact && surface.Force > 0.0f)
                jn += surface.Force * normalMass;
            _Push(n * jn, other);
            contact.NormalForce = jn / h;
            contact.ImpulseApplied = true;

            if (impact && _superPower != null)
                _superPower.OnCollision(contact, approach);

            // Sliding friction drives the contact point's slip towards zero, limited by mu times
            // the normal impulse. For a solid sphere a tangential impulse j changes the slip by
            // 3.5 j / m: 1/m from the centre and R²/I = 2.5/m from the spin.
            Vector3 slip = _ContactPointVelocity(contact, other);
            slip -= n * Vector3.Dot(slip, n);
            float slipSpeed = slip.Length();
            contact.SurfaceFrictionVelocity = slip;
            _tickSlip = Math.Max(_tickSlip, slipSpeed);

            float mu = impact ? surface.FrictionImpact : surface.FrictionSliding;
            contact.KineticFriction = mu;
            if (slipSpeed > 1e-6f)
            {
                float jt = Math.Min(slipSpeed / (3.5f * (invMass + otherInvMass)), mu * jn);
                _Push(-slip / slipSpeed * jt, other, n);
            }

            // Rolling resistance slows the rolling motion itself, centre and spin together, so
            // it does not make the ball slip. It also wears down spin about the normal.
            if (other == null && !impact)
            {
                Vector3 relative = Velocity - contact.SurfaceVelocity;
                Vector3 rolling = relative - n * Vector3.Dot(relative, n);
                float drop = surface.FrictionRolling * jn * invMass;
                float rollingSpeed = rolling.Length();
                Vector3 change = rollingSpeed > drop ? -rolling / rollingSpeed * drop : -rolling;
                Velocity += change;
                Omega += Vector3.Cross(n, change) / Radius;

                float spin = Vector3.Dot(Omega, n);
                float spinDrop = Math.Min(Math.Abs(spin), drop / Radius);
                Omega -= n * Math.Sign(spin) * spinDrop;
            }
        }

        /// <summary>
        /// Velocity of this ball's surface point at the contact, relative to the touched surface
        /// point.
        /// </summary>
        protected Vector3 _ContactPointVelocity(SpherePhysicsContact contact, SpherePhysicsComponent other)
        {
            Vector3 n = contact.Normal;
            Vector3 velocity = Velocity + Vector3.Cross(Omega, -n * Radius);
            if (other != null)
                return velocity - other.Velocity - Vector3.Cross(other.Omega, n * other.Radius);
            return velocity - contact.SurfaceVelocity;
        }

        /// <summary>
        /// Applies an impulse through the centre of this ball, and the opposite one to the other
        /// ball.
        /// </summary>
        protected void _Push(Vector3 impulse, SpherePhysicsComponent other)
        {
            Velocity += impulse / Mass;
            if (other != null)
                other.Velocity -= impulse / other.Mass;
        }

        /// <summary>
        /// Applies an impulse at the contact point on the side of normal n, turning the ball as
        /// well, and the opposite one to the other ball at its contact point.
        /// </summary>
        protected void _Push(Vector3 impulse, SpherePhysicsComponent other, Vector3 n)
        {
            _Push(impulse, other);
            Omega += Vector3.Cross(-n * Radius, impulse) / _Inertia();
            if (other != null)
                other.Omega += Vector3.Cross(n * other.Radius, -impulse) / other._Inertia();
        }

        /// <summary>
        /// Moment of inertia of a solid sphere.
        /// </summary>
        protected float _Inertia()
        {
            return 0.4f * Mass * Radius * Radius;
        }

        /// <summary>
        /// Turns the drawn ball by Omega.
        /// </summary>
        protected void _Rotate(float h)
        {
            float speed = Omega.Length();
            if (speed < 1e-6f)
                return;
            Quaternion turn = Quaternion.CreateFromAxisAngle(Omega / speed, speed * h);
            _rotation = Quaternion.Normalize(Quaternion.Concatenate(_rotation, turn));
        }

        /// <summary>
        /// Takes the contact of the tick that faces most upwards as the support: it becomes
        /// BestContact if it is no steeper than 60°, and the ball counts as still when it no
        /// longer moves or rolls relative to it. A ball touching nothing is never still.
        /// </summary>
        protected void _UpdateRest(float dt)
        {
            Vector3 up = _UpDirection();
            SpherePhysicsContact support = null;
            float bestUp = -2.0f;
            for (int i = 0; i < ContactCount; i++)
            {
                float u = Vector3.Dot(_contacts[i].Normal, up);
                if (u > bestUp)
                {
                    bestUp = u;
                    support = _contacts[i];
                }
            }

            if (support == null)
            {
                ResetRest();
                return;
            }

            if (bestUp > sSupportCos)
                support.CopyTo(ref _bestContact);

            Vector3 relative = Velocity - support.SurfaceVelocity;
            float rolling = Vector3.Cross(Omega, support.Normal).Length() * Radius;
            float speed = Math.Max(relative.Length(), rolling);
            _restTime = speed < sRestSpeed ? _restTime + dt : 0.0f;
            _almostRestTime = speed < sAlmostRestSpeed ? _almostRestTime + dt : 0.0f;
        }

        /// <summary>
        /// Closest point of triangle abc to p (Ericson, Real-Time Collision Detection, 5.1.5).
        /// </summary>
        protected static Vector3 _ClosestPointOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 ab = b - a;
            Vector3 ac = c - a;
            Vector3 ap = p - a;
            float d1 = Vector3.Dot(ab, ap);
            float d2 = Vector3.Dot(ac, ap);
            if (d1 <= 0.0f && d2 <= 0.0f)
                return a;

            Vector3 bp = p - b;
            float d3 = Vector3.Dot(ab, bp);
            float d4 = Vector3.Dot(ac, bp);
            if (d3 >= 0.0f && d4 <= d3)
                return b;

            float vc = d1 * d4 - d3 * d2;
            if (vc <= 0.0f && d1 >= 0.0f && d3 <= 0.0f)
                return a + ab * (d1 / (d1 - d3));

            Vector3 cp = p - c;
            float d5 = Vector3.Dot(ab, cp);
            float d6 = Vector3.Dot(ac, cp);
            if (d6 >= 0.0f && d5 <= d6)
                return c;

            float vb = d5 * d2 - d1 * d6;
            if (vb <= 0.0f && d2 >= 0.0f && d6 <= 0.0f)
                return a + ac * (d2 / (d2 - d6));

            float va = d3 * d6 - d5 * d4;
            if (va <= 0.0f && d4 - d3 >= 0.0f && d5 - d6 >= 0.0f)
                return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));

            float denom = 1.0f / (va + vb + vc);
            return a + ab * (vb * denom) + ac * (vc * denom);
        }

        /// <summary>
        /// The surface of a triangle: the one mapped to the shape material its material index
        /// names, else the default surface.
        /// </summary>
        protected static PhysicalSurfaceDefinition _FindSurface(Poly poly)
        {
            TSMaterial[] materials = poly.Mesh.StaticTs.Shape.MaterialList;
            PhysicalSurfaceDefinition surface = null;
            if (poly.Material < materials.Length)
                surface = SurfaceManager.Instance.FindSurfaceByMaterial(materials[poly.Material].Name);
            return surface ?? SurfaceManager.Instance.GetDefaultSurface();
        }
    }
}
