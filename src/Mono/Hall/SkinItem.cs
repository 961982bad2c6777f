/*
 * Handles a click on a skin tile. An owned skin (HasGetting) sends an UpdateSkinMessage for PropID
 * and shows a loading box, while an unowned one opens the shop dialog on its skin tab. In both
 * cases the owning ChangeSkinDialogManager is closed, so manager must be assigned before any
 * click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Game.Client.Mono.Public;

namespace Game.Client.Mono.Hall
{
    class SkinItem : MonoBehaviour, IPointerClickHandler
    {
        public int PropID { get; set; }

        public bool HasGetting { get; set; }

        public ChangeSkinDialogManager manager { get; set; }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (HasGetting)
            {
                UpdateSkinMessage message = new UpdateSkinMessage();
                message._userId = DataRuntime.UserData._id;
                message._newPropId = PropID;
                DataRuntime.SendMessage(message);
                Debug.LogFormat("Send UpdateSkinMessage. _userId={0}, _newPropId={1}", message._userId, message._newPropId);
                MessageBoxManager.ShowLoading("皮肤更换中");
            }
            else
            {
                var shopDialog = DialogManager.CreateDialog<ShopDialogManager>(manager.ShopDialogPrefab);
                shopDialog.InitTab = ShopDialogManager.FirstTab.Skin;
            }
            manager.Close();
        }
    }
}
