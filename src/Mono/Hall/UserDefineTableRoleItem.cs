/*
 * A role icon in the user-defined table dialog. Start sets its look from IsChecked: full colour at
 * 1.1 scale, or gray material at normal scale. A click on a role beyond Werewolf asks
 * Manager.OnRoleCheckChange, and IsChecked flips only when the manager agrees, so the dialog's
 * counts and this icon stay in step.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Game.Client.Mono.Public;
using Werewolf;

namespace Game.Client.Mono.Hall
{
    class UserDefineTableRoleItem : MonoBehaviour, IPointerClickHandler
    {
        public UserDefineTableDialogManager Manager { get; set; }

        public byte RoleIndex { get; set; }

        public bool IsChecked { get; set; }

        Image image;
        RectTransform rect;

        Vector3 selectedSize = new Vector3(1.1f, 1.1f, 1.1f);

        void Start()
        {
            image = GetComponent<Image>();
            rect = GetComponent<RectTransform>();
            Debug.Log(string.Empty, this.rect);
            InitMaterial();
        }

        void InitMaterial()
        {
            if (IsChecked)
            {
                image.material = null;
                rect.localScale = selectedSize;
            }
            else
            {
                // Manager must be set before Start because the gray material comes from it;
                // InitRoleList sets it right after AddComponent.
                image.material = Manager.GrayMaterial;
                rect.localScale = Vector3.one;
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (RoleIndex > (byte)Role.Werewolf)
            {
                var result = Manager.OnRoleCheckChange(RoleIndex, !IsChecked);
                if (result)
                {
                    IsChecked = !IsChecked;
                    InitMaterial();
                }
            }
        }
    }
}
