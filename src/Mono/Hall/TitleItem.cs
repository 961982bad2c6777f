/*
 * A clickable title icon that sends an UpdateTitleMessage with TitleIndex for the current user.
 * isGet starts true and only SetDisable clears it, so once the gray material is swapped in, clicks
 * are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Game.Client.Mono.Public;

namespace Game.Client.Mono.Hall
{
    class TitleItem : MonoBehaviour, IPointerClickHandler
    {
        public int TitleIndex { get; set; }

        bool isGet = true;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isGet)
            {
                UpdateTitleMessage message = new UpdateTitleMessage();
                message._newTitle = TitleIndex;
                message._userId = DataRuntime.UserData._id;
                DataRuntime.SendMessage(message);
                Debug.LogFormat("Send UpdateTitleMessage. _newTitle={0}, _userId={1}", message._newTitle, message._userId);
                MessageBoxManager.ShowLoading("更换中");
            }
        }

        public void SetDisable(Material grayMaterial)
        {
            GetComponent<Image>().material = grayMaterial;
            isGet = false;
        }
    }
}
