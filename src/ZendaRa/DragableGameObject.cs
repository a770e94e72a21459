using UnityEngine;
using UnityEngine.EventSystems;

namespace ZendaRa
{
    public enum DragState
    {
        NONE,
        PRESSED,
        DRAGGING
    }

    /// <summary>
    /// An object the pointer can press and drag: it follows the pointer while dragged, and
    /// releasing the pointer ends with OnDragEnd, dragged or not.
    /// </summary>
    public class DragableGameObject : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        public DragState dragState = DragState.NONE;

        protected void Start()
        {
            dragState = DragState.NONE;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            dragState = DragState.PRESSED;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            dragState = DragState.DRAGGING;
            Vector3 pointer = Camera.main.ScreenToWorldPoint(eventData.position);
            transform.position = new Vector3(pointer.x, pointer.y, transform.position.z);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            OnDragEnd();
        }

        public virtual void OnDragEnd()
        {
            dragState = DragState.NONE;
        }
    }
}
