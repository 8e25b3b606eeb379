// Stand-in for Unity's Camera and physics (UnityEngine): a true perspective projection (each of
// WorldToScreenPoint, ScreenToWorldPoint and ScreenPointToRay undoes the other) and rays cast against
// the scene's active SphereColliders. No renderer.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        /// <summary>The first active camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera"); }
        }

        private float HalfHeight(float depth) { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depth; }
        private float Aspect { get { return (float)Screen.width / Screen.height; } }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.worldToLocalMatrix.MultiplyPoint3x4(p);
            float h = HalfHeight(c.z);
            return new Vector3((c.x / (h * Aspect) + 1) * Screen.width / 2, (c.y / h + 1) * Screen.height / 2, c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float h = HalfHeight(s.z);
            return transform.TransformPoint(new Vector3((2 * s.x / Screen.width - 1) * h * Aspect, (2 * s.y / Screen.height - 1) * h, s.z));
        }

        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 origin = transform.position;
            return new Ray(origin, ScreenToWorldPoint(new Vector3(s.x, s.y, 1)) - origin);
        }
    }

    public class SphereCollider : Component
    {
        public float radius = 0.5f;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        /// <summary>The nearest active sphere on the mask's layers that the ray enters (or leaves, from inside).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (SphereCollider s in Object.FindObjectsOfType<SphereCollider>())
            {
                if ((layerMask & (1 << s.gameObject.layer)) == 0) continue;
                // The sphere is the object's position with the plain radius; Unity also applies
                // the collider's center and the object's scale.
                Vector3 oc = ray.origin - s.transform.position;
                float b = Vector3.Dot(oc, ray.direction);
                float disc = b * b - (Vector3.Dot(oc, oc) - s.radius * s.radius);
                if (disc < 0) continue;
                float root = (float)System.Math.Sqrt(disc);
                // From inside a sphere, this stub hits where the ray leaves it; Unity reports no
                // hit on a collider that the ray starts inside.
                float t = -b - root >= 0 ? -b - root : -b + root;
                if (t < 0 || t > maxDistance || found && t >= hitInfo.distance) continue;
                found = true;
                hitInfo.distance = t;
                hitInfo.point = ray.origin + ray.direction * t;
                hitInfo.transform = s.transform;
            }
            return found;
        }
    }
}
