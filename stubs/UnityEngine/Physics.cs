// Stand-in for UnityEngine's physics: Rigidbody, colliders, WheelCollider, Physics queries and contact messages (see README).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum PhysicMaterialCombine { Average = 0, Multiply = 1, Minimum = 2, Maximum = 3 }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { name = ""; }
        public PhysicMaterial(string name) { this.name = name; }
        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
        public float bounciness { get; set; }
        public PhysicMaterialCombine frictionCombine { get; set; }
        public PhysicMaterialCombine bounceCombine { get; set; }
    }

    public struct JointSpring
    {
        public float spring, damper, targetPosition;
    }

    public struct WheelFrictionCurve
    {
        public float extremumSlip { get; set; }
        public float extremumValue { get; set; }
        public float asymptoteSlip { get; set; }
        public float asymptoteValue { get; set; }
        public float stiffness { get; set; }
    }

    public struct WheelHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Vector3 forwardDir { get; set; }
        public Vector3 sidewaysDir { get; set; }
        public float force { get; set; }
        public float forwardSlip { get; set; }
        public float sidewaysSlip { get; set; }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int triangleIndex { get; internal set; }
        public Vector3 barycentricCoordinate { get; set; }
        public Collider collider => m_Collider;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public Transform transform { get { var rb = rigidbody; return rb != null ? rb.transform : m_Collider != null ? m_Collider.transform : null; } }
    }

    public struct ContactPoint
    {
        internal Vector3 m_Point, m_Normal;
        internal Collider m_This, m_Other;
        internal float m_Separation;
        public Vector3 point => m_Point;
        public Vector3 normal => m_Normal;
        public Collider thisCollider => m_This;
        public Collider otherCollider => m_Other;
        public float separation => m_Separation;
    }

    public class Collision
    {
        internal Collider m_Collider;
        internal Vector3 m_RelativeVelocity, m_Impulse;
        internal ContactPoint[] m_Contacts;
        public Collider collider => m_Collider;
        public GameObject gameObject => m_Collider?.gameObject;
        public Rigidbody rigidbody => m_Collider?.attachedRigidbody;
        public Transform transform { get { var rb = rigidbody; return rb != null ? rb.transform : m_Collider?.transform; } }
        public Vector3 relativeVelocity => m_RelativeVelocity;
        public Vector3 impulse => m_Impulse;
        public ContactPoint[] contacts => m_Contacts;
        public int contactCount => m_Contacts.Length;
        public ContactPoint GetContact(int index) => m_Contacts[index];
        public int GetContacts(ContactPoint[] contacts) { int n = Math.Min(contacts.Length, m_Contacts.Length); Array.Copy(m_Contacts, contacts, n); return n; }
    }

    public class Rigidbody : Component
    {
        internal Vector3 m_Velocity, m_AngularVelocity, m_Force, m_Torque;
        internal Vector3? m_CenterOfMass, m_Inertia, m_MovePosition;
        internal Quaternion? m_MoveRotation;
        bool m_Sleeping;
        [NonSerialized] internal int m_CacheVersion = -1;
        [NonSerialized] internal List<Collider> m_Colliders = new List<Collider>();
        [NonSerialized] internal List<WheelCollider> m_Wheels = new List<WheelCollider>();

        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public bool freezeRotation { get => (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; set => constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation; }
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;
        public float maxDepenetrationVelocity { get; set; } = 1e32f;
        public float sleepThreshold { get; set; } = 0.005f;
        public int solverIterations { get; set; } = 6;
        public int solverVelocityIterations { get; set; } = 1;
        public Vector3 velocity { get => m_Velocity; set { m_Velocity = value; m_Sleeping = false; } }
        public Vector3 angularVelocity { get => m_AngularVelocity; set { m_AngularVelocity = value; m_Sleeping = false; } }
        public Vector3 centerOfMass { get => m_CenterOfMass ?? AutoCenter(); set => m_CenterOfMass = value; }
        public void ResetCenterOfMass() => m_CenterOfMass = null;
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);
        public Vector3 inertiaTensor { get => m_Inertia ?? AutoInertia(); set => m_Inertia = value; }
        public Quaternion inertiaTensorRotation { get; set; } = Quaternion.identity;
        public void ResetInertiaTensor() => m_Inertia = null;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public void MovePosition(Vector3 position) { m_MovePosition = position; }
        public void MoveRotation(Quaternion rot) { m_MoveRotation = rot; }
        public void Sleep() { m_Sleeping = true; m_Velocity = Vector3.zero; m_AngularVelocity = Vector3.zero; }
        public void WakeUp() => m_Sleeping = false;
        public bool IsSleeping() => m_Sleeping;
        public Vector3 GetPointVelocity(Vector3 worldPoint) => m_Velocity + Vector3.Cross(m_AngularVelocity, worldPoint - worldCenterOfMass);
        public Vector3 GetRelativePointVelocity(Vector3 relativePoint) => GetPointVelocity(transform.TransformPoint(relativePoint));
        public Vector3 ClosestPointOnBounds(Vector3 position) { Bounds b = WorldBounds(); return b.ClosestPoint(position); }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            m_Sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: m_Force += force; break;
                case ForceMode.Acceleration: m_Force += force * mass; break;
                case ForceMode.Impulse: m_Velocity += force / mass; break;
                case ForceMode.VelocityChange: m_Velocity += force; break;
            }
        }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(force), mode);
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            m_Sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: m_Torque += torque; break;
                case ForceMode.Acceleration: m_AngularVelocity += torque * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: m_AngularVelocity += ApplyInverseInertia(torque); break;
                case ForceMode.VelocityChange: m_AngularVelocity += torque; break;
            }
        }
        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddTorque(new Vector3(x, y, z), mode);
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(torque), mode);
        /// <summary>
        /// The upwards modifier is added to the push direction, and the force goes through the
        /// centre of mass with no torque. Unity instead lowers the explosion centre by
        /// upwardsModifier before taking the direction.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 d = worldCenterOfMass - explosionPosition;
            float dist = d.magnitude;
            if (explosionRadius > 0 && dist > explosionRadius) return;
            float f = explosionRadius > 0 ? 1 - dist / explosionRadius : 1;
            AddForce((d.normalized + Vector3.up * upwardsModifier).normalized * explosionForce * f, mode);
        }


        internal override void OnAttached() => Physics.Add(this);
        internal override void OnDetached() => Physics.Remove(this);

        internal void Refresh()
        {
            if (m_CacheVersion == Physics.s_Version) return;
            m_CacheVersion = Physics.s_Version;
            m_Colliders.Clear(); m_Wheels.Clear();
            foreach (var c in Physics.s_Colliders)
                if (!c.m_Destroyed && c.attachedRigidbody == this)
                {
                    if (c is WheelCollider w) m_Wheels.Add(w); else m_Colliders.Add(c);
                }
        }

        internal Bounds WorldBounds()
        {
            Refresh();
            bool any = false; Bounds b = new Bounds(transform.position, Vector3.zero);
            foreach (var c in m_Colliders)
            {
                if (!c.Active || c.isTrigger) continue;
                if (!any) { b = c.bounds; any = true; } else b.Encapsulate(c.bounds);
            }
            return b;
        }

        [NonSerialized] int m_AutoStep = -1;
        [NonSerialized] Vector3 m_AutoCenter, m_AutoInertia;
        void Auto()
        {
            if (m_AutoStep == Physics.s_Step) return;
            m_AutoStep = Physics.s_Step;
            m_AutoCenter = transform.InverseTransformPoint(WorldBounds().center);
            m_AutoInertia = ComputeInertia();
        }
        Vector3 AutoCenter() { Auto(); return m_AutoCenter; }
        Vector3 AutoInertia() { Auto(); return m_AutoInertia; }

        /// <summary>
        /// The body is treated as one solid box the size of its colliders' bounds, with each side
        /// at least 0.5. For example, mass 12 and a 1×2×2 box give k = 1 and a tensor of (8, 5, 5).
        /// Unity derives the tensor from the actual collider shapes.
        /// </summary>
        Vector3 ComputeInertia()
        {
            Bounds wb = WorldBounds();
            Vector3 s = Vector3.Max(transform.InverseTransformVector(wb.size) is Vector3 v ? new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)) : Vector3.one, new Vector3(0.5f, 0.5f, 0.5f));
            float k = mass / 12f;
            return new Vector3(k * (s.y * s.y + s.z * s.z), k * (s.x * s.x + s.z * s.z), k * (s.x * s.x + s.y * s.y));
        }

        internal Vector3 ApplyInverseInertia(Vector3 worldTorque)
        {
            Quaternion r = transform.rotation * inertiaTensorRotation;
            Vector3 l = Quaternion.Inverse(r) * worldTorque, I = inertiaTensor;
            return r * new Vector3(I.x > 0 ? l.x / I.x : 0, I.y > 0 ? l.y / I.y : 0, I.z > 0 ? l.z / I.z : 0);
        }

        internal void Integrate(float dt)
        {
            var t = transform;
            if (m_MovePosition.HasValue) { t.position = m_MovePosition.Value; m_MovePosition = null; }
            if (m_MoveRotation.HasValue) { t.rotation = m_MoveRotation.Value; m_MoveRotation = null; }
            if (isKinematic || m_Sleeping) { m_Force = m_Torque = Vector3.zero; return; }
            if (useGravity) m_Velocity += Physics.gravity * dt;
            m_Velocity += m_Force / mass * dt;
            m_AngularVelocity += ApplyInverseInertia(m_Torque) * dt;
            m_Force = m_Torque = Vector3.zero;
            m_Velocity *= Math.Max(0f, 1f - drag * dt);
            m_AngularVelocity *= Math.Max(0f, 1f - angularDrag * dt);
            ApplyConstraints();
            Physics.WheelsBeforeMove(this, dt);
            ApplyConstraints();
            if (m_AngularVelocity.magnitude > maxAngularVelocity) m_AngularVelocity = m_AngularVelocity.normalized * maxAngularVelocity;
            Vector3 com = worldCenterOfMass;
            Vector3 newCom = com + m_Velocity * dt;
            float ang = m_AngularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (ang > 1e-6f)
            {
                Quaternion q = Quaternion.AngleAxis(ang, m_AngularVelocity);
                t.rotation = (q * t.rotation).normalized;
            }
            t.position += newCom - worldCenterOfMass;
            Physics.WheelsAfterMove(this, dt);
        }

        void ApplyConstraints()
        {
            var c = constraints;
            if (c == RigidbodyConstraints.None) return;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) m_Velocity.x = 0;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) m_Velocity.y = 0;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) m_Velocity.z = 0;
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0) m_AngularVelocity.x = 0;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0) m_AngularVelocity.y = 0;
            if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) m_AngularVelocity.z = 0;
        }
    }

    public class Collider : Component
    {
        bool m_Enabled = true;
        PhysicMaterial m_Material;
        public bool enabled { get => m_Enabled; set { m_Enabled = value; Physics.s_Version++; } }
        public bool isTrigger { get; set; }
        public float contactOffset { get; set; } = 0.01f;
        public PhysicMaterial sharedMaterial { get => m_Material; set => m_Material = value; }
        /// <summary>
        /// This returns and sets the same PhysicMaterial instance as sharedMaterial. In Unity,
        /// reading material duplicates a material that other colliders share, so later edits touch
        /// only this collider.
        /// </summary>
        public PhysicMaterial material { get => m_Material; set => m_Material = value; }
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_Parent)
                    foreach (var c in t.m_GameObject.m_Components) if (c is Rigidbody rb && !rb.m_Destroyed) return rb;
                return null;
            }
        }
        internal override void OnAttached() => Physics.Add(this);
        internal override void OnDetached() => Physics.Remove(this);
        [NonSerialized] int m_RbVersion = -1, m_BoundsKey = -1;
        [NonSerialized] internal int m_Stamp, m_GridKey = -1;
        [NonSerialized] Rigidbody m_Rb;
        [NonSerialized] Bounds m_CachedBounds;
        internal Rigidbody Rb { get { if (m_RbVersion != Physics.s_Version) { m_Rb = attachedRigidbody; m_RbVersion = Physics.s_Version; } return m_Rb; } }
        // World bounds whatever the active state, kept until the collider or one of its parents moves or its shape changes.
        internal Bounds FastBounds
        {
            get
            {
                int k = transform.PoseVersion;
                if (k != m_BoundsKey) { m_CachedBounds = GeomBounds; m_BoundsKey = k; }
                return m_CachedBounds;
            }
        }
        internal void ShapeChanged() { m_BoundsKey = -1; Physics.s_Version++; }
        internal virtual Bounds GeomBounds => LocalBoxToWorld(LocalCenter, LocalSize);
        internal bool Active => m_Enabled && !m_Destroyed && m_GameObject != null && !m_GameObject.m_IsPrefab && m_GameObject.activeInHierarchy;
        public Bounds bounds => Active ? FastBounds : new Bounds();
        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalSize => Vector3.zero;
        internal Bounds LocalBoxToWorld(Vector3 c, Vector3 s)
        {
            var t = transform;
            Vector3 h = s * 0.5f;
            var b = new Bounds(t.TransformPoint(c), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z)));
            return b;
        }
        public virtual Vector3 ClosestPoint(Vector3 position)
        {
            var t = transform;
            Vector3 l = t.InverseTransformPoint(position), h = LocalSize * 0.5f, c = LocalCenter;
            return t.TransformPoint(Vector3.Max(c - h, Vector3.Min(c + h, l)));
        }
        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!Active || !Cast(ray.origin, ray.direction, 0, out float d, out Vector3 p, out Vector3 n) || d > maxDistance) return false;
            hitInfo = new RaycastHit { m_Collider = this, point = p, normal = n, distance = d };
            return true;
        }

        // Ray (or swept sphere of the given radius) against this collider in its local box; world distance, point, normal.
        internal virtual bool Cast(Vector3 origin, Vector3 dir, float radius, out float dist, out Vector3 point, out Vector3 normal)
            => CastBox(LocalCenter, LocalSize, origin, dir, radius, out dist, out point, out normal);

        internal bool CastBox(Vector3 c, Vector3 size, Vector3 origin, Vector3 dir, float radius, out float dist, out Vector3 point, out Vector3 normal)
        {
            dist = 0; point = normal = Vector3.zero;
            var t = transform;
            Vector3 lo = t.InverseTransformPoint(origin), ld = t.InverseTransformPoint(origin + dir) - lo;
            Vector3 sc = t.lossyScale;
            Vector3 h = size * 0.5f + new Vector3(radius / Math.Max(1e-6f, Math.Abs(sc.x)), radius / Math.Max(1e-6f, Math.Abs(sc.y)), radius / Math.Max(1e-6f, Math.Abs(sc.z)));
            Vector3 mn = c - h, mx = c + h;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = -1; float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ld[i]) < 1e-12f) { if (lo[i] < mn[i] || lo[i] > mx[i]) return false; continue; }
                float t1 = (mn[i] - lo[i]) / ld[i], t2 = (mx[i] - lo[i]) / ld[i];
                float s = -1;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmin < 0 || axis < 0) return false;
            Vector3 ln = Vector3.zero; ln[axis] = sign;
            normal = t.TransformDirection(ln).normalized;
            Vector3 centre = t.TransformPoint(lo + ld * tmin);
            dist = (centre - origin).magnitude;
            point = radius > 0 ? ClosestPoint(centre) : centre;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        Vector3 m_Center, m_Size = Vector3.one;
        public Vector3 center { get => m_Center; set { m_Center = value; ShapeChanged(); } }
        public Vector3 size { get => m_Size; set { m_Size = value; ShapeChanged(); } }
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => size;
    }

    public class SphereCollider : Collider
    {
        Vector3 m_Center; float m_Radius = 0.5f;
        public Vector3 center { get => m_Center; set { m_Center = value; ShapeChanged(); } }
        public float radius { get => m_Radius; set { m_Radius = value; ShapeChanged(); } }
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => Vector3.one * radius * 2f;
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        internal Vector3 WorldCenter => transform.TransformPoint(center);
        internal override Bounds GeomBounds => new Bounds(WorldCenter, Vector3.one * WorldRadius * 2f);
        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 d = position - WorldCenter;
            float r = WorldRadius;
            return d.magnitude <= r ? position : WorldCenter + d.normalized * r;
        }
        internal override bool Cast(Vector3 origin, Vector3 dir, float radius, out float dist, out Vector3 point, out Vector3 normal)
        {
            dist = 0; point = normal = Vector3.zero;
            Vector3 c = WorldCenter, oc = origin - c;
            float r = WorldRadius + radius;
            float b = Vector3.Dot(oc, dir), cc = Vector3.Dot(oc, oc) - r * r;
            if (cc < 0) return false;
            float disc = b * b - cc;
            if (disc < 0) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0) return false;
            Vector3 centre = origin + dir * t;
            normal = (centre - c).normalized;
            point = c + normal * WorldRadius;
            dist = t;
            return true;
        }
    }

    /// <summary>
    /// Casts, closest points and overlaps here use the capsule's local box, which is radius × 2
    /// across and height long along direction. So points near the corners beyond the rounded ends
    /// count as inside, while Unity uses the true capsule shape.
    /// </summary>
    public class CapsuleCollider : Collider
    {
        Vector3 m_Center; float m_Radius = 0.5f, m_Height = 2f; int m_Direction = 1;
        public Vector3 center { get => m_Center; set { m_Center = value; ShapeChanged(); } }
        public float radius { get => m_Radius; set { m_Radius = value; ShapeChanged(); } }
        public float height { get => m_Height; set { m_Height = value; ShapeChanged(); } }
        public int direction { get => m_Direction; set { m_Direction = value; ShapeChanged(); } }
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize { get { Vector3 s = Vector3.one * radius * 2f; s[direction] = Math.Max(height, radius * 2f); return s; } }
    }

    public class MeshCollider : Collider
    {
        Mesh m_Mesh;
        [NonSerialized] Mesh m_CachedMesh;
        [NonSerialized] Vector3[] m_Verts;
        [NonSerialized] int[] m_Tris;
        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; m_CachedMesh = null; ShapeChanged(); } }
        public bool convex { get; set; }
        internal override Vector3 LocalCenter => m_Mesh != null ? m_Mesh.bounds.center : Vector3.zero;
        internal override Vector3 LocalSize => m_Mesh != null ? m_Mesh.bounds.size : Vector3.zero;

        /// <summary>
        /// Triangles are hit from either side, and the normal is then turned to face the ray. A
        /// convex mesh is cast as its local bounds box. Unity casts a convex mesh as its hull and,
        /// by default, skips back faces.
        /// </summary>
        internal override bool Cast(Vector3 origin, Vector3 dir, float radius, out float dist, out Vector3 point, out Vector3 normal)
        {
            if (m_Mesh == null) { dist = 0; point = normal = Vector3.zero; return false; }
            if (!ReferenceEquals(m_CachedMesh, m_Mesh)) { m_CachedMesh = m_Mesh; m_Verts = m_Mesh.vertices; m_Tris = m_Mesh.triangles; }
            if (convex || m_Tris == null || m_Tris.Length < 3) return base.Cast(origin, dir, radius, out dist, out point, out normal);
            dist = 0; point = normal = Vector3.zero;
            var t = transform;
            Vector3 lo = t.InverseTransformPoint(origin), ld = t.InverseTransformPoint(origin + dir) - lo;
            Vector3 h = LocalSize * 0.5f + Vector3.one * (radius + 0.01f), c = LocalCenter;
            var box = new Bounds(c, h * 2f);
            if (!box.Contains(lo) && !box.IntersectRay(new Ray(lo, ld), out _)) return false;
            float best = float.PositiveInfinity; Vector3 bn = Vector3.zero;
            var v = m_Verts; var tr = m_Tris;
            for (int i = 0; i + 2 < tr.Length; i += 3)
            {
                Vector3 a = v[tr[i]], e1 = v[tr[i + 1]] - a, e2 = v[tr[i + 2]] - a;
                Vector3 p = Vector3.Cross(ld, e2);
                float det = Vector3.Dot(e1, p);
                if (Math.Abs(det) < 1e-12f) continue;
                float inv = 1f / det;
                Vector3 s = lo - a;
                float u = Vector3.Dot(s, p) * inv;
                if (u < 0 || u > 1) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(ld, q) * inv;
                if (w < 0 || u + w > 1) continue;
                float tt = Vector3.Dot(e2, q) * inv;
                if (tt >= 0 && tt < best) { best = tt; bn = Vector3.Cross(e1, e2); }
            }
            if (float.IsPositiveInfinity(best)) return false;
            point = t.TransformPoint(lo + ld * best);
            normal = t.TransformDirection(bn).normalized;
            if (Vector3.Dot(normal, dir) > 0) normal = -normal;
            dist = Math.Max(0, (point - origin).magnitude - radius);
            return true;
        }
    }

    public class WheelCollider : Collider
    {
        Vector3 m_Center; float m_Radius = 0.5f;
        public Vector3 center { get => m_Center; set { m_Center = value; ShapeChanged(); } }
        public float radius { get => m_Radius; set { m_Radius = value; ShapeChanged(); } }
        public float suspensionDistance { get; set; } = 0.3f;
        public JointSpring suspensionSpring { get; set; } = new JointSpring { spring = 35000f, damper = 4500f, targetPosition = 0.5f };
        public WheelFrictionCurve forwardFriction { get; set; } = new WheelFrictionCurve { extremumSlip = 0.4f, extremumValue = 1f, asymptoteSlip = 0.8f, asymptoteValue = 0.5f, stiffness = 1f };
        public WheelFrictionCurve sidewaysFriction { get; set; } = new WheelFrictionCurve { extremumSlip = 0.2f, extremumValue = 1f, asymptoteSlip = 0.5f, asymptoteValue = 0.75f, stiffness = 1f };
        float m_MotorTorque;
        public float motorTorque { get => m_MotorTorque; set { m_MotorTorque = value; if (value != 0) Rb?.WakeUp(); } }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }
        public float mass { get; set; } = 20f;
        public float wheelDampingRate { get; set; } = 0.25f;
        public float forceAppPointDistance { get; set; }
        public float sprungMass { get; internal set; }
        public float rpm { get; internal set; }
        public bool isGrounded => m_Grounded;
        internal bool m_Grounded;
        internal WheelHit m_Hit;
        internal float m_Drop, m_SpinAngle;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => Vector3.one * radius * 2f;
        internal Vector3 Top => transform.TransformPoint(center);
        internal float RestOffset => suspensionDistance * (1f - Mathf.Clamp01(suspensionSpring.targetPosition));
        internal override bool Cast(Vector3 origin, Vector3 dir, float r, out float dist, out Vector3 point, out Vector3 normal) { dist = 0; point = normal = Vector3.zero; return false; }
        public bool GetGroundHit(out WheelHit hit) { hit = m_Hit; return m_Grounded; }
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            var t = transform;
            float drop = m_Grounded ? Mathf.Clamp(m_Drop, 0, suspensionDistance) : suspensionDistance;
            pos = Top - t.up * drop;
            quat = t.rotation * Quaternion.Euler(0, steerAngle, 0) * Quaternion.Euler(m_SpinAngle, 0, 0);
        }
        /// <summary>
        /// Both bodies are empty in this stub, so they change nothing. Unity uses the first to set
        /// how many vehicle substeps run and the second to recompute the wheels' sprungMass.
        /// </summary>
        public void ConfigureVehicleSubsteps(float speedThreshold, int stepsBelowThreshold, int stepsAboveThreshold) { }
        public void ResetSprungMasses() { }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = -5, AllLayers = -1;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers { get; set; } = true;
        /// <summary>
        /// This flag is read nowhere in this stub, and mesh collider casts hit back faces whatever
        /// it holds. Unity skips back faces while it is false.
        /// </summary>
        public static bool queriesHitBackfaces { get; set; }
        public static bool autoSimulation { get; set; } = true;
        public static bool autoSyncTransforms { get; set; }
        public static int defaultSolverIterations { get; set; } = 6;
        public static int defaultSolverVelocityIterations { get; set; } = 1;
        public static float bounceThreshold { get; set; } = 2f;
        public static float sleepThreshold { get; set; } = 0.005f;
        public static float defaultContactOffset { get; set; } = 0.01f;
        public static float defaultMaxAngularSpeed { get; set; } = 7f;

        internal static readonly List<Collider> s_Colliders = new List<Collider>();
        static readonly List<Rigidbody> s_Bodies = new List<Rigidbody>();
        internal static int s_Version, s_Epoch, s_Step;
        static int s_GridEpoch = -1, s_GridVersion = -1, s_Stamp;
        static readonly Dictionary<long, List<Collider>> s_Grid = new Dictionary<long, List<Collider>>();
        static readonly List<Collider> s_Big = new List<Collider>(), s_Dynamic = new List<Collider>();
        const float Cell = 16f;
        static readonly HashSet<(Collider, Collider)> s_Ignored = new HashSet<(Collider, Collider)>();
        static readonly bool[,] s_LayerIgnore = new bool[32, 32];
        static Dictionary<(Collider, Collider), bool> s_Pairs = new Dictionary<(Collider, Collider), bool>();

        internal static void Add(Collider c) { s_Colliders.Add(c); s_Version++; }
        internal static void Remove(Collider c) { s_Colliders.Remove(c); s_Version++; }
        internal static void Add(Rigidbody r) { s_Bodies.Add(r); s_Version++; }
        internal static void Remove(Rigidbody r) { s_Bodies.Remove(r); s_Version++; }

        internal static void Reset()
        {
            gravity = new Vector3(0, -9.81f, 0); queriesHitTriggers = true;
            s_Colliders.Clear(); s_Bodies.Clear(); s_Grid.Clear(); s_Big.Clear(); s_Dynamic.Clear(); s_GridEpoch = -1; s_Ignored.Clear(); s_Pairs.Clear(); Array.Clear(s_LayerIgnore, 0, s_LayerIgnore.Length);
            s_Version++;
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            var k = Key(collider1, collider2);
            if (ignore) s_Ignored.Add(k); else s_Ignored.Remove(k);
        }
        public static bool GetIgnoreCollision(Collider collider1, Collider collider2) => s_Ignored.Contains(Key(collider1, collider2));
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { s_LayerIgnore[layer1, layer2] = ignore; s_LayerIgnore[layer2, layer1] = ignore; }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => s_LayerIgnore[layer1, layer2];
        static (Collider, Collider) Key(Collider a, Collider b) => a.m_InstanceID < b.m_InstanceID ? (a, b) : (b, a);
        /// <summary>
        /// The body is empty here because the queries take collider poses straight from the
        /// transforms. Unity uses this call to push pending transform changes into the physics
        /// scene.
        /// </summary>
        public static void SyncTransforms() { }

        // ---- queries ----
        static bool Accept(Collider c, int layerMask, QueryTriggerInteraction q)
        {
            if (c is WheelCollider || !c.Active || (layerMask & (1 << c.m_GameObject.layer)) == 0) return false;
            if (c.isTrigger && (q == QueryTriggerInteraction.Ignore || (q == QueryTriggerInteraction.UseGlobal && !queriesHitTriggers))) return false;
            return true;
        }

        // A coarse x-z grid over the colliders without a body, rebuilt once a frame; bodies' colliders are always looked at.
        static void BuildGrid()
        {
            if (s_GridEpoch == s_Epoch && s_GridVersion == s_Version) return;
            bool dirty = s_GridVersion != s_Version;
            s_GridEpoch = s_Epoch; s_GridVersion = s_Version;
            if (!dirty)
                foreach (var c in s_Colliders)
                    if (!(c is WheelCollider) && !c.m_Destroyed && c.m_GameObject != null && c.Rb == null && c.transform.PoseVersion != c.m_GridKey) { dirty = true; break; }
            if (!dirty) return;
            s_Grid.Clear(); s_Big.Clear(); s_Dynamic.Clear();
            foreach (var c in s_Colliders)
            {
                if (c.m_Destroyed || c.m_GameObject == null || c.m_GameObject.m_IsPrefab) continue;
                if (c.Rb != null) { s_Dynamic.Add(c); continue; }
                if (c is WheelCollider) continue;
                c.m_GridKey = c.transform.PoseVersion;
                if (!Cells(c.FastBounds, out int x0, out int z0, out int x1, out int z1) || (long)(x1 - x0 + 1) * (z1 - z0 + 1) > 256) { s_Big.Add(c); continue; }
                for (int x = x0; x <= x1; x++)
                    for (int z = z0; z <= z1; z++)
                    {
                        long k = ((long)x << 32) ^ (uint)z;
                        if (!s_Grid.TryGetValue(k, out var l)) s_Grid[k] = l = new List<Collider>();
                        l.Add(c);
                    }
            }
        }

        static bool Cells(Bounds b, out int x0, out int z0, out int x1, out int z1)
        {
            Vector3 mn = b.min, mx = b.max;
            x0 = z0 = x1 = z1 = 0;
            if (!float.IsFinite(mn.x) || !float.IsFinite(mx.x) || !float.IsFinite(mn.z) || !float.IsFinite(mx.z) || mx.x - mn.x > 1e5f || mx.z - mn.z > 1e5f) return false;
            x0 = (int)Math.Floor(mn.x / Cell); x1 = (int)Math.Floor(mx.x / Cell);
            z0 = (int)Math.Floor(mn.z / Cell); z1 = (int)Math.Floor(mx.z / Cell);
            return true;
        }

        static List<Collider> Candidates(Bounds area)
        {
            BuildGrid();
            var res = new List<Collider>(s_Dynamic);
            res.AddRange(s_Big);
            if (!Cells(area, out int x0, out int z0, out int x1, out int z1) || (long)(x1 - x0 + 1) * (z1 - z0 + 1) > 4096)
            {
                foreach (var l in s_Grid.Values) res.AddRange(l);
                return res;
            }
            int stamp = ++s_Stamp;
            for (int x = x0; x <= x1; x++)
                for (int z = z0; z <= z1; z++)
                    if (s_Grid.TryGetValue(((long)x << 32) ^ (uint)z, out var l))
                        foreach (var c in l) if (c.m_Stamp != stamp) { c.m_Stamp = stamp; res.Add(c); }
            return res;
        }

        static List<RaycastHit> CastAll(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction q, Rigidbody exclude = null)
        {
            var res = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-12f) return res;
            Vector3 dir = direction.normalized;
            var ray = new Ray(origin, dir);
            float grow = radius > 0 ? radius * 2f + 0.01f : 0.01f;
            var area = new Bounds(origin, Vector3.zero);
            area.Encapsulate(origin + dir * Math.Min(maxDistance, 1e6f));
            area.Expand(grow);
            foreach (var c in Candidates(area))
            {
                if (c.m_Destroyed || c.m_GameObject == null || (layerMask & (1 << c.m_GameObject.layer)) == 0) continue;
                if (exclude != null && exclude.m_Colliders.Contains(c)) continue;
                Bounds fb = c.FastBounds;
                fb.Expand(grow);
                if (!fb.IntersectRay(ray, out float near) || near > maxDistance) continue;
                if (!Accept(c, layerMask, q)) continue;
                if (!c.Cast(origin, dir, radius, out float d, out Vector3 p, out Vector3 n) || d > maxDistance) continue;
                res.Add(new RaycastHit { m_Collider = c, point = p, normal = n, distance = d });
            }
            res.Sort((a, b) => a.distance.CompareTo(b.distance));
            return res;
        }

        static bool First(List<RaycastHit> l, out RaycastHit hit) { hit = l.Count > 0 ? l[0] : default; return l.Count > 0; }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => CastAll(origin, direction, 0, maxDistance, layerMask, queryTriggerInteraction).Count > 0;
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(CastAll(origin, direction, 0, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => CastAll(origin, direction, 0, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(start, end - start, (end - start).magnitude, layerMask, queryTriggerInteraction);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, queryTriggerInteraction);
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(CastAll(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        public static bool SphereCast(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => CastAll(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction).Count > 0;
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => CastAll(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        /// <summary>
        /// Non-sphere shapes are tested through ClosestPoint on their local box, so capsules and
        /// concave meshes count as boxes. Unity tests their true geometry.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var l = new List<Collider>();
            foreach (var c in Candidates(new Bounds(position, Vector3.one * radius * 2f)))
                if (Accept(c, layerMask, queryTriggerInteraction) && c.FastBounds.SqrDistance(position) <= radius * radius && (c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius) l.Add(c);
            return l.ToArray();
        }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;
        /// <summary>
        /// The orientation is ignored here. Each collider's world bounds box is tested against an
        /// axis-aligned query box, so rotated or rounded shapes can report overlaps that Unity,
        /// which uses the oriented box and exact shapes, would not.
        /// </summary>
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var b = new Bounds(center, halfExtents * 2f);
            var l = new List<Collider>();
            foreach (var c in Candidates(b)) if (Accept(c, layerMask, queryTriggerInteraction) && c.bounds.Intersects(b)) l.Add(c);
            return l.ToArray();
        }

        // ---- simulation ----
        public static void Simulate(float step)
        {
            s_Step++;
            foreach (var rb in s_Bodies.ToArray())
                if (!rb.m_Destroyed && !rb.m_GameObject.m_IsPrefab && rb.m_GameObject.activeInHierarchy) rb.Integrate(step);
            Contacts();
        }

        const float RayMargin = 0.5f;

        // Casts the wheel's suspension ray (from above the wheel top, so a fast fall cannot skip the ground); returns the distance from the top.
        static bool GroundRay(WheelCollider w, Rigidbody rb, out RaycastHit hit, out float fromTop, float margin = RayMargin)
        {
            Vector3 up = w.transform.up;
            float len = w.radius + w.suspensionDistance;
            var hits = CastAll(w.Top + up * margin, -up, 0, len + margin, AllLayers, QueryTriggerInteraction.Ignore, rb);
            fromTop = 0;
            if (!First(hits, out hit)) return false;
            fromTop = hit.distance - margin;
            return true;
        }

        static float Wheelbase(Rigidbody rb)
        {
            float mn = float.MaxValue, mx = float.MinValue;
            foreach (var w in rb.m_Wheels) { float z = rb.transform.InverseTransformPoint(w.Top).z; mn = Math.Min(mn, z); mx = Math.Max(mx, z); }
            return mx - mn > 0.5f ? mx - mn : 2.5f;
        }

        // Plain wheel model: grounded wheels push along their heading, brake against the motion, hold the sideways motion and turn the body.
        internal static void WheelsBeforeMove(Rigidbody rb, float dt)
        {
            rb.Refresh();
            var wheels = rb.m_Wheels;
            if (wheels.Count == 0) return;
            var t = rb.transform;
            Vector3 up = t.up;
            int n = 0;
            foreach (var w in wheels) if (w.Active) n++;
            if (n == 0) return;
            float load = rb.mass * gravity.magnitude / n, share = rb.mass / n;
            Vector3 v0 = rb.m_Velocity, dv = Vector3.zero;
            float speed = v0.magnitude, steerSum = 0; int steerN = 0, grounded = 0;
            foreach (var w in wheels)
            {
                if (!w.Active) continue;
                w.sprungMass = share;
                float r = Math.Max(0.01f, w.radius);
                if (!GroundRay(w, rb, out var hit, out float fromTop) || fromTop > w.radius + w.suspensionDistance)
                {
                    w.m_Grounded = false; w.m_Hit = default;
                    float torque = w.motorTorque - Math.Sign(w.rpm) * w.brakeTorque;
                    float inertia = Math.Max(0.1f, 0.5f * w.mass * r * r);
                    w.rpm = Mathf.Clamp((w.rpm + torque / inertia * dt * 60f / (2f * Mathf.PI)) * (1f - Mathf.Clamp01(w.wheelDampingRate * dt)), -3000f, 3000f);
                    w.m_SpinAngle = (w.m_SpinAngle + w.rpm * 6f * dt) % 360f;
                    continue;
                }
                grounded++;
                Vector3 nrm = hit.normal;
                Vector3 fwd = Vector3.ProjectOnPlane(t.rotation * (Quaternion.Euler(0, w.steerAngle, 0) * Vector3.forward), nrm).normalized;
                Vector3 side = Vector3.Cross(nrm, fwd).normalized;
                Vector3 bodySide = Vector3.Cross(nrm, Vector3.ProjectOnPlane(t.forward, nrm)).normalized;
                Vector3 pv = rb.GetPointVelocity(w.Top);
                float vf = Vector3.Dot(pv, fwd), vs = Vector3.Dot(v0, bodySide);
                var ff = w.forwardFriction; var sf = w.sidewaysFriction;
                // Only stiffness and extremumValue of each friction curve are read, as a flat grip
                // limit scaled by the wheel's load. The slip points are ignored, whereas Unity's
                // curve changes grip with slip.
                float limit = Math.Max(0f, ff.stiffness * (ff.extremumValue > 0 ? ff.extremumValue : 1f)) * load;
                float drive = w.motorTorque / r, brake = Math.Abs(w.brakeTorque) / r;
                float driveApplied = Mathf.Clamp(drive, -limit, limit);
                float slipF = drive != 0 ? (Math.Abs(drive) - Math.Abs(driveApplied)) / Math.Abs(drive) * Math.Sign(drive) : 0f;
                float brakeApplied = Math.Min(brake, limit);
                if (brake > 0 && Math.Abs(vf) > 0.1f && brake > limit) slipF -= (brake - limit) / brake * Math.Sign(vf);
                float stop = Math.Abs(vf) * share / dt;
                float brakeForce = -Math.Sign(vf) * Math.Min(brakeApplied, stop);
                dv += fwd * ((driveApplied + brakeForce) / rb.mass * dt);
                float grip = Mathf.Clamp01(sf.stiffness * (sf.extremumValue > 0 ? sf.extremumValue : 1f)) * 0.8f;
                dv -= bodySide * (vs * grip / n);
                float slipS = speed > 0.5f ? Mathf.Clamp(vs / speed, -1f, 1f) : 0f;
                slipF = Mathf.Clamp(slipF, -1f, 1f);
                w.rpm = (vf + slipF * Math.Max(Math.Abs(vf), 5f)) / (2f * Mathf.PI * r) * 60f;
                w.m_SpinAngle = (w.m_SpinAngle + w.rpm * 6f * dt) % 360f;
                w.m_Grounded = true;
                w.m_Drop = fromTop - w.radius;
                // The force stored here is each wheel's equal share of the body's weight, not the
                // suspension force that Unity reports.
                w.m_Hit = new WheelHit { collider = hit.collider, point = hit.point, normal = nrm, forwardDir = fwd, sidewaysDir = side, force = load, forwardSlip = slipF, sidewaysSlip = slipS };
                if (Math.Abs(w.steerAngle) > 0.01f) { steerSum += w.steerAngle; steerN++; }
            }
            if (grounded == 0) return;
            rb.m_Velocity += dv;
            Vector3 vel = rb.m_Velocity;
            float fwdSpeed = Vector3.Dot(vel, t.forward);
            // Yaw is steered toward a bicycle-model rate instead of coming from tyre side forces
            // as in Unity. For example, 10 m/s forward with a 30° mean steer and a 2.5 wheelbase
            // gives 10 × 0.577 / 2.5 ≈ 2.31 rad/s.
            float yawTarget = steerN > 0 ? fwdSpeed * (float)Math.Tan(steerSum / steerN * Mathf.Deg2Rad) / Wheelbase(rb) : 0f;
            Vector3 w0 = rb.m_AngularVelocity;
            float yaw = Vector3.Dot(w0, up);
            float k = 0.8f * grounded / n;
            Vector3 other = w0 - up * yaw;
            if (grounded >= 3) other = Vector3.zero;
            rb.m_AngularVelocity = other + up * Mathf.Lerp(yaw, yawTarget, k);
        }

        // Keeps a body whose wheels stand on something from sinking into it, and lays it along the ground.
        internal static void WheelsAfterMove(Rigidbody rb, float dt)
        {
            var wheels = rb.m_Wheels;
            if (wheels.Count == 0) return;
            var t = rb.transform;
            Vector3 up = t.up, nSum = Vector3.zero;
            float lift = 0; int g = 0;
            float margin = Math.Max(RayMargin, Math.Abs(Vector3.Dot(rb.m_Velocity, up)) * dt * 2f);
            foreach (var w in wheels)
            {
                if (!w.Active) continue;
                if (!GroundRay(w, rb, out var hit, out float fromTop, margin) || fromTop > w.radius + w.suspensionDistance) { w.m_Grounded = false; continue; }
                float rest = w.radius + w.RestOffset;
                lift += rest - fromTop;
                nSum += hit.normal;
                g++;
                w.m_Grounded = true;
                w.m_Drop = Mathf.Clamp(fromTop - w.radius, 0, w.suspensionDistance);
                var h = w.m_Hit; h.point = hit.point; h.normal = hit.normal; h.collider = hit.collider; w.m_Hit = h;
            }
            if (g == 0) return;
            lift /= g;
            if (lift > 0)
            {
                t.position += up * lift;
                float vn = Vector3.Dot(rb.m_Velocity, up);
                if (vn < 0) rb.m_Velocity -= up * vn;
            }
            if (g >= 2)
            {
                Vector3 target = nSum.normalized;
                Quaternion q = Quaternion.FromToRotation(up, target);
                t.rotation = Quaternion.Slerp(Quaternion.identity, q, 0.3f) * t.rotation;
            }
        }

        // ---- trigger and collision messages ----
        static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider sa && b is SphereCollider sb)
            {
                float r = sa.WorldRadius + sb.WorldRadius;
                return (sa.WorldCenter - sb.WorldCenter).sqrMagnitude <= r * r;
            }
            if (a is SphereCollider s1) return (b.ClosestPoint(s1.WorldCenter) - s1.WorldCenter).sqrMagnitude <= s1.WorldRadius * s1.WorldRadius;
            if (b is SphereCollider s2) return (a.ClosestPoint(s2.WorldCenter) - s2.WorldCenter).sqrMagnitude <= s2.WorldRadius * s2.WorldRadius;
            if (a is BoxCollider && b is BoxCollider) return BoxBox(a, b);
            // Pairs that are neither a sphere with anything nor a box with a box count as touching
            // once their bounds boxes meet. Unity tests the exact shapes.
            return true;
        }

        static bool BoxBox(Collider a, Collider b)
        {
            Vector3[] ax = Axes(a.transform), bx = Axes(b.transform);
            Vector3 ca = a.transform.TransformPoint(a.LocalCenter), cb = b.transform.TransformPoint(b.LocalCenter);
            Vector3 ha = Vector3.Scale(a.LocalSize * 0.5f, Abs(a.transform.lossyScale)), hb = Vector3.Scale(b.LocalSize * 0.5f, Abs(b.transform.lossyScale));
            Vector3 d = cb - ca;
            var axes = new List<Vector3>(15);
            axes.AddRange(ax); axes.AddRange(bx);
            foreach (var u in ax) foreach (var v in bx) { var c = Vector3.Cross(u, v); if (c.sqrMagnitude > 1e-8f) axes.Add(c.normalized); }
            foreach (var L in axes)
            {
                float ra = 0, rbb = 0;
                for (int i = 0; i < 3; i++) { ra += ha[i] * Math.Abs(Vector3.Dot(ax[i], L)); rbb += hb[i] * Math.Abs(Vector3.Dot(bx[i], L)); }
                if (Math.Abs(Vector3.Dot(d, L)) > ra + rbb) return false;
            }
            return true;
        }
        static Vector3[] Axes(Transform t) => new[] { t.right, t.up, t.forward };
        static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));

        static void Contacts()
        {
            var now = new Dictionary<(Collider, Collider), bool>();
            BuildGrid();
            foreach (var a in s_Dynamic.ToArray())
            {
                var ra = a.Rb;
                if (!a.Active || ra == null || !ra.detectCollisions) continue;
                Bounds ba = a.bounds;
                foreach (var b in Candidates(ba))
                {
                    if (b == a || !b.Active) continue;
                    var rbb = b.Rb;
                    if (rbb == ra || !ba.Intersects(b.FastBounds)) continue;
                    var key = Key(a, b);
                    if (now.ContainsKey(key) || s_Ignored.Contains(key)) continue;
                    if (s_LayerIgnore[a.m_GameObject.layer, b.m_GameObject.layer]) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    // A wheel collider touches triggers only; its contact with the ground is the wheel model's.
                    if (!trigger && (a is WheelCollider || b is WheelCollider)) continue;
                    if (!trigger && ra.isKinematic && (rbb == null || rbb.isKinematic)) continue;
                    if (!Overlap(a, b)) continue;
                    now[key] = trigger;
                }
            }
            var old = s_Pairs;
            s_Pairs = now;
            foreach (var kv in now)
            {
                bool stay = old.ContainsKey(kv.Key);
                if (kv.Value) Trigger(kv.Key, stay ? "OnTriggerStay" : "OnTriggerEnter");
                else Collide(kv.Key, stay ? "OnCollisionStay" : "OnCollisionEnter");
            }
            foreach (var kv in old)
            {
                if (now.ContainsKey(kv.Key) || !kv.Key.Item1.Active || !kv.Key.Item2.Active) continue;
                if (kv.Value) Trigger(kv.Key, "OnTriggerExit"); else Collide(kv.Key, "OnCollisionExit");
            }
        }

        static void SendTo(Collider self, string msg, object arg)
        {
            var go = self.m_GameObject;
            Deliver(go, msg, arg);
            var rb = self.attachedRigidbody;
            if (rb != null && rb.m_GameObject != go) Deliver(rb.m_GameObject, msg, arg);
        }

        static void Deliver(GameObject go, string msg, object arg)
        {
            if (go.m_Destroyed || !go.activeInHierarchy) return;
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed && Messages.Has(mb, msg)) Messages.Send(mb, msg, arg);
        }

        static void Trigger((Collider, Collider) p, string msg)
        {
            SendTo(p.Item1, msg, p.Item2);
            if (p.Item1.Active && p.Item2.Active) SendTo(p.Item2, msg, p.Item1);
        }

        static void Collide((Collider a, Collider b) p, string msg)
        {
            SendTo(p.a, msg, Make(p.a, p.b));
            if (p.a.Active && p.b.Active) SendTo(p.b, msg, Make(p.b, p.a));
        }

        static Collision Make(Collider self, Collider other)
        {
            Vector3 sc = self.bounds.center;
            Vector3 point = other.ClosestPoint(sc);
            Vector3 n = sc - point;
            n = n.sqrMagnitude > 1e-8f ? n.normalized : Vector3.up;
            var rs = self.attachedRigidbody; var ro = other.attachedRigidbody;
            Vector3 rv = (ro != null ? ro.m_Velocity : Vector3.zero) - (rs != null ? rs.m_Velocity : Vector3.zero);
            // The impulse on this side of a plain inelastic hit: the speed at which the two close
            // along the normal times their reduced mass (a static or kinematic side does not move).
            float ms = rs != null && !rs.isKinematic ? rs.mass : 0f, mo = ro != null && !ro.isKinematic ? ro.mass : 0f;
            float reduced = ms > 0f && mo > 0f ? ms * mo / (ms + mo) : ms + mo;
            // Each pair gets one contact point, at the other collider's closest point to this
            // collider's bounds centre, and its separation stays 0. Unity reports every point of
            // the contact manifold with its real separation.
            return new Collision
            {
                m_Collider = other,
                m_RelativeVelocity = -rv,
                m_Impulse = n * (Math.Max(0f, Vector3.Dot(rv, n)) * reduced),
                m_Contacts = new[] { new ContactPoint { m_Point = point, m_Normal = n, m_This = self, m_Other = other } }
            };
        }
    }
}
