/*
 * Microphone queue list: RefreshList shows one row per user key, in the given order, using 16
 * fixed Item rows from the prefab.
 */
using System.Collections.Generic;
using Game.Client.Mono.Public;
using Game.Client.Mono.Widget;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Client.Mono.Game
{
	/// <summary>
	/// 排麦
	/// </summary>
	internal class MicQueueDialog : DialogBase
	{
		// Use this for initialization
		void Start()
		{
			base.Start();
		}
		
		//---------------------------PUBLIC------------------------------
		/// <summary>
		/// 刷新玩家列表
		/// </summary>
		/// <param name="list"></param>
		public void RefreshList(List<int> list)
		{
			// Rows beyond list.Count are hidden, and entries past the sixteenth are not shown.
			// Each shown key must exist in DataRuntime.UserDataMap, and its head image index must
			// exist in PropMap.
			for (int i = 0; i < 16;i++)
			{
				var item = transform.Find(string.Format("Dialog/ScrollView/Viewport/Content/Item{0}", i + 1));
				item.gameObject.SetActive(i < list.Count);

				if (i >= list.Count)
				{
					continue;
				}

				var userData = DataRuntime.UserDataMap[list[i]];
				LoadImage.LoadTexture(DataRuntime.PropMap[userData._headImageIndex]._icon, item.Find("Head").gameObject);
				item.Find("NickName").GetComponent<Text>().text = userData._nickname;
				item.Find("Sign").GetComponent<Text>().text = string.Format("ID: {0}", userData._id);
			}
		}
	}
}
