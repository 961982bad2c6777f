/*
 * Loading overlay that appears only if it is still wanted 0.2 s after Show. Unless Connecting is
 * set, it destroys itself 15 s after appearing. When Connecting is set, it closes in Update once
 * both Connecting and HasConnect are true. The static show flag, cleared in OnDestroy, stops a
 * pending ShowDelay from activating it.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Client.Mono.Game;
using VoiceChat;

namespace Game.Client.Mono.Public
{
    class LoadingManager : MonoBehaviour
    {
        private float maxWaitTime = 15;
        const float delayTime = 0.2f;
        public Text LoadingText;
        public static bool HasConnect = false;
        public static bool Connecting = false;
        void Start()
        {
            RectTransform rectTransform = GetComponent<RectTransform>();
            rectTransform.localPosition = new Vector3(0, 0, 0);
            rectTransform.localScale = new Vector3(1, 1, 1);
        }

        void Update()
        {
            if (Connecting && HasConnect)
            {
                Connecting = false;
                HasConnect = false;
                Hide();
            }
        }



        public void Show(string content)
        {
            gameObject.SetActive(false);
            show = true;
            LoadingText.text = content;
            Invoke("ShowDelay", delayTime);
        }

        private void ShowDelay()
        {
            if (show)
            {
                gameObject.SetActive(true);
                // While Connecting is true, no 15 s timeout is scheduled, and the flag pair in
                // Update closes the overlay instead.
                if (!Connecting)
                {
                    Invoke("ReConnect", maxWaitTime);
                }
            }
        }

        private void ReConnect()
        {
            Hide();
        }

        public void Hide()
        {
            if (gameObject)
            {
                // Hide destroys rather than deactivates, so each Show needs a fresh instance.
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Static, so destroying any LoadingManager clears it for every instance.
        /// </summary>
        static bool show = false;
        void OnDestroy()
        {
            show = false;
            CancelInvoke("ReConnect");
        }
    }
}
