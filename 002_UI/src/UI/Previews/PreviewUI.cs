/*
 * Base for a preview screen that takes drag input. Awake runs the subclass Init, and
 * OnCellSelected stores the chosen cell and passes its unlockable on to OnCellSelect.
 */
using Data.Contracts;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI.Previews
{
    public abstract class PreviewUI : MonoBehaviour, IDragHandler
    {
        protected CellData CurrentData;

        private void Awake()
        {
            Init();
        }

        protected abstract void Init();

        public abstract void OnDrag(PointerEventData eventData);

        protected void OnCellSelected(CellData data)
        {
            CurrentData = data;

            var dataUnlockable = CurrentData.Unlockable;

            // A cell with no unlockable is still stored as CurrentData but does not trigger
            // OnCellSelect.
            if (dataUnlockable == null)
            {
                return;
            }

            OnCellSelect(dataUnlockable);
        }

        protected abstract void OnCellSelect(IUnlockable data);
    }
}
