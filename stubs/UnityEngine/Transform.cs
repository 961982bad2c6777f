// Part of the stand-in for the Unity engine: Transform and RectTransform (parents and children; stored values, no layout).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Transform parent { get => _parent; set => SetParent(value); }
        public int childCount => children.Count;

        public void SetParent(Transform parent) => SetParent(parent, true, true);

        /// <summary>
        /// worldPositionStays is ignored, so the local values never change, where Unity would
        /// adjust them to keep the world pose.
        /// </summary>
        internal void SetParent(Transform parent, bool worldPositionStays, bool refresh)
        {
            if (ReferenceEquals(_parent, parent)) return;
            if (_parent != null) Player.Drop(_parent.children, this);
            else Player.Drop(Player.roots, gameObject);
            _parent = parent;
            if (parent != null) parent.children.Add(this);
            else Player.roots.Add(gameObject);
            if (refresh) Player.Refresh(gameObject);
        }

        // Past the last child, blank children are made up to the index.
        public Transform GetChild(int index)
        {
            // Only a negative index throws here; Unity also throws for an index at or past
            // childCount.
            if (index < 0) throw new IndexOutOfRangeException("Transform child out of bounds");
            while (children.Count <= index) NewChild("GameObject");
            return children[index];
        }

        // A missing path is made of blank children.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string n in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
                t = t.children.Find(c => c.name == n) ?? t.NewChild(n);
            return t;
        }

        internal Transform NewChild(string name)
        {
            var g = new GameObject(name, true);
            g.transform.SetParent(this, false, false);
            g.detached = false;
            return g.transform;
        }

        public void Rotate(Vector3 eulers)
        {
            // Adds Euler angles instead of composing rotations, so turns about more than one axis
            // come out differently from Unity's Rotate.
            Vector3 e = localRotation.eulerAngles + eulers;
            localRotation = new Quaternion { eulerAngles = new Vector3(Wrap(e.x), Wrap(e.y), Wrap(e.z)) };
        }

        static float Wrap(float a) => (a % 360 + 360) % 360;

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal virtual void CopyFrom(Transform t)
        {
            localPosition = t.localPosition;
            localScale = t.localScale;
            localRotation = t.localRotation;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get => new Vector2(localPosition.x, localPosition.y); set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            var r = (RectTransform)t;
            sizeDelta = r.sizeDelta; pivot = r.pivot; anchorMin = r.anchorMin; anchorMax = r.anchorMax;
        }
    }
}
