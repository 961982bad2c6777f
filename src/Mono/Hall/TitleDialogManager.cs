/*
 * Builds the title dialog from DataRuntime.AchieveList. For each achievement it clones an icon row
 * and a list row from hidden templates, then adds one TitleItem per title level under the list.
 * Titles the user has not reached are grayed with one shared material, which also turns off their
 * click.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Game.Client.Mono.Public;
using Game.Client.Mono.Widget;

namespace Game.Client.Mono.Hall
{
    public class TitleDialogManager : DialogBase
    {
        public Transform Content;
        public GameObject AchieveTemplate;
        public GameObject ListTemplate;

        Material grayMaterial;
        public Material GrayMaterial
        {
            get
            {
                // Created on first use, then shared by every grayed title.
                if (!grayMaterial)
                {
                    grayMaterial = new Material(Resources.Load<Shader>("Shader/UIMaskImageGray"));
                }
                return grayMaterial;
            }
        }


        // Use this for initialization
        void Start()
        {
            base.Start();
            // The templates are hidden so that only their clones appear in Content.
            AchieveTemplate.gameObject.SetActive(false);
            ListTemplate.gameObject.SetActive(false);
            Init(DataRuntime.AchieveList);
        }

        void Init(List<AchieveData> achieveList)
        {
            foreach (AchieveData achieve in achieveList)
            {
                var achieveGo = Instantiate(AchieveTemplate, Content);
                achieveGo.gameObject.SetActive(true);
                LoadImage.LoadTexture(achieve._icon, achieveGo, this);

                var listGo = Instantiate(ListTemplate, Content);
                listGo.gameObject.SetActive(true);

                //显示这个成就下的所有称号
                foreach(TitleData titleData in achieve._titles)
                {
                    AddTitle(achieve._id, titleData._level, listGo.transform, titleData._icon);
                }
            }
        }

        void AddTitle(int achieveID, int level, Transform parent, string path)
        {
            // The title index is the plain sum, e.g. achievement 100 with level 3 gives 103; it
            // names the GameObject and is the value TitleItem sends when clicked.
            int index = achieveID + level;
            var titleItem = new GameObject(index.ToString()).AddComponent<TitleItem>();
            titleItem.TitleIndex = index;
            // The Image must exist before SetDisable runs, because SetDisable reads it with
            // GetComponent.
            titleItem.gameObject.AddComponent<Image>();
            titleItem.transform.SetParent(parent);

            LoadImage.LoadTexture(path, titleItem.gameObject, this);

            //若没有达成就显示为灰色
            if (!DataRuntime.MyTitles.ContainsKey(achieveID) || DataRuntime.MyTitles[achieveID] < level)
            {
                // Example: MyTitles[100] = 2 grays level 3 but not level 2, and an achievement
                // missing from MyTitles grays all of its levels.
                titleItem.SetDisable(GrayMaterial);
            }

            titleItem.gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
            titleItem.gameObject.GetComponent<RectTransform>().localPosition = Vector3.zero;
        }

    }
}
