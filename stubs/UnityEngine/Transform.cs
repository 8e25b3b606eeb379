// Stand-in for Unity's Transform (UnityEngine): a hierarchy of local position, rotation and scale,
// world values worked out through it as in Unity (setting the parent keeps the world pose).
using System.Collections.Generic;
using N = System.Numerics;

namespace UnityEngine
{
    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                // Only world position and rotation are kept here; localScale stays as it was,
                // whereas Unity's parent setter also adjusts the local scale to keep the world
                // scale.
                Vector3 p = position;
                Quaternion r = rotation;
                Attach(value);
                position = p;
                rotation = r;
            }
        }

        /// <summary>Puts this under <paramref name="newParent"/> keeping the local values.</summary>
        internal void Attach(Transform newParent)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
        }

        private N.Matrix4x4 LocalToWorld
        {
            get
            {
                N.Matrix4x4 m = N.Matrix4x4.CreateScale(localScale) * N.Matrix4x4.CreateFromQuaternion(localRotation.value) * N.Matrix4x4.CreateTranslation(localPosition);
                return parentTransform == null ? m : m * parentTransform.LocalToWorld;
            }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get
            {
                N.Matrix4x4 inverse;
                N.Matrix4x4.Invert(LocalToWorld, out inverse);
                return new Matrix4x4(inverse);
            }
        }

        internal Vector3 TransformPoint(Vector3 p) { return N.Vector3.Transform(p, LocalToWorld); }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }

        public Transform FindChild(string childName) { return children.Find(c => c.gameObject.name == childName); }
    }
}
