// Stand-in for the Unity engine: Transform, the position, rotation and scale of a GameObject
// and its place in the hierarchy. World values compose the parents' TRS.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentInternal;
        internal readonly List<Transform> childList = new List<Transform>();

        Vector3 myLocalPosition = Vector3.zero;
        Quaternion myLocalRotation = Quaternion.identity;
        Vector3 myLocalScale = Vector3.one;

        internal Transform() { }

        // --- hierarchy ---

        public Transform parent
        {
            get { return parentInternal; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentInternal)) return;
            if (p != null && p.IsChildOf(this))
            {
                Debug.LogError("Cannot make a transform a child of itself or of its own children.");
                return;
            }
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;

            if (parentInternal != null) parentInternal.childList.Remove(this);
            parentInternal = p;
            if (p != null) p.childList.Add(this);
            if (p != null && p.gameObject.isPrefab) markPrefab(this);

            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                myLocalScale = new Vector3(divide(worldScale.x, ps.x), divide(worldScale.y, ps.y), divide(worldScale.z, ps.z));
            }
            bool nowActive = gameObject.activeInHierarchy;
            if (wasActive != nowActive) Engine.activeChanged(gameObject);
        }

        // Parented under a prefab asset: the subtree becomes part of the asset.
        static void markPrefab(Transform t)
        {
            t.gameObject.isPrefab = true;
            foreach (Transform c in t.childList) markPrefab(c);
        }

        static float divide(float a, float b) { return b == 0f ? 0f : a / b; }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentInternal != null) t = t.parentInternal;
                return t;
            }
        }

        public int childCount { get { return childList.Count; } }

        public Transform GetChild(int index) { return childList[index]; }

        public IEnumerator GetEnumerator() { return childList.ToArray().GetEnumerator(); }

        public Transform Find(string n)
        {
            if (n == null) return null;
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in t.childList)
                    if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Transform FindChild(string n) { return Find(n); }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.parentInternal)
                if (ReferenceEquals(t, p)) return true;
            return false;
        }

        public int GetSiblingIndex() { return parentInternal == null ? Engine.rootIndex(this) : parentInternal.childList.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place here because the call returns at once, whereas in
            // Unity it reorders the root objects of the scene.
            if (parentInternal == null) return;
            List<Transform> list = parentInternal.childList;
            list.Remove(this);
            if (index < 0) index = 0;
            if (index > list.Count) index = list.Count;
            list.Insert(index, this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public void DetachChildren()
        {
            foreach (Transform c in childList.ToArray()) c.SetParent(null, true);
        }

        // --- local values ---

        public Vector3 localPosition
        {
            get { return myLocalPosition; }
            set { myLocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return myLocalRotation; }
            set { myLocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return myLocalScale; }
            set { myLocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return myLocalRotation.eulerAngles; }
            set { myLocalRotation = Quaternion.Euler(value); }
        }

        // --- world values ---

        public Vector3 position
        {
            get { return parentInternal == null ? myLocalPosition : parentInternal.TransformPoint(myLocalPosition); }
            set { myLocalPosition = parentInternal == null ? value : parentInternal.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentInternal == null ? myLocalRotation : parentInternal.rotation * myLocalRotation; }
            set { myLocalRotation = parentInternal == null ? value : Quaternion.Inverse(parentInternal.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return parentInternal == null ? myLocalScale : Vector3.Scale(parentInternal.lossyScale, myLocalScale); }
        }

        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        // Local point of this transform to world space.
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = myLocalPosition + myLocalRotation * Vector3.Scale(myLocalScale, p);
            return parentInternal == null ? v : parentInternal.TransformPoint(v);
        }

        // World point to the local space of this transform.
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = parentInternal == null ? p : parentInternal.InverseTransformPoint(p);
            v = Quaternion.Inverse(myLocalRotation) * (v - myLocalPosition);
            return new Vector3(divide(v.x, myLocalScale.x), divide(v.y, myLocalScale.y), divide(v.z, myLocalScale.z));
        }

        public void Translate(Vector3 translation) { position += rotation * translation; }

        public void Rotate(Vector3 eulers) { myLocalRotation = myLocalRotation * Quaternion.Euler(eulers); }
        public void Rotate(Vector3 axis, float angle) { myLocalRotation = myLocalRotation * Quaternion.AngleAxis(angle, axis); }
    }
}
