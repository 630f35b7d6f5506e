// Replacement of EnhancedScroller's EnhancedScroller component: a list that builds its cells through a delegate.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    /// <summary>
    /// Nothing is drawn, but the list scrolls as the real one does: the scroller's own rect is the viewport, and only the
    /// cells that overlap it (from the scroll position down) are built through the delegate; the others are recycled
    /// (deactivated). Cells sit one under the other in the container at local y = minus (their start minus the scroll
    /// position). ReloadData goes back to the top; a jump scrolls to a data index, at once or linearly over game time.
    /// </summary>
    public class EnhancedScroller : MonoBehaviour
    {
        public enum TweenType { immediate, linear }

        /// <summary>Where cells are made; the scroller's own transform when not set.</summary>
        [SerializeField] private Transform m_Container;

        private readonly List<EnhancedScrollerCellView> m_Active = new List<EnhancedScrollerCellView>();
        private readonly List<EnhancedScrollerCellView> m_Recycled = new List<EnhancedScrollerCellView>();
        private readonly Dictionary<EnhancedScrollerCellView, EnhancedScrollerCellView> m_PrefabOf =
            new Dictionary<EnhancedScrollerCellView, EnhancedScrollerCellView>();
        /// <summary>Start of each cell from the top, and the total as the last entry (taken at ReloadData).</summary>
        private readonly List<float> m_Starts = new List<float> { 0f };

        public IEnhancedScrollerDelegate Delegate { get; set; }

        /// <summary>The data index of the last JumpToDataIndex call (-1 before any).</summary>
        public int JumpedToDataIndex { get; private set; } = -1;

        /// <summary>Distance from the top of the list to the top of the viewport, within 0..ScrollSize.</summary>
        public float ScrollPosition { get; private set; }

        public float ScrollSize => Mathf.Max(0f, m_Starts[m_Starts.Count - 1] - ViewportSize);

        private float ViewportSize => transform is RectTransform rt ? rt.rect.height : 0f;

        private void Awake() => RunAwake();

        /// <summary>Does the scroller's set-up now (callers use it before the scroller's own Awake); safe to repeat.</summary>
        public void RunAwake()
        {
            if (m_Container == null) m_Container = transform;
        }

        /// <summary>Recycles the cells of the previous load, asks the delegate for the number of cells and their
        /// sizes, goes back to the top and builds each visible cell through the delegate's GetCellView.</summary>
        public void ReloadData()
        {
            RunAwake();
            foreach (var cell in m_Active) Recycle(cell);
            m_Active.Clear();
            m_Starts.Clear();
            m_Starts.Add(0f);
            if (Delegate == null) return;
            int count = Delegate.GetNumberOfCells(this);
            for (int i = 0; i < count; i++) m_Starts.Add(m_Starts[i] + Delegate.GetCellViewSize(this, i));
            SetScrollPosition(0f);
        }

        private void SetScrollPosition(float position)
        {
            ScrollPosition = Mathf.Clamp(position, 0f, ScrollSize);
            float bottom = ScrollPosition + ViewportSize;
            // Recycle the cells that left the viewport.
            for (int i = m_Active.Count - 1; i >= 0; i--)
            {
                var cell = m_Active[i];
                if (cell != null && cell.dataIndex < m_Starts.Count - 1 && m_Starts[cell.dataIndex + 1] > ScrollPosition && m_Starts[cell.dataIndex] < bottom) continue;
                Recycle(cell);
                m_Active.RemoveAt(i);
            }
            for (int i = 0; i < m_Starts.Count - 1 && m_Starts[i] < bottom; i++)
            {
                if (m_Starts[i + 1] <= ScrollPosition) continue;
                var cell = GetCellViewAtDataIndex(i);
                if (cell == null)
                {
                    cell = Delegate.GetCellView(this, i, i);
                    if (cell == null) continue;
                    cell.dataIndex = i;
                    cell.cellIndex = i;
                    cell.gameObject.SetActive(true);
                    m_Active.Add(cell);
                }
                cell.transform.localPosition = new Vector3(0f, ScrollPosition - m_Starts[i], 0f);
            }
        }

        private void Recycle(EnhancedScrollerCellView cell)
        {
            if (cell == null) return;
            cell.gameObject.SetActive(false);
            m_Recycled.Add(cell);
        }

        /// <summary>A recycled cell made from this prefab, or a new one made under the container.</summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            RunAwake();
            for (int i = 0; i < m_Recycled.Count; i++)
            {
                var cell = m_Recycled[i];
                if (cell == null || !m_PrefabOf.TryGetValue(cell, out var prefab) || prefab != cellPrefab) continue;
                m_Recycled.RemoveAt(i);
                return cell;
            }
            var made = Instantiate(cellPrefab, m_Container);
            made.cellIdentifier = cellPrefab.cellIdentifier;
            m_PrefabOf[made] = cellPrefab;
            return made;
        }

        /// <summary>The visible cell showing that data index, or null.</summary>
        public EnhancedScrollerCellView GetCellViewAtDataIndex(int dataIndex)
        {
            foreach (var cell in m_Active)
                if (cell != null && cell.dataIndex == dataIndex) return cell;
            return null;
        }

        /// <summary>Scrolls so that the point cellOffset (in cell sizes) down the cell of that data index meets the point
        /// scrollerOffset (in viewport sizes) down the viewport, clamped to the list. An immediate jump or a zero time
        /// moves at once and calls jumpComplete; a linear one moves a little each frame for tweenTime seconds of game
        /// time (by a coroutine of this component, so not while it is inactive), then calls it. A later jump does not
        /// cancel an earlier one's tween or callback.</summary>
        public void JumpToDataIndex(int dataIndex, float scrollerOffset = 0f, float cellOffset = 0f, bool useSpacing = true,
            TweenType tweenType = TweenType.immediate, float tweenTime = 0f, Action jumpComplete = null)
        {
            JumpedToDataIndex = dataIndex;
            int index = Mathf.Clamp(dataIndex, 0, Mathf.Max(0, m_Starts.Count - 2));
            float size = m_Starts.Count > 1 ? m_Starts[index + 1] - m_Starts[index] : 0f;
            float target = Mathf.Clamp(m_Starts[index] + cellOffset * size - scrollerOffset * ViewportSize, 0f, ScrollSize);
            if (tweenType == TweenType.immediate || tweenTime <= 0f)
            {
                SetScrollPosition(target);
                jumpComplete?.Invoke();
            }
            else StartCoroutine(Tween(ScrollPosition, target, tweenTime, jumpComplete));
        }

        private IEnumerator Tween(float from, float to, float seconds, Action done)
        {
            for (float t = 0f; t < seconds; t += Time.deltaTime)
            {
                SetScrollPosition(Mathf.Lerp(from, to, t / seconds));
                yield return null;
            }
            SetScrollPosition(to);
            done?.Invoke();
        }
    }
}
