// Stand-in of the Unity engine (UnityEngine.Collider and its kinds, CharacterController, Rigidbody, Joint, Physics): shapes kept, no simulation; rays hit nothing.
namespace UnityEngine
{
    public enum CollisionFlags { None = 0, Sides = 1, CollidedSides = 1, Above = 2, CollidedAbove = 2, Below = 4, CollidedBelow = 4 }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        /// <summary>The world-space box around the collider.</summary>
        public Bounds bounds { get { return WorldBounds(); } }

        /// <summary>The point of the bounds' box nearest to position.</summary>
        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Bounds b = bounds;
            Vector3 lo = b.min, hi = b.max;
            return new Vector3(Mathf.Clamp(position.x, lo.x, hi.x), Mathf.Clamp(position.y, lo.y, hi.y), Mathf.Clamp(position.z, lo.z, hi.z));
        }

        /// <summary>
        /// Sphere, capsule and character colliders keep these two defaults, so their bounds are a
        /// zero-size box at the transform's position and rays never hit them. In Unity, their
        /// bounds enclose their radius and height, and rays hit their shapes.
        /// </summary>
        internal virtual Bounds WorldBounds()
        {
            return new Bounds(transform.position, Vector3.zero);
        }

        /// <summary>A ray against this collider's own shape alone (the box's; other shapes are not hit).</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            float enter;
            if (!m_Enabled || !HitShape(ray, out enter) || enter > distance) return false;
            hitInfo.point = ray.origin + ray.direction * enter;
            hitInfo.distance = enter;
            hitInfo.collider = this;
            return true;
        }

        internal virtual bool HitShape(Ray ray, out float enter)
        {
            enter = 0f;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Bounds WorldBounds()
        {
            Transform t = transform;
            Vector3 half = size * 0.5f;
            Bounds b = new Bounds(t.TransformPoint(center - half), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) != 0 ? half.x : -half.x, (i & 2) != 0 ? half.y : -half.y, (i & 4) != 0 ? half.z : -half.z);
                b.Encapsulate(t.TransformPoint(center + corner));
            }
            return b;
        }

        /// <summary>The slab test in the box's own space.</summary>
        internal override bool HitShape(Ray ray, out float enter)
        {
            Transform t = transform;
            Vector3 o = t.InverseTransformPoint(ray.origin) - center;
            Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - center - o;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float half = size[axis] * 0.5f;
                if (Mathf.Abs(d[axis]) < 1e-8f)
                {
                    if (o[axis] < -half || o[axis] > half) { enter = 0f; return false; }
                    continue;
                }
                float t1 = (-half - o[axis]) / d[axis], t2 = (half - o[axis]) / d[axis];
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                near = Mathf.Max(near, t1);
                far = Mathf.Min(far, t2);
            }
            enter = Mathf.Max(near, 0f);
            return near <= far && far >= 0f;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
    }

    /// <summary>Moves its transform; the one thing it meets is the ground, the plane y = 0, which it does not go below.</summary>
    public class CharacterController : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public float slopeLimit = 45f;
        public float stepOffset = 0.3f;

        public CollisionFlags Move(Vector3 motion)
        {
            Transform t = transform;
            Vector3 p = t.position + motion;
            CollisionFlags flags = CollisionFlags.None;
            if (motion.y < 0f && p.y < 0f)
            {
                p.y = 0f;
                flags = CollisionFlags.CollidedBelow;
            }
            t.position = p;
            return flags;
        }
    }

    public class Rigidbody : Component
    {
    }

    public class Joint : Component
    {
    }

    public static class Physics
    {
        /// <summary>There is no physics world: the ray hits nothing.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }
}
