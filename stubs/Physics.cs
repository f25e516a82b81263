// Stand-in for Unity's physics: plain Rigidbody, collider and joint values, box raycasts, and contacts the host reports.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    /// <summary>Forces change velocity and angular velocity; nothing moves, there is no gravity.</summary>
    public class Rigidbody : Component
    {
        public float mass = 1;
        public float drag;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public float maxAngularVelocity = 7;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        static Vector3 Change(Vector3 force, ForceMode mode, float mass)
        {
            switch (mode)
            {
                case ForceMode.Force: return force * Time.fixedDeltaTime / mass;
                case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
                case ForceMode.Impulse: return force / mass;
                default: return force;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic)
            {
                velocity += Change(force, mode, mass);
            }
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddForce(new Vector3(x, y, z), mode);
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            AddForce(transform.rotation * force, mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic)
            {
                // Unity scales torque by the body's inertia tensor. This stub divides it by mass,
                // as it does for a force, and then clamps the result to maxAngularVelocity.
                angularVelocity += Change(torque, mode, mass);
                if (angularVelocity.magnitude > maxAngularVelocity)
                {
                    angularVelocity = angularVelocity.normalized * maxAngularVelocity;
                }
            }
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            AddTorque(transform.rotation * torque, mode);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            // Only box colliders can be hit here. Unity also raycasts against sphere and mesh
            // colliders.
            return this is BoxCollider box && box.Hit(ray, maxDistance, out hitInfo);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds { get { return Bounds.Around(transform, center, size); } }

        /// <summary>Hits the collider's world-axis box.</summary>
        internal bool Hit(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            // The box used here is the world-axis bounds, so a rotated collider is hit as its
            // enclosing box rather than as Unity's oriented box. A ray that starts inside the box
            // gives a hit at distance 0 with a zero normal, whereas Unity reports no hit for that
            // collider.
            Bounds b = bounds;
            float near = 0, far = maxDistance;
            Vector3 normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
                if (Mathf.Abs(d) < 1E-8f)
                {
                    if (o < lo || o > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2)
                {
                    float s = t1;
                    t1 = t2;
                    t2 = s;
                }
                if (t1 > near)
                {
                    near = t1;
                    normal = Vector3.zero;
                    normal[i] = d > 0 ? -1 : 1;
                }
                far = Mathf.Min(far, t2);
                if (near > far)
                {
                    return false;
                }
            }
            hit = new RaycastHit { point = ray.GetPoint(near), normal = normal, distance = near, collider = this };
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        public override Bounds bounds { get { return Bounds.Around(transform, center, Vector3.one * radius * 2); } }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>Its strength only: nothing falls.</summary>
        public static Vector3 gravity { get; } = new Vector3(0, -9.81f, 0);

        static HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            if (ignore)
            {
                ignored.Add((a, b));
                ignored.Add((b, a));
            }
            else
            {
                ignored.Remove((a, b));
                ignored.Remove((b, a));
            }
        }

        static bool GetIgnoreCollision(Collider a, Collider b)
        {
            return ignored.Contains((a, b));
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            bool any = false;
            foreach (BoxCollider box in Engine.Live<BoxCollider>())
            {
                if (box.enabled && ((1 << box.gameObject.layer) & layerMask) != 0 && box.Hit(ray, maxDistance, out RaycastHit hit) && (!any || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    any = true;
                }
            }
            return any;
        }

        /// <summary>Stand-in only: the host reports that two colliders touch.</summary>
        public static void ReportContact(Collider a, Collider b)
        {
            Report(a, b, "Enter");
        }

        /// <summary>Stand-in only: the host reports that two colliders no longer touch.</summary>
        public static void ReportSeparation(Collider a, Collider b)
        {
            Report(a, b, "Exit");
        }

        static void Report(Collider a, Collider b, string phase)
        {
            // Unity sends contact messages only when at least one of the colliders has a
            // Rigidbody. This stub delivers messages for any pair the host reports.
            if (!a.enabled || !b.enabled || GetIgnoreCollision(a, b))
            {
                return;
            }
            bool trigger = a.isTrigger || b.isTrigger;
            Deliver(a, b, trigger, phase);
            Deliver(b, a, trigger, phase);
        }

        static void Deliver(Collider self, Collider other, bool trigger, string phase)
        {
            object arg = trigger ? (object)other : new Collision { collider = other };
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            if (!self.destroyed && self.gameObject.activeInHierarchy)
            {
                Engine.Send(self.gameObject, message, arg);
                Rigidbody body = self.attachedRigidbody;
                if (body != null && body.gameObject != self.gameObject)
                {
                    Engine.Send(body.gameObject, message, arg);
                }
            }
        }

        internal static void Reset()
        {
            ignored.Clear();
        }
    }

    /// <summary>
    /// Joints only store their settings in this stub. Unlike Unity, they never hold one body to
    /// another.
    /// </summary>
    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor;
        public Vector3 connectedAnchor;
        public bool autoConfigureConnectedAnchor = true;
    }

    public struct JointSpring
    {
        public float spring;
        public float damper;
        public float targetPosition;
    }

    public struct JointLimits
    {
        public float min;
        public float max;
    }

    public class HingeJoint : Joint
    {
        public JointSpring spring;
        public JointLimits limits;
    }

    public class FixedJoint : Joint
    {
    }

    public enum ConfigurableJointMotion
    {
        Locked,
        Limited,
        Free
    }

    public struct SoftJointLimit
    {
        public float limit;
    }

    public struct SoftJointLimitSpring
    {
        public float spring;
        public float damper;
    }

    public class ConfigurableJoint : Joint
    {
        public ConfigurableJointMotion xMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion yMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion zMotion = ConfigurableJointMotion.Free;
        public SoftJointLimit linearLimit;
        public SoftJointLimitSpring linearLimitSpring;
    }
}
