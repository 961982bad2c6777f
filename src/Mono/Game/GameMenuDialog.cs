/*
 * Drop-down room menu that grows its MenuBox vertically on open, opens one of six dialog prefabs
 * from its buttons, and then shrinks and destroys itself. Start sets the starting height and
 * target, Update moves toward the target each frame, and CloseDialog sets a target of zero that
 * ends in Destroy.
 */
using Game.Client.Mono.Public;
using Game.Client.Mono.Widget;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Client.Mono.Game {
	public class GameMenuDialog : MonoBehaviour {
	    /// <summary>
	    /// Prefabs passed to DialogManager.CreateDialog by the button handlers below.
	    /// </summary>
	    public GameObject SettingPre;
        public GameObject GameRule;
        public GameObject HelpPre;
        public GameObject GameTerm;
        public GameObject AboutPre;
		public GameObject FeedbackPre;

		public object LoadTexture { get; private set; }

		/// <summary>
		/// BoxScale is the target vertical scale. The box moves 1/Speed = 5 units of scale per
		/// second, so opening from 0.2 to 1 takes 0.16 s and closing from 1 takes 0.2 s.
		/// </summary>
		float BoxScale = 0.2f;
		float Speed = 0.2f;
		// Use this for initialization
		void Start () {
			Transform box = this.transform.Find("MenuBox");
			RectTransform rectBox = box.GetComponent<RectTransform>();
			rectBox.localScale = new Vector3(1,BoxScale,1);
			ShowDialog();
		}
		
		// Update is called once per frame
		void Update () {
			Transform box = this.transform.Find("MenuBox");
			RectTransform rectBox = box.GetComponent<RectTransform>();
			if(rectBox.localScale.y != BoxScale)
			{
				rectBox.localScale = Vector3.MoveTowards(rectBox.localScale , new Vector3(1,BoxScale,1) , Time.deltaTime*(1/Speed));

				// Only a close (target 0) reaches zero, and that removes the whole menu object.
				if(rectBox.localScale.y <= 0 )
				{
					Destroy(gameObject);
				}
			}
		}

		//显示
		private void ShowDialog()
		{
			BoxScale = 1;
		}

		//关闭
		public void CloseDialog()
		{
			BoxScale = 0;
		}


		//--------------------自定义事件------------------------------

		//规则
		public void ButtonCB1()
		{
			// Each handler opens its dialog, records the click under its button label, and then
			// starts the close animation.
			Debug.Log("Btn1");
            DialogManager.CreateDialog(GameRule);
			AnalyticCustom.RoomMenuClick("按钮1");
			CloseDialog();
		}


		//玩法帮助
		public void ButtonCB2()
		{
			Debug.Log("Btn2");
		    DialogManager.CreateDialog(HelpPre);
			AnalyticCustom.RoomMenuClick("按钮2");
			CloseDialog();
		}

		//术语
		public void ButtonCB3()
		{
			Debug.Log("Btn3");
            DialogManager.CreateDialog(GameTerm);
			AnalyticCustom.RoomMenuClick("按钮3");
			CloseDialog();
		}
		
		//设置
		public void ButtonCB4()
		{
			Debug.Log("Btn4");
			DialogManager.CreateDialog(SettingPre);
			AnalyticCustom.RoomMenuClick("按钮4");
			CloseDialog();
		}

		//反馈
		public void ButtonCB5()
		{
			Debug.Log("Btn5");
			DialogManager.CreateDialog(FeedbackPre);
			AnalyticCustom.RoomMenuClick("按钮5");
			CloseDialog();
		}

        //关于
		public void ButtonCB6()
		{
			Debug.Log("Btn6");
            DialogManager.CreateDialog(AboutPre);
			AnalyticCustom.RoomMenuClick("按钮6");
			CloseDialog();
		}
    }
}
