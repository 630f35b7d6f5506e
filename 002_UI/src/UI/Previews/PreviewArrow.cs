/*
 * Wraps one arrow: it hit-tests a point against the arrow's rect and switches its root object on
 * or off.
 */
using EditorExtensions.Attributes;
using UnityEngine;

namespace UI.Previews
{
    public class PreviewArrow : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _arrowArea;

        [SerializeField]
        [RootOnly]
        private GameObject _gameObject;

        public bool IsOverPreviewArrow(Vector2 mousePos)
        {
            // The point is read as a world position and moved into the rect's local space, where
            // Rect.Contains tests it.
            var localPoint = _arrowArea.InverseTransformPoint(mousePos);

            var rect = _arrowArea.rect;
            return rect.Contains(localPoint);
        }

        public void Toggle(bool state)
        {
            _gameObject.SetActive(state);
        }
    }
}
