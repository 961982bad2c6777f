/*
 * One row in the followed-users list: AttentionListDialogManager fills its labels and UserID, and
 * a click opens a personal-info dialog for that user.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Game.Client.Mono.Hall
{
    class AttentionItem : MonoBehaviour, IPointerClickHandler
    {
        public int UserID { get; set; }
        public Text NickName;
        public Text Sign;
        public Image Head;
        public Text Distance;

        public void OnPointerClick(PointerEventData eventData)
        {
            PersonalInfoDialogManager dialog = Public.DialogManager.CreateDialog(CanvasHall.Instance.PersonalInfoDialogPrefab);
            dialog.UserID = UserID;
        }
    }
}
