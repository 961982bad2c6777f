/*
 * Gives pop-up dialogs a scale animation on their last child. Start shrinks it to 0.5 and Update
 * grows it toward 1. Close sets the target to 0.4, runs CloseCallback at once, and Update destroys
 * the whole GameObject once the scale drops below 0.5.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Game.Client.Mono.Public
{
    public class DialogBase : MonoBehaviour
    {
        private float BoxScale = 0.5f;
        private float Speed = 0.2f;
        private RectTransform dialogRectTransform;

        public UnityAction CloseCallback;

        protected void Start()
        {
            dialogRectTransform = transform.GetChild(transform.childCount - 1).GetComponent<RectTransform>();
            dialogRectTransform.localScale = new Vector3(BoxScale, BoxScale, 1);
            // From here BoxScale is the target that Update moves toward, not the starting scale.
            BoxScale = 1f;
        }

        void Update()
        {
            if (dialogRectTransform.localScale.y != BoxScale)
            {
                // The step is deltaTime / 0.2, or 5 units per second, so growing from 0.5 to 1
                // takes about 0.1 s.
                dialogRectTransform.localScale = Vector3.MoveTowards(dialogRectTransform.localScale, new Vector3(BoxScale, BoxScale, 1), Time.deltaTime * 1 / Speed);
                if (dialogRectTransform.localScale.y < 0.5f)
                {
                    Destroy(this.gameObject);
                }
            }
        }

        public void Close()
        {
            BoxScale = 0.4f;

            if (CloseCallback != null)
            {
                CloseCallback();
            };
        }

        void OnClose()
        {
            Close();
        }
        protected void OnClickBackground()
        {
            Close();
        }
    }
}
