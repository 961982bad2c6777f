/*
 * Shows toasts one at a time through a static queue. Each toast deactivates in Start, joins
 * toastQueue and shows only if the queue was empty. Animator events call HandleShowOver, which
 * schedules the Hide trigger after showTime, and HandleHideOver, which destroys the toast, removes
 * the queue head and activates the next one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Game.Client.Mono.Public
{
    public class ToastManager : MonoBehaviour
    {

        public delegate void ClickHandler(object extParam);

        private static List<ToastManager> toastQueue = new List<ToastManager>();
        private static object lockToast = new object();

        private float showTime = 0.75f;
        public Text ToastText;
        private object extParam;
        private ClickHandler callback;

        private Animator animator;

        void Start()
        {
            animator = GetComponent<Animator>();
            gameObject.SetActive(false);

            RectTransform rectTransform = GetComponent<RectTransform>();
            rectTransform.localScale = new Vector3(1, 1, 1);
            rectTransform.anchoredPosition = new Vector3(0, 120, 0);

            lock (lockToast)
            {
                // Removes destroyed entries before the emptiness check, so a toast that was
                // destroyed cannot keep new ones waiting.
                ClearNullToast();
                if (toastQueue.Count == 0)
                {
                    gameObject.SetActive(true);
                }
                toastQueue.Add(this);
            }
        }

        private void ClearNullToast()
        {
            for (int i = 0; i < toastQueue.Count; i++)
            {
                if (toastQueue[i] == null)
                {
                    toastQueue.RemoveAt(i);
                    // Steps back after RemoveAt so the element that shifted into slot i is checked
                    // too.
                    i--;
                }
            }
        }

        void Hide()
        {
            animator.SetTrigger("Hide");
        }

        public void HandleShowOver()
        {
            Invoke("Hide", showTime);
        }

        public void HandleHideOver()
        {
            Destroy(this.gameObject);
            // Treats this toast as the queue head, since only the head is ever active.
            toastQueue.RemoveAt(0);
            if (toastQueue.Count > 0)
            {
                // Start does not run again on reactivation, so the next toast is not queued a
                // second time.
                toastQueue[0].gameObject.SetActive(true);
            }
        }

        public void Show(string content, float? showTime, ClickHandler callback, object extParam)
        {
            // MessageBoxManager calls this before Start, so the text and timing are set before the
            // toast is queued.
            ToastText.text = content;
            if (showTime.HasValue)
            {
                this.showTime = showTime.Value;
            }
            this.callback = callback;
            this.extParam = extParam;

        }


        public void OnClick()
        {
            Hide();
            // The Hide trigger starts the hide animation first, and the callback then gets the
            // extra parameter given to Toast.
            callback(this.extParam);
        }
    }


}
