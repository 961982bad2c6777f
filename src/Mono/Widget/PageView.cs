/*
 * Turns a horizontal ScrollRect into a pager that snaps mContent to whole pages, one view width
 * apart. A drag picks the neighbouring page from its first movement. If it ends inside 0 to
 * PageCount - 1, the ScrollRect is switched off and Update slides the content there; otherwise the
 * target reverts. PageChanged starts the same slide for a page index. Slides disable ScrollRects
 * inside mContent; arrival re-enables them, calls OnPageChanged and records the page as current.
 */
using Game.Client;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.Client.Mono.Widget
{
public class PageView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public GameObject mContent;
    public float MoveTime = 0.2f;
    public int PageCount;

    public Action<int> OnPageChanged;

    /// <summary>
    /// CurrentPageIndex is the settled page and PageIndex the page being moved to; IsScroll stays
    /// true while Update is sliding.
    /// </summary>
    private int CurrentPageIndex;
    private bool IsScroll;
    private int PageIndex;

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (Input.touchCount > 1)
        {
            return;
        }
        // A finger moving left (negative x) targets the next page.
        if (eventData.delta.x < 0f)
        {
            this.PageIndex++;
        }
        else
        {
            this.PageIndex--;
        }
        this.SetChildEnable(false);
        base.GetComponent<ScrollRect>().OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (Input.touchCount > 1)
        {
            return;
        }
        base.GetComponent<ScrollRect>().OnDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (Input.touchCount > 1)
        {
            return;
        }
        base.GetComponent<ScrollRect>().OnEndDrag(eventData);
        // Example: with 3 pages, dragging left on page 2 targets 3, which is out of range, so
        // PageIndex returns to 2.
        if ((this.PageIndex < this.PageCount) && (this.PageIndex >= 0))
        {
            this.IsScroll = true;
            base.GetComponent<ScrollRect>().enabled = false;
        }
        else
        {
            this.PageIndex = this.CurrentPageIndex;
            this.SetChildEnable(true);
        }
    }

    private void SetChildEnable(bool flag)
    {
        ScrollRect[] componentsInChildren = this.mContent.GetComponentsInChildren<ScrollRect>();
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            componentsInChildren[i].enabled = flag;
        }
    }

    private void Start()
    {
    }

    public void PageChanged(int _index)
    {
        // A request for the current target, or for an index of PageCount or more, is ignored.
        if ((this.PageIndex != _index) && (_index < this.PageCount))
        {
            this.IsScroll = true;
            base.GetComponent<ScrollRect>().enabled = false;
            this.SetChildEnable(false);
            // The old target becomes the start point Update uses to size each step.
            this.CurrentPageIndex = this.PageIndex;
            this.PageIndex = _index;
        }
    }

    private void Update()
    {
        if (this.IsScroll)
        {
            // Example: width 720 and a move from page 0 to 1 give x = -720 and currentX = 0; with
            // MoveTime 0.2 the speed is 720 / 0.2 = 3600 units a second, so the slide takes about
            // 0.2 seconds.
            float x = -base.GetComponent<RectTransform>().rect.width * this.PageIndex;
            float currentX = -base.GetComponent<RectTransform>().rect.width * this.CurrentPageIndex;
            Vector3 localPosition = this.mContent.transform.localPosition;
            // MoveTowards lands exactly on the target once it is within one step, so the exact
            // comparison ends the slide.
            if (x == localPosition.x)
            {
                this.IsScroll = false;
                base.GetComponent<ScrollRect>().enabled = true;
                this.SetChildEnable(true);
                this.OnPageChanged(this.PageIndex);
                this.CurrentPageIndex = this.PageIndex;
            }
            else
            {
                this.mContent.transform.localPosition = Vector3.MoveTowards(localPosition, new Vector3(x, localPosition.y, localPosition.z), ( ( Time.deltaTime / this.MoveTime) * Mathf.Abs ( ( x - currentX))));
            }
        }
    }
}
}
