// Stand-in for the Unity engine (not Unity itself): a small physics step. Rigidbodies move under gravity;
// a rigidbody's sphere collides with boxes (axis-aligned: rotation is ignored) and spheres, is pushed out,
// bounces with the materials' bounciness and sends OnCollisionEnter to both sides. MeshCollider takes
// part in nothing. Raycasts test the same shapes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public partial class Rigidbody : Component
    {
        public Vector3 velocity;
        /// <summary>
        /// In this stub Step never reads angularVelocity, so bodies never turn. Unity's physics
        /// rotates a body by its angular velocity.
        /// </summary>
        public Vector3 angularVelocity;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;
    }

    public partial class Collider : Component
    {
        public bool enabled = true;
        PhysicMaterial m_material;

        public PhysicMaterial material
        {
            get { return m_material ?? (m_material = new PhysicMaterial()); }
            set { m_material = value; }
        }

        internal virtual bool Solid { get { return true; } }
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override void OnAdded()
        {
            MeshFilter mesh = GetComponent<MeshFilter>();
            if (mesh != null) size = mesh.size;
        }

        internal void WorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.TransformPoint(center);
            Vector3 s = Vector3.Scale(transform.lossyScale, size) * 0.5f;
            s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            min = c - s;
            max = c + s;
        }
    }

    public partial class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal override void OnAdded()
        {
            MeshFilter mesh = GetComponent<MeshFilter>();
            if (mesh != null) radius = Math.Max(mesh.size.x, Math.Max(mesh.size.y, mesh.size.z)) * 0.5f;
        }

        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        internal float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
        }
    }

    public partial class MeshCollider : Collider
    {
        /// <summary>
        /// With Solid false, mesh colliders are skipped by both the physics step and raycasts in
        /// this stub. In Unity they collide and can be hit.
        /// </summary>
        internal override bool Solid { get { return false; } }
    }

    public partial class Collision
    {
        public Collider collider { get; internal set; }
    }

    public partial struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
    }

    public static partial class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        static HashSet<(Collider, Collider)> s_contacts = new HashSet<(Collider, Collider)>();

        static List<Collider> LiveColliders()
        {
            return Engine.SceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.m_components.OfType<Collider>())
                .Where(c => !c.m_destroyed && c.enabled && c.Solid).ToList();
        }

        static float Combine(float a, float b) { return (a + b) * 0.5f; }

        static Vector3 Freeze(Vector3 v, RigidbodyConstraints c)
        {
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            return v;
        }

        internal static void Step(float dt)
        {
            List<Collider> colliders = LiveColliders();
            var touching = new HashSet<(Collider, Collider)>();
            var bodies = Engine.SceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.m_components.OfType<Rigidbody>()).Where(b => !b.m_destroyed).ToList();
            foreach (Rigidbody body in bodies)
            {
                if (body.useGravity) body.velocity += gravity * dt;
                body.velocity = Freeze(body.velocity, body.constraints);
                // Sub-steps of at most half the ball's radius, so a fast ball meets a thin box at its face.
                var spheres = body.GetComponents<SphereCollider>().Where(c => colliders.Contains(c)).ToList();
                float reach = spheres.Count == 0 ? float.PositiveInfinity : spheres.Min(c => c.WorldRadius) * 0.5f;
                int steps = Math.Max(1, Math.Min(100, (int)Math.Ceiling((body.velocity * dt).magnitude / reach)));
                for (int step = 0; step < steps; step++)
                {
                    body.transform.position += body.velocity * (dt / steps);
                    foreach (SphereCollider sphere in spheres)
                        foreach (Collider other in colliders)
                            if (other.gameObject != body.gameObject) Contact(body, sphere, other, touching);
                }
            }
            s_contacts = touching;
        }

        static void Contact(Rigidbody body, SphereCollider sphere, Collider other, HashSet<(Collider, Collider)> touching)
        {
            if (!Overlap(sphere, other, out Vector3 normal, out float depth)) return;
            var pair = (sphere, other);
            bool entered = !s_contacts.Contains(pair) && !touching.Contains(pair);
            touching.Add(pair);
            body.transform.position += Freeze(normal * depth, body.constraints);
            float vn = Vector3.Dot(body.velocity, normal);
            if (vn < 0)
            {
                float bounce = Combine(sphere.material.bounciness, other.material.bounciness);
                if (-vn < 0.5f) bounce = 0;
                Vector3 tangent = body.velocity - normal * vn;
                float friction = Combine(sphere.material.dynamicFriction, other.material.dynamicFriction) * -vn;
                float tm = tangent.magnitude;
                tangent = tm <= friction ? Vector3.zero : tangent * ((tm - friction) / tm);
                body.velocity = Freeze(tangent - normal * vn * bounce, body.constraints);
            }
            // Only OnCollisionEnter is sent in this stub. Unity also sends OnCollisionStay while a
            // contact lasts and OnCollisionExit when it ends.
            if (entered) SendBoth("OnCollisionEnter", sphere, other, new Collision { collider = other }, new Collision { collider = sphere });
        }

        static void SendBoth(string message, Collider a, Collider b, object toA, object toB)
        {
            foreach (MonoBehaviour mb in a.gameObject.GetComponents<MonoBehaviour>()) if (mb.isActiveAndEnabled) Engine.CallMessage(mb, message, toA, false);
            foreach (MonoBehaviour mb in b.gameObject.GetComponents<MonoBehaviour>()) if (mb.isActiveAndEnabled) Engine.CallMessage(mb, message, toB, false);
        }

        /// <summary>Sphere against a box or sphere: the normal points from the other shape to the sphere.</summary>
        static bool Overlap(SphereCollider s, Collider other, out Vector3 normal, out float depth)
        {
            Vector3 c = s.WorldCenter;
            float r = s.WorldRadius;
            normal = Vector3.up;
            depth = 0;
            if (other is SphereCollider o)
            {
                Vector3 d = c - o.WorldCenter;
                float dist = d.magnitude, sum = r + o.WorldRadius;
                if (dist >= sum) return false;
                normal = dist > 1e-6f ? d / dist : Vector3.up;
                depth = sum - dist;
                return true;
            }
            if (other is BoxCollider box)
            {
                box.WorldBox(out Vector3 min, out Vector3 max);
                Vector3 closest = Vector3.Max(min, Vector3.Min(max, c));
                Vector3 d = c - closest;
                float dist = d.magnitude;
                if (dist >= r) return false;
                if (dist > 1e-6f)
                {
                    normal = d / dist;
                    depth = r - dist;
                    return true;
                }
                // The centre is inside the box: leave through the nearest face.
                float[] gaps = { c.x - min.x, max.x - c.x, c.y - min.y, max.y - c.y, c.z - min.z, max.z - c.z };
                int i = Array.IndexOf(gaps, gaps.Min());
                Vector3[] normals = { Vector3.left, Vector3.right, Vector3.down, Vector3.up, Vector3.back, Vector3.forward };
                normal = normals[i];
                depth = gaps[i] + r;
                return true;
            }
            return false;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in LiveColliders())
            {
                if (!RayHit(c, origin, dir, out float t, out Vector3 n) || t > best) continue;
                best = t;
                found = true;
                hitInfo = new RaycastHit { collider = c, distance = t, normal = n };
            }
            return found;
        }

        /// <summary>Ray against one shape; a ray that starts inside a shape does not hit it.</summary>
        static bool RayHit(Collider c, Vector3 o, Vector3 d, out float t, out Vector3 normal)
        {
            t = 0;
            normal = Vector3.up;
            if (c is SphereCollider s)
            {
                Vector3 m = o - s.WorldCenter;
                float r = s.WorldRadius, b = Vector3.Dot(m, d), cc = m.sqrMagnitude - r * r;
                if (cc <= 0) return false;
                float disc = b * b - cc;
                if (b > 0 || disc < 0) return false;
                t = -b - (float)Math.Sqrt(disc);
                normal = (o + d * t - s.WorldCenter).normalized;
                return true;
            }
            if (c is BoxCollider box)
            {
                box.WorldBox(out Vector3 min, out Vector3 max);
                float tmin = 0, tmax = float.PositiveInfinity;
                int axis = -1;
                for (int i = 0; i < 3; i++)
                {
                    if (Math.Abs(d[i]) < 1e-9f)
                    {
                        if (o[i] < min[i] || o[i] > max[i]) return false;
                        continue;
                    }
                    float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                    if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                    if (t1 > tmin) { tmin = t1; axis = i; }
                    tmax = Math.Min(tmax, t2);
                    if (tmin > tmax) return false;
                }
                if (axis < 0) return false;
                t = tmin;
                normal = Vector3.zero;
                normal[axis] = d[axis] > 0 ? -1 : 1;
                return true;
            }
            return false;
        }
    }
}
