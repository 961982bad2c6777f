/*
 * Keeps toggles named Item0, Item1 and so on in step with a PageView: a page change turns on the
 * matching toggle, and SetPageIndex sends the selected toggle's number back as a page request.
 */
using Game.Client;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Client.Mono.Widget
{
public class PageTabCtrl : MonoBehaviour
{
    public PageView pageView;

    private void Awake()
    {
        // Assignment replaces any handler already on OnPageChanged, and PageView calls it without
        // a null check.
        this.pageView.OnPageChanged = new Action<int>(this.SetItemOn);
    }

    private void SetItemOn(int _index)
    {
        this.transform.Find(string.Format("Item{0}", _index)).GetComponent<Toggle>().isOn = true;
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void SetPageIndex()
    {
        Toggle[] componentsInChildren = base.GetComponentsInChildren<Toggle>();
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            Toggle toggle = componentsInChildren[i];
            if (toggle.isOn)
            {
                // Skips the four-character prefix, so a toggle named Item2 requests page 2; a name
                // without a number there makes int.Parse throw.
                this.pageView.PageChanged(int.Parse(toggle.name.Substring(4)));
            }
        }
    }
}
}
