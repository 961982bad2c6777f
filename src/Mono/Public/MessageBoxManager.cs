/*
 * Static front end for message boxes. The static constructor loads the prefabs from Resources
 * once, and each method instantiates one through DialogManager and configures its script.
 * Configuration happens right after instantiation, before the new object's Start reads the values.
 * Only one message dialog instance is kept at a time. HideLoading acts on the most recently
 * created loading overlay.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Game.Client.Mono.Public
{
    public class MessageBoxManager : MonoBehaviour
    {
        /// <summary>
        /// messageDialogCopy is the live dialog instance rather than a prefab, which is why the
        /// static constructor does not load it.
        /// </summary>
        private static GameObject toast, toastWithButton, loading, messageDialog, inputDialog, messageDialogCopy, reconnectDialog;
        static MessageBoxManager()
        {
            toast = Resources.Load<GameObject>("MessageBox/Toast");
            toastWithButton = Resources.Load<GameObject>("MessageBox/ToastWithButton");
            loading = Resources.Load<GameObject>("MessageBox/Loading");
            inputDialog = Resources.Load<GameObject>("MessageBox/InputDialog");
            reconnectDialog = Resources.Load<GameObject>("MessageBox/ReconnectDialog");
            messageDialog = Resources.Load<GameObject>("MessageBox/MessageDialog");
        }

        public static void Toast(string content, ToastManager.ClickHandler callback = null, object extParam = null, float? showTime = null)
        {
            // A callback selects the ToastWithButton prefab. A null showTime keeps the toast's
            // default of 0.75 s.
            GameObject go = DialogManager.CreateDialog(callback == null ? toast : toastWithButton);
            var script = go.GetComponent<ToastManager>();
            // ToastManager.Start then deactivates the toast again and queues it.
            script.gameObject.SetActive(true);
            script.Show(content, showTime, callback, extParam);
        }
        public static void Alert(string content)
        {
            Toast(content);
        }

        /// <summary>
        /// Holds only the latest overlay. Unity's null check in HideLoading skips one that is
        /// already destroyed or was never created.
        /// </summary>
        static LoadingManager loadingManager;
        public static void ShowLoading(string content = "加载中")
        {
            GameObject go = DialogManager.CreateDialog(loading);
            loadingManager = go.GetComponent<LoadingManager>();
            loadingManager.Show(content);
        }
        public static void HideLoading()
        {
            if (loadingManager)
            {
                loadingManager.Hide();
            }
        }

        public static void ShowConnectDialog()
        {
            DialogManager.CreateDialog(reconnectDialog);
        }

        public static void ShowMessageDialog(string content,
            UnityAction handleConfirm = null, string btnText = "确定",
            bool hideCloseButton = false,
            UnityAction handleClose = null)
        {
            // Destroys the previous dialog so a new one replaces it instead of stacking. Both
            // dialog variants share this slot.
            if (messageDialogCopy)
            {
                Destroy(messageDialogCopy);
            }
            messageDialogCopy = DialogManager.CreateDialog(messageDialog);
            var script = messageDialogCopy.GetComponent<MessageDialogManager>();
            script.Message = content;
            script.ButtonConfirmText = btnText;
            script.ConfirmCallback = handleConfirm;
            script.HideCloseButton = hideCloseButton;
            script.CloseCallback = handleClose;
        }

        public static void ShowMessageDialogWith2Btn(string content,
            UnityAction handleBtn1, string btn1Text,
            UnityAction handleBtn2, string btn2Text)
        {
            if (messageDialogCopy)
            {
                Destroy(messageDialogCopy);
            }
            messageDialogCopy = DialogManager.CreateDialog(messageDialog);
            var script = messageDialogCopy.GetComponent<MessageDialogManager>();
            script.Message = content;
            script.Btn1Callback = handleBtn1;
            script.Btn2Callback = handleBtn2;
            script.Button1Text = btn1Text;
            script.Button2Text = btn2Text;
            // The two-button variant always hides the close button and leaves ConfirmCallback and
            // CloseCallback unset.
            script.HideCloseButton = true;
            script.IsWith2Button = true;
        }

        public static void ShowInputDialog(string placeHolder, int maxSize, InputDialogManager.ConfirmHandler confirmCallBack)
        {
            // Input dialogs are not tracked, so several can be open at once.
            var script = DialogManager.CreateDialog<InputDialogManager>(inputDialog);
            script.PlaceHolder = placeHolder;
            script.maxSize = maxSize;
            script.ConfirmCallBack = confirmCallBack;
        }


    }
}
