/*
 * Sits on a scrollable item inside a PageView and decides for each drag who handles it: a mainly
 * vertical drag stays with the item's own ScrollRect, while a mainly horizontal one is passed to
 * ParentView so it turns pages.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Game.Client.Mono.Widget
{
    public class PageScrollItem : MonoBehaviour, IEndDragHandler, IBeginDragHandler, IDragHandler
    {
        public PageView ParentView;
        bool isSelf = true;

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Multi-touch events are ignored in all three handlers.
            if (Input.touchCount > 1)
            {
                return;
            }
            // A tie counts as vertical, and the first delta fixes the choice for the whole drag.
            isSelf = Mathf.Abs(eventData.delta.y) >= Mathf.Abs(eventData.delta.x);
            if (!isSelf)
            {
                ParentView.OnBeginDrag(eventData);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (Input.touchCount > 1)
            {
                return;
            }
            if (!isSelf)
            {
                ParentView.OnDrag(eventData);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (Input.touchCount > 1)
            {
                return;
            }
            if (!isSelf)
            {
                ParentView.OnEndDrag(eventData);
            }
            // PageView disables child ScrollRects when a page drag starts, so the item turns its
            // own back on here.
            GetComponent<ScrollRect>().enabled = true;
        }
    }
}
