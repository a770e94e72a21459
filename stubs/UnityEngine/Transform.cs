// Stand-in for the Unity engine's Transform and RectTransform: a tree of named objects with local
// and world positions. A world position is the parent's world position plus the parent's world
// scale times the local position; rotation is only stored.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parent_;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition = Vector3.zero;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent => parent_;

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parent_ != null)
                {
                    t = t.parent_;
                }
                return t;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public Vector3 lossyScale => parent_ == null ? localScale : Vector3.Scale(parent_.lossyScale, localScale);

        public Vector3 position
        {
            get { return parent_ == null ? localPosition : parent_.position + Vector3.Scale(parent_.lossyScale, localPosition); }
            set
            {
                if (parent_ == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 scale = parent_.lossyScale;
                Vector3 offset = value - parent_.position;
                localPosition = new Vector3(Divide(offset.x, scale.x), Divide(offset.y, scale.y), Divide(offset.z, scale.z));
            }
        }

        private static float Divide(float a, float b) => b == 0f ? 0f : a / b;

        /// <summary>Keeps the world position and scale, as Unity does by default.</summary>
        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parent_)
            {
                return;
            }
            Vector3 world = position;
            Vector3 worldScale = lossyScale;
            if (parent_ != null)
            {
                parent_.children.Remove(this);
            }
            else
            {
                Engine.RemoveRoot(gameObject);
            }
            parent_ = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            else if (!gameObject.isAsset)
            {
                Engine.AddRoot(gameObject);
            }
            if (worldPositionStays)
            {
                position = world;
                Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            Engine.Refresh(gameObject);
        }

        public void SetAsLastSibling()
        {
            List<Transform> siblings = parent_ != null ? parent_.children : null;
            if (siblings != null)
            {
                siblings.Remove(this);
                siblings.Add(this);
            }
        }

        /// <summary>A descendant by a path of child names such as "A/B"; inactive ones count.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part && !child.destroyed)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        /// <summary>Rotation is not applied, so both spaces move along the world axes.</summary>
        public void Translate(float x, float y, float z, Space relativeTo)
        {
            position = position + new Vector3(x, y, z);
        }

        /// <summary>Names from the root object down to this one, joined by '/'.</summary>
        internal string Path => parent_ == null ? name : parent_.Path + "/" + name;
    }

    /// <summary>A UI transform; the anchored position is the local x and y.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }
}
