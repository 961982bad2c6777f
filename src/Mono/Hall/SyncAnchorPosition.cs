/*
 * Keeps this element following SyncObject's anchored position every Update, placed either just
 * above the parent's top edge or just below its bottom edge, depending on FixedDirection.
 */
using UnityEngine;

namespace Game.Client.Mono.Hall
{
    //绑定增量变化
    //优先级为SyncObject对象的优先级,即任何情况下相同的anchored positon
    class SyncAnchorPosition : MonoBehaviour
    {
        RectTransform rect;

        float parentHeight;

        public RectTransform SyncObject;

        public enum Direction
        {
            Top,
            Bottom
        }

        public Direction FixedDirection;

        void Start()
        {
            rect = GetComponent<RectTransform>();
            // Top: anchored at the parent's top centre with the pivot at its own bottom, so at
            // position 0 it sits just above the parent.
            if (FixedDirection == Direction.Top)
            {
                rect.anchorMin = new Vector2(0.5f, 1);
                rect.anchorMax = new Vector2(0.5f, 1);
                rect.pivot = new Vector2(0.5f, 0);
            }
            else if (FixedDirection == Direction.Bottom)
            {
                rect.anchorMin = new Vector2(0.5f, 0f);
                rect.anchorMax = new Vector2(0.5f, 0f);
                rect.pivot = new Vector2(0.5f, 1);
            }

            rect.anchoredPosition = new Vector2(0, 0);

            //注意我们应该将该元素的父元素设置为Panel
            parentHeight = transform.parent.GetComponent<RectTransform>().sizeDelta.y;
        }

        /// <summary>
        /// parentHeight is read only once in Start, so later resizes of the parent are not picked
        /// up.
        /// </summary>
        void Update()
        {
            if (FixedDirection == Direction.Top)
            {
                rect.anchoredPosition = SyncObject.anchoredPosition;
            }
            else if (FixedDirection == Direction.Bottom)
            {
                // 这里要取min 防止出现提示条没全部显示时就开始刷新位置导致提示条跑上面去了
                rect.anchoredPosition = new Vector2(0, Mathf.Min(0, parentHeight - SyncObject.sizeDelta.y)) + SyncObject.anchoredPosition;
            }
        }
    }
}
