// Stand-in for the Unity engine (UnityEngine): not the engine; only what this project's scripts call, so they can run without it.
// Transform: position, rotation and scale, kept relative to the parent.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>
    /// Keeps local position, rotation and scale; the world values compose them up the parents
    /// (world point = parent's world of (localPosition + localRotation * (localScale * point))).
    /// The world scale is the product of the local scales, exact while rotations are about z or
    /// scales are uniform, which covers this game.
    /// </summary>
    public class Transform : Component {
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;
        [NonSerialized] Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition {
            get { return localPos; }
            set { localPos = value; }
        }

        internal Quaternion localRotation {
            get { return localRot; }
            set { localRot = value; }
        }

        public Vector3 localScale {
            get { return localScl; }
            set { localScl = value; }
        }

        public Vector3 position {
            get { return parentTransform is null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = parentTransform is null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation {
            get { return parentTransform is null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform is null ? value : parentTransform.rotation.inverse * value; }
        }

        public Vector3 eulerAngles {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        internal Vector3 lossyScale {
            get { return parentTransform is null ? localScl : Multiply(parentTransform.lossyScale, localScl); }
        }

        /// <summary>
        /// Setting the parent keeps the world position, rotation and scale.
        /// </summary>
        public Transform parent {
            get { return parentTransform; }
            set {
                Vector3 pos = position, scale = lossyScale;
                Quaternion rot = rotation;
                SetParentKeepLocal(value);
                position = pos;
                rotation = rot;
                localScl = value is null ? scale : Divide(scale, value.lossyScale);
            }
        }

        internal void SetParentKeepLocal(Transform value) {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }

        public Transform GetChild(int index) { return children[index]; }

        internal Vector3 TransformPoint(Vector3 point) {
            Vector3 p = localPos + localRot * Multiply(localScl, point);
            return parentTransform is null ? p : parentTransform.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point) {
            Vector3 p = parentTransform is null ? point : parentTransform.InverseTransformPoint(point);
            return Divide(localRot.inverse * (p - localPos), localScl);
        }

        static Vector3 Multiply(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        // A zero scale component maps to 0 rather than to infinity.
        static Vector3 Divide(Vector3 a, Vector3 b) {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }
    }
}
