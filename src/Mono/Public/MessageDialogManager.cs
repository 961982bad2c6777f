/*
 * Message dialog showing either one confirm button or two buttons, as chosen by IsWith2Button. The
 * caller fills the text and callbacks before Start. Start then copies them into the UI, shows the
 * matching buttons and widens each one for longer labels. The button handlers run their callback
 * and then close through DialogBase.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Game.Client.Mono.Public
{
    class MessageDialogManager : DialogBase
    {
        public Text Content;
        public Text BtnConfirmText;

        public Text Btn1Text;
        public Text Btn2Text;

        public GameObject CloseButton;
        public RectTransform BtnConfirm;
        public RectTransform Btn1;
        public RectTransform Btn2;

        public string Message
        {
            get;
            set;
        }
        public string ButtonConfirmText
        {
            get;
            set;
        }

        public string Button1Text
        {
            get;
            set;
        }

        public string Button2Text
        {
            get;
            set;
        }

        public UnityAction ConfirmCallback;
        public UnityAction Btn1Callback;
        public UnityAction Btn2Callback;

        public bool HideCloseButton
        {
            get;
            set;
        }

        public bool IsWith2Button;

        void Start()
        {
            base.Start();
            Content.text = this.Message;
            Btn1.gameObject.SetActive(IsWith2Button);
            Btn2.gameObject.SetActive(IsWith2Button);
            BtnConfirm.gameObject.SetActive(!IsWith2Button);
            if (IsWith2Button)
            {
                Btn1Text.text = Button1Text;
                Btn2Text.text = Button2Text;
                // Width is max(w, w + 25 * (length - 2)). A 160-wide button with a 4-character
                // label becomes 210, and labels of 2 characters or fewer keep the prefab width.
                // Labels must be non-null because Length is read.
                Btn1.sizeDelta = new Vector2(Mathf.Max(Btn1.sizeDelta.x, Btn1.sizeDelta.x + 25 * (Button1Text.Length - 2)), Btn1.sizeDelta.y);
                Btn2.sizeDelta = new Vector2(Mathf.Max(Btn2.sizeDelta.x, Btn2.sizeDelta.x + 25 * (Button2Text.Length - 2)), Btn2.sizeDelta.y);
            }
            else
            {
                BtnConfirmText.text = ButtonConfirmText;
                BtnConfirm.sizeDelta = new Vector2(Mathf.Max(BtnConfirm.sizeDelta.x, BtnConfirm.sizeDelta.x + 25 * (ButtonConfirmText.Length - 2)), BtnConfirm.sizeDelta.y);
            }

            // The close button is only ever hidden here, and otherwise keeps its state from the
            // prefab.
            if (HideCloseButton)
            {
                CloseButton.SetActive(false);
            }
        }

        public void HandleConfirm()
        {
            // Runs the callback first when there is one, and closes either way.
            if (ConfirmCallback != null)
            {
                ConfirmCallback();
                Close();
            }
            else
            {
                Close();
            }
        }
        public void HandleBtn1()
        {
            // With no callback set, this button leaves the dialog open.
            if (Btn1Callback != null)
            {
                Btn1Callback();
                Close();
            }
        }
        public void HandleBtn2()
        {
            if (Btn2Callback != null)
            {
                Btn2Callback();
                Close();
            }
        }
    }
}
