/*
 * Shows a list of vote lines that destroys itself when clicked or after about five seconds.
 * AddItem clones the template object named "Text" into the scroll content and stacks each item
 * below the previous one.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.Client.Mono.Game
{
    public class VoteResult : MonoBehaviour, IPointerClickHandler
    {
        int ItemCount = 0;

        float timer = 5.0f;

        int _gap = 5;

        void Update()
        {
            timer -= Time.deltaTime;
            if(timer < 0)
            {
                Destroy(gameObject);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Destroy(gameObject);
        }

        public void AddItem(string vote)
        {
            Transform Content = transform.Find("Dialog/ScrollView/Viewport/Content");

            var go = Instantiate(transform.Find("Text").gameObject, Content);
            go.SetActive(true);
            // The new item is placed at minus the current content height, which is the bottom of
            // the items added so far.
            go.transform.localPosition = new Vector3(0, -Content.transform.GetComponent<RectTransform>().sizeDelta.y, 0);

            var rect = go.transform.GetComponent<RectTransform>();
            var text = go.GetComponent<Text>();
            text.text = vote;
            // The item height is set to the text's preferred height so that long lines are not cut
            // off.
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, text.preferredHeight);

            // Content grows by the item height plus a 5-unit gap, so the next item starts below
            // this one with that gap.
            Content.transform.GetComponent<RectTransform>().sizeDelta += rect.sizeDelta + new Vector2(0, _gap);

            ItemCount++;
        }
    }
}
