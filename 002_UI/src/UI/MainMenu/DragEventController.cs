/*
 * Relays Unity EventSystem drag callbacks on this object to delegates that can be assigned. Each
 * drag step passes the pointer's per-frame delta. Delegates left unassigned are skipped.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI.MainMenu
{
	public class DragEventController : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
	{
		public System.Action<Vector2> OnDragEvent;

		public System.Action OnStartDragEvent;
		public System.Action OnEndDragEvent;

		public void OnDrag(PointerEventData eventData)
		{
			OnDragEvent?.Invoke(eventData.delta);
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			OnEndDragEvent?.Invoke();
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			OnStartDragEvent?.Invoke();
		}
	}
}
