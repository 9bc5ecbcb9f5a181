// Part of the stand-in for the Unity engine: Transform and RectTransform (hierarchy and positions).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { internal get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        // World position is the sum of the ancestors' local positions (the canvas is at scale 1, unrotated).
        public Vector3 position
        {
            get => parentT is null ? localPosition : parentT.position + localPosition;
            internal set => localPosition = parentT is null ? value : value - parentT.position;
        }

        // Rotation is kept local only: no object of the game rotates a parent.
        internal Quaternion rotation { get => localRotation; set => localRotation = value; }

        public Transform parent => parentT;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        internal List<Transform> Siblings => parentT is not null ? parentT.children : go.isPrefab ? null : Engine.roots;
        internal int GetSiblingIndex() => Siblings?.FindIndex(t => ReferenceEquals(t, this)) ?? 0;

        // Relative path of direct-child names, inactive children included.
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                var next = (Transform)null;
                foreach (var c in t.children) if (c.go.name == part) { next = c; break; }
                if (next is null) return null;
                t = next;
            }
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            var world = position;
            if (!ReferenceEquals(parentT, p))
            {
                Siblings?.RemoveRef(this);
                parentT = p;
                if (p is not null) p.children.Add(this);
                else if (!go.isPrefab) Engine.roots.Add(this);
            }
            // Only the position is carried over here. Unity's SetParent with worldPositionStays
            // also keeps the world rotation and scale by changing the local ones.
            if (worldPositionStays) position = world;
            if (!go.isPrefab) Engine.SyncTree(go);
        }

        public void SetSiblingIndex(int index)
        {
            var list = Siblings;
            if (list is null) return;
            list.RemoveRef(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void DetachChildren()
        {
            foreach (var c in children.ToArray()) c.SetParent(null, true);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            // This reads the plain local position. In Unity, anchoredPosition is measured from the
            // anchors' reference point, so it equals this only when that point is the parent's
            // pivot.
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Vector2 sizeDelta { get; internal set; }
    }
}
