/*
 * Turns a vertical ScrollRect into a pull-to-refresh list. When a drag ends with the content
 * pulled down past the loading box height, or pulled up past its scrollable range, it fires
 * TopCallback or BottomCallback and sets showDisableScroll. While that flag is set, each Update
 * disables the ScrollRect whenever the content's y falls inside a 20-unit window around the
 * loading box position, so the content's return movement stops there while loading.
 * LoadingComplete turns scrolling back on; the owner can call it, or the 3-second Invoke timer
 * calls it. BeginLoad starts the same top refresh from code.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.Client.Mono.Hall
{
    /// <summary>
    /// 通过下拉和上拉能刷新列表
    /// 此类编写时列表一般为纵向滚动列表
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    class DropRefresh : MonoBehaviour, IEndDragHandler
    {
        /// <summary>
        /// 下拉触发框的中点 越界距离
        /// </summary>
        const float rangeHalfSize = 10f;

        /// <summary>
        /// 注意：此数值若需修改则需重设该预设体中Loading的值
        /// 代表加载框高度
        /// </summary>
        const float loadingHeight = 100f;

        /// <summary>
        /// 列表内容
        /// </summary>
        RectTransform content;
        ScrollRect scrollRect;

        /// <summary>
        /// 开启禁止滑动事件
        /// </summary>
        bool showDisableScroll;

        /// <summary>
        /// 决定上拉时Content变化起始位置
        /// </summary>
        float invisibleHeight;

        /// <summary>
        /// 下拉的停止范围
        /// </summary>
        Vector2 upStopRange;

        /// <summary>
        /// 上拉的停止范围
        /// </summary>
        Vector2 downStopRange;

        /// <summary>
        /// 是否开启下拉加载
        /// </summary>
        public bool OpenTop = true;

        /// <summary>
        /// 是否开启上拉加载
        /// </summary>
        public bool OpenBottom = true;

        /// <summary>
        /// 下拉刷新回调
        /// </summary>
        public UnityEngine.Events.UnityAction TopCallback;

        /// <summary>
        /// 上拉刷新回调
        /// </summary>
        public UnityEngine.Events.UnityAction BottomCallback;

        void Start()
        {
            Init();
        }

        /// <summary>
        /// The scrollRect guard lets BeginLoad run this before Start, and the later Start call then
        /// does nothing. Example: content height 1000 and viewport height 600 give invisibleHeight
        /// 400, upStopRange (-110, -90) and downStopRange (490, 510).
        /// </summary>
        void Init()
        {
            if (scrollRect)
            {
                return;
            }
            scrollRect = GetComponent<ScrollRect>();
            content = scrollRect.content;
            upStopRange = new Vector2(-loadingHeight - rangeHalfSize, -loadingHeight + rangeHalfSize);
            invisibleHeight = Mathf.Max(0, content.sizeDelta.y - scrollRect.viewport.sizeDelta.y);
            downStopRange = new Vector2(invisibleHeight + loadingHeight - rangeHalfSize, invisibleHeight + loadingHeight + rangeHalfSize);
        }

        void Update()
        {
            if (showDisableScroll)
            {
                scrollRect.enabled = !(isInRegion(content.anchoredPosition.y, upStopRange.x, upStopRange.y)
                    || isInRegion(content.anchoredPosition.y, downStopRange.x, downStopRange.y));
            }

            // Recomputed every frame so the bottom stop window follows any change in content
            // height, for example after a bottom load adds items.
            invisibleHeight = Mathf.Max(0, content.sizeDelta.y - scrollRect.viewport.sizeDelta.y);
            downStopRange = new Vector2(invisibleHeight + loadingHeight - rangeHalfSize, invisibleHeight + loadingHeight + rangeHalfSize);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Pulling down makes y negative: a drag released at y = -120 counts as a top pull,
            // while one released at -80 does not.
            bool isDropDown = content.anchoredPosition.y < -loadingHeight && OpenTop;

            // Any position past invisibleHeight counts as a bottom pull, e.g. y = 401 when
            // invisibleHeight is 400.
            bool isDropUp = content.anchoredPosition.y > invisibleHeight && OpenBottom;

            if (isDropDown || isDropUp)
            {
                //显示开启滑动块
                showDisableScroll = true;
                // Fallback that re-enables scrolling after 3 seconds if LoadingComplete has not
                // been called first.
                Invoke("LoadingComplete", 3f);

                if (isDropDown && TopCallback != null)
                {
                    TopCallback();
                }
                else if (isDropUp && BottomCallback != null)
                {
                    BottomCallback();
                }
            }
        }

        /// <summary>
        /// 开始加载 与下拉的作用相同
        /// 供头栏劲舞调用
        /// </summary>
        public void BeginLoad()
        {
            Init();
            // Shifts the content one unit past the top threshold, e.g. y 0 becomes -101, so
            // OnEndDrag sees a top pull; the null event data is never read there.
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, content.anchoredPosition.y - loadingHeight - 1);
            OnEndDrag(null);
        }

        public void LoadingComplete()
        {
            // Does nothing until Init has run, because scrollRect is still unset before then.
            if (scrollRect)
            {
                //关闭自动计时
                CancelInvoke("LoadingComplete");
                scrollRect.enabled = true;
                showDisableScroll = false;
            }
        }

        bool isInRegion(float value, float left, float right)
        {
            return left <= value && value <= right;
        }
    }
}
