// Replacement of EnhancedScroller's EnhancedScroller component: a list that builds its cells through a delegate.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    /// <summary>
    /// Nothing is drawn or scrolled: every cell counts as visible. ReloadData builds one cell per data
    /// row, placed one under the other (local y = minus the sizes of the rows above) in the container.
    /// A jump only records the data index it asked for and calls its completion callback.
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

        public IEnhancedScrollerDelegate Delegate { get; set; }

        /// <summary>The data index of the last JumpToDataIndex call (-1 before any); stand-in for the scroll position.</summary>
        public int JumpedToDataIndex { get; private set; } = -1;

        private void Awake() => RunAwake();

        /// <summary>Does the scroller's set-up now (callers use it before the scroller's own Awake); safe to repeat.</summary>
        public void RunAwake()
        {
            if (m_Container == null) m_Container = transform;
        }

        /// <summary>Recycles (deactivates) the cells of the previous load, then asks the delegate for
        /// the number of cells and builds each one through the delegate's GetCellView.</summary>
        public void ReloadData()
        {
            RunAwake();
            foreach (var cell in m_Active)
            {
                if (cell == null) continue;
                cell.gameObject.SetActive(false);
                m_Recycled.Add(cell);
            }
            m_Active.Clear();
            if (Delegate == null) return;
            int count = Delegate.GetNumberOfCells(this);
            float offset = 0f;
            for (int i = 0; i < count; i++)
            {
                var cell = Delegate.GetCellView(this, i, i);
                if (cell == null) continue;
                cell.dataIndex = i;
                cell.cellIndex = i;
                cell.transform.localPosition = new Vector3(0f, -offset, 0f);
                offset += Delegate.GetCellViewSize(this, i);
                cell.gameObject.SetActive(true);
                m_Active.Add(cell);
            }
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

        /// <summary>The cell built for that data index by the last ReloadData, or null.</summary>
        public EnhancedScrollerCellView GetCellViewAtDataIndex(int dataIndex)
        {
            foreach (var cell in m_Active)
                if (cell != null && cell.dataIndex == dataIndex) return cell;
            return null;
        }

        /// <summary>Records the data index. jumpComplete is called at once for an immediate jump or a zero
        /// time, else after tweenTime seconds of game time (by a coroutine of this component, so not while
        /// it is inactive). A later jump does not cancel an earlier one's callback.</summary>
        public void JumpToDataIndex(int dataIndex, float scrollerOffset = 0f, float cellOffset = 0f, bool useSpacing = true,
            TweenType tweenType = TweenType.immediate, float tweenTime = 0f, Action jumpComplete = null)
        {
            JumpedToDataIndex = dataIndex;
            if (tweenType == TweenType.immediate || tweenTime <= 0f) jumpComplete?.Invoke();
            else StartCoroutine(CompleteAfter(tweenTime, jumpComplete));
        }

        private static IEnumerator CompleteAfter(float seconds, Action done)
        {
            yield return new WaitForSeconds(seconds);
            done?.Invoke();
        }
    }
}
