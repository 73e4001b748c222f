// Stand-in for the game engine's transforms (UnityEngine): Transform hierarchy and local/world placement, RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform m_Parent;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get { return ReferenceEquals(m_Parent, null) ? localPosition : m_Parent.TransformPoint(localPosition); }
            set { localPosition = ReferenceEquals(m_Parent, null) ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return ReferenceEquals(m_Parent, null) ? localRotation : m_Parent.rotation * localRotation; }
            set { localRotation = ReferenceEquals(m_Parent, null) ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Vector3 lossyScale { get { return ReferenceEquals(m_Parent, null) ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Transform root { get { return ReferenceEquals(m_Parent, null) ? this : m_Parent.root; } }
        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            return position + rotation * Vector3.Scale(lossyScale, p);
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x != 0f ? local.x / s.x : 0f, s.y != 0f ? local.y / s.y : 0f, s.z != 0f ? local.z / s.z : 0f);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            for (Transform t = p; !ReferenceEquals(t, null); t = t.m_Parent)
            {
                if (ReferenceEquals(t, this))
                {
                    return;
                }
            }
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            if (!ReferenceEquals(m_Parent, null))
            {
                m_Parent.children.Remove(this);
            }
            m_Parent = p;
            if (!ReferenceEquals(p, null))
            {
                p.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = ReferenceEquals(p, null) ? Vector3.one : p.lossyScale;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            if (!destroyed)
            {
                PlayerLoop.RefreshTree(gameObject);
            }
        }

        // AddComponent<RectTransform> swaps the plain Transform for a RectTransform in place.
        internal void ReplaceWith(Transform t)
        {
            t.localPosition = localPosition;
            t.localRotation = localRotation;
            t.localScale = localScale;
            t.m_Parent = m_Parent;
            if (!ReferenceEquals(m_Parent, null))
            {
                m_Parent.children[m_Parent.children.IndexOf(this)] = t;
            }
            t.children.AddRange(children);
            foreach (Transform child in children)
            {
                child.m_Parent = t;
            }
            t.m_GameObject = gameObject;
            gameObject.components[gameObject.components.IndexOf(this)] = t;
            gameObject.m_Transform = t;
            destroyed = true;
        }
    }

    public class RectTransform : Transform
    {
        [SerializeField]
        Vector2 m_SizeDelta = new Vector2(100f, 100f);

        /// <summary>
        /// The rect is always centred on the origin and sized by sizeDelta alone. In Unity that
        /// holds only for a centred pivot with anchors together, and this stub has no pivot or
        /// anchors.
        /// </summary>
        public Rect rect { get { return new Rect(-m_SizeDelta.x / 2f, -m_SizeDelta.y / 2f, m_SizeDelta.x, m_SizeDelta.y); } }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }
    }
}
