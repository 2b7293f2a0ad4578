// Stand-in for UnityEngine.UI's LayoutGroup, GridLayoutGroup, LayoutElement and ContentSizeFitter (the Unity
// engine is not part of this project): a grid places its children in cells, a fitter sizes its rect to the
// grid's preferred size. Layout runs in LateUpdate when something it depends on changed, and on
// Canvas.ForceUpdateCanvases.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField]
        protected RectOffset m_Padding = new RectOffset();

        // What the last layout was computed from; a different key means the children must be placed again.
        [NonSerialized]
        string m_LastLayoutKey;

        public RectOffset padding
        {
            get { return m_Padding; }
            set { m_Padding = value; }
        }

        protected RectTransform rectTransform
        {
            get { return GetComponent<RectTransform>(); }
        }

        /// <summary>The children taking part: active RectTransforms not marked ignoreLayout, in sibling order.</summary>
        protected List<RectTransform> rectChildren
        {
            get
            {
                List<RectTransform> list = new List<RectTransform>();
                Transform t = transform;
                for (int i = 0; i < t.childCount; i++)
                {
                    RectTransform child = t.GetChild(i) as RectTransform;
                    if (child == null || !child.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    bool ignored = false;
                    foreach (LayoutElement element in child.GetComponents<LayoutElement>())
                    {
                        if (element.enabled && element.ignoreLayout)
                        {
                            ignored = true;
                        }
                    }
                    if (!ignored)
                    {
                        list.Add(child);
                    }
                }
                return list;
            }
        }

        /// <summary>The size along an axis (0 horizontal, 1 vertical) the group needs for its children.</summary>
        internal abstract float GetPreferredSize(int axis);

        /// <summary>The size along an axis below which the children no longer fit.</summary>
        internal abstract float GetMinSize(int axis);

        protected abstract void SetLayout(List<RectTransform> children);

        /// <summary>The group's own settings, part of what decides whether a new layout is needed.</summary>
        protected abstract string SettingsKey();

        internal void RebuildIfChanged()
        {
            if (!isActiveAndEnabled || rectTransform == null)
            {
                return;
            }
            List<RectTransform> children = rectChildren;
            Rect r = rectTransform.rect;
            StringBuilder key = new StringBuilder(SettingsKey());
            key.Append('|').Append(m_Padding.left).Append(',').Append(m_Padding.right).Append(',')
                .Append(m_Padding.top).Append(',').Append(m_Padding.bottom);
            key.Append('|').Append(r.width).Append(',').Append(r.height);
            foreach (RectTransform child in children)
            {
                key.Append('|').Append(child.GetInstanceID());
            }
            string k = key.ToString();
            if (k == m_LastLayoutKey)
            {
                return;
            }
            m_LastLayoutKey = k;
            SetLayout(children);
        }

        /// <summary>Places a child along an axis from the group's top-left corner, as Unity's layout does.</summary>
        protected void SetChildAlongAxis(RectTransform child, int axis, float pos, float size)
        {
            if (axis == 0)
            {
                child.anchorMin = new Vector2(0f, child.anchorMin.y);
                child.anchorMax = new Vector2(0f, child.anchorMax.y);
                child.sizeDelta = new Vector2(size, child.sizeDelta.y);
                child.anchoredPosition = new Vector2(pos + size * child.pivot.x, child.anchoredPosition.y);
            }
            else
            {
                child.anchorMin = new Vector2(child.anchorMin.x, 1f);
                child.anchorMax = new Vector2(child.anchorMax.x, 1f);
                child.sizeDelta = new Vector2(child.sizeDelta.x, size);
                child.anchoredPosition = new Vector2(child.anchoredPosition.x, -pos - size * (1f - child.pivot.y));
            }
        }

        protected virtual void OnEnable()
        {
            m_LastLayoutKey = null;
        }

        /// <summary>
        /// Unity's LayoutGroup has no LateUpdate: there a change marks the layout dirty, and the
        /// canvas update rebuilds it before rendering. This stub checks every frame and places the
        /// children again only when the layout key has changed.
        /// </summary>
        protected virtual void LateUpdate()
        {
            RebuildIfChanged();
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        public enum Constraint
        {
            Flexible = 0,
            FixedColumnCount = 1,
            FixedRowCount = 2
        }

        [SerializeField]
        Vector2 m_CellSize = new Vector2(100f, 100f);

        [SerializeField]
        Vector2 m_Spacing = Vector2.zero;

        [SerializeField]
        Axis m_StartAxis = Axis.Horizontal;

        [SerializeField]
        Constraint m_Constraint = Constraint.Flexible;

        [SerializeField]
        int m_ConstraintCount = 2;

        public Vector2 cellSize
        {
            get { return m_CellSize; }
            set { m_CellSize = value; }
        }

        public Vector2 spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }

        /// <summary>Horizontal fills a row before the next one; Vertical fills a column first.</summary>
        public Axis startAxis
        {
            get { return m_StartAxis; }
            set { m_StartAxis = value; }
        }

        public Constraint constraint
        {
            get { return m_Constraint; }
            set { m_Constraint = value; }
        }

        public int constraintCount
        {
            get { return m_ConstraintCount; }
            set { m_ConstraintCount = Math.Max(1, value); }
        }

        protected override string SettingsKey()
        {
            return m_CellSize.x + "," + m_CellSize.y + "," + m_Spacing.x + "," + m_Spacing.y + ","
                + (int)m_StartAxis + "," + (int)m_Constraint + "," + m_ConstraintCount;
        }

        static int CeilDiv(int count, int per)
        {
            return per <= 0 ? 0 : (count + per - 1) / per;
        }

        /// <summary>How many cells fit along an axis of the given length (at least one).</summary>
        int FittingCells(float length, float cell, float space, int paddingTotal)
        {
            if (cell + space <= 0f)
            {
                return int.MaxValue;
            }
            return Math.Max(1, (int)Math.Floor((length - paddingTotal + space + 0.001f) / (cell + space)));
        }

        void ColumnsAndRows(int count, out int columns, out int rows)
        {
            Rect r = rectTransform.rect;
            if (m_Constraint == Constraint.FixedColumnCount)
            {
                columns = m_ConstraintCount;
                rows = Math.Max(1, CeilDiv(count, columns));
            }
            else if (m_Constraint == Constraint.FixedRowCount)
            {
                rows = m_ConstraintCount;
                columns = Math.Max(1, CeilDiv(count, rows));
            }
            else
            {
                columns = FittingCells(r.width, m_CellSize.x, m_Spacing.x, (m_Padding.left + m_Padding.right));
                rows = FittingCells(r.height, m_CellSize.y, m_Spacing.y, (m_Padding.top + m_Padding.bottom));
            }
        }

        /// <summary>
        /// Unlike Unity's GridLayoutGroup, this stub has no startCorner or childAlignment. The grid
        /// always starts at the top-left corner inside the padding and is never shifted to align
        /// within the rect.
        /// </summary>
        protected override void SetLayout(List<RectTransform> children)
        {
            int count = children.Count;
            if (count == 0)
            {
                return;
            }
            int columns, rows;
            ColumnsAndRows(count, out columns, out rows);
            int cellsPerMainAxis = m_StartAxis == Axis.Horizontal ? columns : rows;

            for (int i = 0; i < count; i++)
            {
                int x, y;
                if (m_StartAxis == Axis.Horizontal)
                {
                    x = i % cellsPerMainAxis;
                    y = i / cellsPerMainAxis;
                }
                else
                {
                    x = i / cellsPerMainAxis;
                    y = i % cellsPerMainAxis;
                }
                SetChildAlongAxis(children[i], 0, m_Padding.left + (m_CellSize.x + m_Spacing.x) * x, m_CellSize.x);
                SetChildAlongAxis(children[i], 1, m_Padding.top + (m_CellSize.y + m_Spacing.y) * y, m_CellSize.y);
            }
        }

        internal override float GetMinSize(int axis)
        {
            int count = rectChildren.Count;
            if (axis == 0)
            {
                int columns = 1;
                if (m_Constraint == Constraint.FixedColumnCount)
                {
                    columns = m_ConstraintCount;
                }
                else if (m_Constraint == Constraint.FixedRowCount)
                {
                    columns = CeilDiv(count, m_ConstraintCount);
                }
                return (m_Padding.left + m_Padding.right) + (m_CellSize.x + m_Spacing.x) * columns - m_Spacing.x;
            }
            return GetPreferredSize(1);
        }

        internal override float GetPreferredSize(int axis)
        {
            int count = rectChildren.Count;
            if (axis == 0)
            {
                int columns;
                if (m_Constraint == Constraint.FixedColumnCount)
                {
                    columns = m_ConstraintCount;
                }
                else if (m_Constraint == Constraint.FixedRowCount)
                {
                    columns = CeilDiv(count, m_ConstraintCount);
                }
                else
                {
                    columns = (int)Math.Ceiling(Math.Sqrt(count));
                }
                return (m_Padding.left + m_Padding.right) + (m_CellSize.x + m_Spacing.x) * columns - m_Spacing.x;
            }

            int rows;
            if (m_Constraint == Constraint.FixedColumnCount)
            {
                rows = CeilDiv(count, m_ConstraintCount);
            }
            else if (m_Constraint == Constraint.FixedRowCount)
            {
                rows = m_ConstraintCount;
            }
            else
            {
                int columns = FittingCells(rectTransform.rect.width, m_CellSize.x, m_Spacing.x, (m_Padding.left + m_Padding.right));
                rows = columns == int.MaxValue ? 1 : CeilDiv(count, columns);
            }
            return (m_Padding.top + m_Padding.bottom) + (m_CellSize.y + m_Spacing.y) * rows - m_Spacing.y;
        }
    }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField]
        bool m_IgnoreLayout;

        /// <summary>When set, layout groups leave this object where it is.</summary>
        public bool ignoreLayout
        {
            get { return m_IgnoreLayout; }
            set { m_IgnoreLayout = value; }
        }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize
        }

        [SerializeField]
        FitMode m_HorizontalFit = FitMode.Unconstrained;

        [SerializeField]
        FitMode m_VerticalFit = FitMode.Unconstrained;

        public FitMode horizontalFit
        {
            get { return m_HorizontalFit; }
            set { m_HorizontalFit = value; }
        }

        public FitMode verticalFit
        {
            get { return m_VerticalFit; }
            set { m_VerticalFit = value; }
        }

        /// <summary>
        /// Sizes the rect to the layout group on the same object. Without an enabled group the size is
        /// left alone (the preferred size of other content is not known to the stand-in).
        /// </summary>
        internal void Fit()
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            RectTransform rt = GetComponent<RectTransform>();
            LayoutGroup group = null;
            foreach (LayoutGroup g in GetComponents<LayoutGroup>())
            {
                if (g.isActiveAndEnabled)
                {
                    group = g;
                    break;
                }
            }
            if (rt == null || group == null)
            {
                return;
            }
            FitAxis(rt, group, 0, m_HorizontalFit);
            FitAxis(rt, group, 1, m_VerticalFit);
        }

        static void FitAxis(RectTransform rt, LayoutGroup group, int axis, FitMode mode)
        {
            if (mode == FitMode.Unconstrained)
            {
                return;
            }
            float size = mode == FitMode.MinSize ? group.GetMinSize(axis) : group.GetPreferredSize(axis);
            Rect r = rt.rect;
            float current = axis == 0 ? r.width : r.height;
            if (current == size)
            {
                return;
            }
            // Changes the size whatever the anchors are, keeping the anchors.
            Vector2 delta = rt.sizeDelta;
            if (axis == 0)
            {
                rt.sizeDelta = new Vector2(delta.x + size - current, delta.y);
            }
            else
            {
                rt.sizeDelta = new Vector2(delta.x, delta.y + size - current);
            }
        }

        /// <summary>
        /// Unity's ContentSizeFitter has no LateUpdate either. There the layout rebuild calls it,
        /// and it drives the RectTransform's size so the size cannot be edited by hand. Here it is
        /// called every frame, and the size is never locked.
        /// </summary>
        protected virtual void LateUpdate()
        {
            Fit();
        }
    }

    /// <summary>One layout pass over the live UI: fitters size their rects, then groups place their children.</summary>
    internal static class LayoutPass
    {
        public static void Run()
        {
            foreach (ContentSizeFitter fitter in Object.FindObjectsOfType<ContentSizeFitter>())
            {
                fitter.Fit();
            }
            foreach (LayoutGroup group in Object.FindObjectsOfType<LayoutGroup>())
            {
                group.RebuildIfChanged();
            }
        }
    }
}
