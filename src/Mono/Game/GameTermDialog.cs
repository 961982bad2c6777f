/*
 * Tabbed glossary of game slang, built like the rules dialog: StringMap maps each tab toggle's
 * name to a page of terms, and the scroll view's single Text shows the page of the active tab.
 * Start opens on Tab1, and TabChangeCB follows later toggle changes.
 */
using System.Collections.Generic;
using Game.Client.Mono.Public;
using Game.Client.Mono.Widget;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Client.Mono.Game {
    /// <summary>
    /// 游戏术语对话框
    /// </summary>
    public class GameTermDialog : DialogBase {

        /// <summary>
        /// There are three pages, Tab1 to Tab3, so the TabList toggles must carry exactly these
        /// names; any other name reaching TabChangeCB throws KeyNotFoundException. Each term is
        /// wrapped in a rich-text color tag to set it apart from its definition, so the target Text
        /// must have rich text enabled or the tags show as plain characters.
        /// </summary>
        Dictionary<string, string> StringMap = new Dictionary<string, string> {
            {"Tab1", "<color=#532B05>刀X号：</color>狼杀X号" +
                "\n<color=#532B05>出X号：</color>投票给X号" +
                "\n<color=#532B05>自刀：</color>狼人自杀，常用来骗女巫解药" +
                "\n<color=#532B05>跳XXX：</color>自认XXX身份" +
                "\n<color=#532B05>金水：</color>跳预言家的玩家验过的好人" +
                "\n<color=#532B05>查杀：</color>跳预言家的玩家验过的狼人" +
                "\n<color=#532B05>银水：</color>跳女巫的玩家救过的人" +
                "\n<color=#532B05>踩、丢水包：</color>质疑某人是狼人" +
                "\n<color=#532B05>自爆：</color>自认狼人身份，常用来跳过狼同伴及警长发言" +
                "\n<color=#532B05>滑水：</color>发言没有有效信息" +
                "\n<color=#532B05>退水：</color>参与警长竞选又退出" +
                "\n<color=#532B05>警上：</color>参与警长竞选的玩家" +
                "\n<color=#532B05>警下：</color>未参与警长竞选的玩家" +
                "\n<color=#532B05>警徽流：</color>预先留好警长遗言，避免狼持续自爆等情况无法留遗言" },

            {"Tab2", "<color=#532B05>撕警徽：</color>投票给警长" +
                "\n<color=#532B05>暗跳：</color>暗中自认身份" +
                "\n<color=#532B05>前置位：</color>相对较早发言的位置或某玩家的前一位玩家" +
                "\n<color=#532B05>后置位：</color>相对较晚发言的位置或某玩家的后一位玩家" +
                "\n<color=#532B05>接金水：</color>被发金水玩家认可发金水玩家的预言家身份" +
                "\n<color=#532B05>双金水：</color>两个跳预言家的玩家给同一个玩家发金水" +
                "\n<color=#532B05>捞、作好：</color>认为别人可能是好人" +
                "\n<color=#532B05>归票：</color>靠后发言的人总结发言，并号召指导大家的投票" +
                "\n<color=#532B05>分票：</color>提出新的质疑人选，试图将投票分散" +
                "\n<color=#532B05>狼坑：</color>某玩家认为的狼人列表" +
                "\n<color=#532B05>聊爆：</color>狼人说出了只有狼人才会说出的话" },

            {"Tab3", "<color=#532B05>对跳：</color>多个玩家同时跳一个身份" +
                "\n<color=#532B05>悍跳：</color>彪悍的跳，常指狼跳预言家" +
                "\n<color=#532B05>炸身份：</color>通过手段去试探某玩家的真实身份" +
                "\n<color=#532B05>反水：</color>被发金水后，不认可对方的预言家身份" +
                "\n<color=#532B05>归票位：</color>处在最后发言的位置" +
                "\n<color=#532B05>深水狼：</color>隐藏的很深，很少被怀疑的狼人" +
                "\n<color=#532B05>金刚狼：</color>跳好人身份且得到其他玩家信任的狼人" +
                "\n<color=#532B05>场外：</color>指游戏开始后除游戏以外，所有非游戏内的一切外在因素" +
                "\n<color=#532B05>贴脸发言：</color>通过非逻辑的方式（如情绪化发言、脏话、发誓）使自己在游戏过程中获益的发言。" +
                "本游戏不提倡此行为。" },
        };

        void Start() {
            base.Start();
            // Tab1 is switched on and its page written directly, so the dialog opens on the first
            // page whatever the toggle states in the prefab are.
            transform.Find("Dialog/TabList/Tab1").GetComponent<Toggle>().isOn = true;
            transform.Find("Dialog/ScrollView/Viewport/Content/Text").GetComponent<Text>().text = StringMap["Tab1"];
        }

        public void TabChangeCB() {
            var toggleGroup = transform.Find("Dialog/TabList").GetComponent<ToggleGroup>();
            // Reads the group's active toggles instead of the toggle that fired, so the same
            // callback can be wired to every tab's change event. When one tab turns off and
            // another turns on, the new tab's page ends up shown; if several were on, the last one
            // enumerated would win.
            var list = toggleGroup.ActiveToggles();
            foreach (var item in list) {
                transform.Find("Dialog/ScrollView/Viewport/Content/Text").GetComponent<Text>().text = StringMap[item.name];
            }
        }
    }
}
