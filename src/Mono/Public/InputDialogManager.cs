/*
 * Text-input dialog built on DialogBase. MessageBoxManager sets PlaceHolder, maxSize and
 * ConfirmCallBack right after instantiating it, and Start copies them onto the InputField. Confirm
 * passes the text along with the dialog itself, so the callback decides whether and when to Close.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace Game.Client.Mono.Public
{
    public class InputDialogManager : DialogBase
    {
        public delegate void ConfirmHandler(string inputValue, InputDialogManager instance);
        public ConfirmHandler ConfirmCallBack;
        public InputField Input;

        public string PlaceHolder { get; set; }
        public int maxSize { get; set; }

        void Start()
        {
            base.Start();
            Input.placeholder.GetComponent<Text>().text = this.PlaceHolder;
            // characterLimit caps the raw character count. HandleValueChange adds the weighted
            // limit on top of it.
            Input.characterLimit = maxSize;
        }
        public void HandleConfirm()
        {
            if (ConfirmCallBack != null)
            {
                ConfirmCallBack(Input.text, this);
            }
        }
        public void HandleValueChange()
        {
            int length = Utilities.CalculateCharLength(Input.text);
            // When the length from Utilities.CalculateCharLength exceeds maxSize, only the last
            // character is dropped on that change.
            if (length > this.maxSize)
            {
                Input.text = Input.text.Substring(0, Input.text.Length - 1);
            }
        }
        private int CalculateCharLength(string str)
        {
            int length = 0;
            for (int i = 0; i < str.Length; i++)
            {
                // Characters with a code above 126 count two and others count one, so "ab" plus
                // one CJK character gives 4.
                int asc = Convert.ToChar(str.Substring(i, 1));
                if (asc > 126)
                {
                    length = length + 2;
                }
                else
                {
                    length = length + 1;
                }
            }
            return length;
        }
    }
}
