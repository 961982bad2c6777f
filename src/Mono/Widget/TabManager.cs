/*
 * Shows one content object for the selected tab, pairing TabList and TabContentList by index.
 * Start builds the pairing, switches everything off, then turns on the tab and content at
 * InitActiveIndex. OnActive, called by TabItem, hides the previous content and shows the new one.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Game.Client.Mono.Widget
{
    [RequireComponent(typeof(ToggleGroup))]
    public class TabManager : MonoBehaviour
    {
        public List<GameObject> TabContentList;
        public List<Toggle> TabList;
        public short InitActiveIndex = 0;

        Dictionary<Toggle, GameObject> tabMap = new Dictionary<Toggle, GameObject>();

        void Start()
        {
            // With switch-off disallowed, clicking the active tab cannot leave every tab off.
            GetComponent<ToggleGroup>().allowSwitchOff = false;
            activeContent = TabContentList[InitActiveIndex];
            for (int i = 0; i < TabList.Count; i++)
            {
                // TabContentList needs at least as many entries as TabList.
                tabMap[TabList[i]] = TabContentList[i];
                TabList[i].isOn = false;
                TabContentList[i].SetActive(false);
            }
            TabList[InitActiveIndex].isOn = true;
            TabContentList[InitActiveIndex].SetActive(true);
        }

        GameObject activeContent;
        public void OnActive(Toggle toggle)
        {
            activeContent.SetActive(false);
            // The toggle must be one mapped in Start; any other toggle throws
            // KeyNotFoundException.
            activeContent = tabMap[toggle];
            activeContent.SetActive(true);
        }
    }
}
