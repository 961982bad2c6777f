/*
 * Links one Toggle to a TabManager. The toggle joins the manager's ToggleGroup, and switching it
 * on tells the manager to show its content. It can also hide its first child's Image while the tab
 * is selected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Game.Client.Mono.Widget
{
    [RequireComponent(typeof(Toggle))]

    class TabItem : MonoBehaviour
    {
        public TabManager Manager;

        Toggle toggle;
        public bool HideBackgroundWhenActive = false;
        Image backgroundImage;

        void Start()
        {
            toggle = GetComponent<Toggle>();
            // The first child must carry an Image, since HideBackground uses it without a check.
            backgroundImage = transform.GetChild(0).GetComponent<Image>();
            toggle.onValueChanged.AddListener(OnChange);
            toggle.group = Manager.GetComponent<ToggleGroup>();
            HideBackground(toggle.isOn);            
        }

        void OnChange(bool isOn)
        {
            // Only switching on notifies the manager; switching off just updates the background.
            if (isOn)
            {
                Manager.OnActive(toggle);
            }
            HideBackground(isOn);
        }

        void HideBackground(bool isOn)
        {
            if (HideBackgroundWhenActive)
            {
                backgroundImage.enabled = !isOn;
            }
        }
    }
}
