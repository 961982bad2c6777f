/*
 * Tabbed rules dialog: StringMap holds the rules text for each tab, keyed by the tab toggle's
 * object name, and the scroll view's Text is switched to the active tab's entry. Start selects
 * Tab1 and shows its text; TabChangeCB is the toggle callback that follows later changes.
 */
using System.Collections.Generic;
using Game.Client.Mono.Public;
using Game.Client.Mono.Widget;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Client.Mono.Game {
	/// <summary>
    /// 游戏规则对话框
    /// </summary>
    public class GameRuleDialog : DialogBase {

        /// <summary>
        /// Keys must equal the names of the toggles under Dialog/TabList, since TabChangeCB indexes
        /// by item.name; a name with no entry throws KeyNotFoundException. The four entries cover
        /// the day and night flow, camp win conditions, sheriff voting and last words.
        /// </summary>
        Dictionary<string, string> StringMap = new Dictionary<string, string> {
            {"Tab1", "游戏由夜晚和白天交替组成，直到达成游戏胜利条件。\n\n" +
                "夜晚：\n狼人及拥有特殊能力的角色依次出场。\n\n" +
                "白天：\n由以下阶段组成：警长竞选(仅第一天)、宣布死讯、遗言(仅第一天)及发动技能、" +
                "发言和放逐投票、遗言及发动技能。\n\n" +
                "玩家一局掉线3次或累计掉线300秒以上，则算逃跑。\n逃跑后回到本局不能进行任何操作。\n" +
                "掉线、逃跑玩家的发言时间会缩减为不到10秒钟。"},
            {"Tab2", "狼人阵营：" +
                "\n所有村民出局或所有神民出局。" +
                "\n狼人阵营由狼人、狼王、隐狼、变身后的野孩子等角色组成。" +
                "\n注：狼王、隐狼、熊等角色将在后续版本推出。\n\n" +
                "好人阵营：" +
                "\n所有狼人阵营玩家出局。" +
                "\n好人阵营由神民和村民组成。" +
                "\n野孩子未变身前属于村民；熊是神；丘比特不是民也不是神。\n\n" +
                "第三方阵营：" +
                "\n其他所有玩家出局。" +
                "\n当丘比特将狼人阵营和好人阵营中各一员连成情侣时，丘比特和情侣组成第三方阵营。" +
                "\n特别提示：只有当第三方阵营全部出局时，好人阵营或狼人阵营才能获胜。" +
                "\n当只剩下丘比特和一名好人阵营未出局时，判定第三方阵营获胜。"},
            {"Tab3", "警长竞选、放逐投票若平票则进行平票PK发言及投票；" +
                "若再次平票则本局无警长或当天不放逐。\n\n" +
                "参加竞选的候选人（不论是否退警）没有投票权。\n\n" +
                "警长竞选过程中若有狼人自爆，则本局没有警长。\n\n" +
                "警长权利：最后一个发言、在放逐投票阶段有1.5票。\n\n" +
                "飞警徽：警长被狼杀死出局可选择下一任警长(即飞警徽)，其他出局方式无法选择继任者。"},
            {"Tab4", "所有白天被投票放逐出局的玩家都有遗言。\n\n" +
            "狼自爆出局都没有遗言。\n\n" +
            "除了狼自爆以外，第一天出局的玩家都有遗言，遗言顺序随机。\n\n" +
            "第二天及以后，被猎人、女巫、狼王使用技能出局的没有遗言。\n\n" +
            "被女巫毒杀出局的猎人、狼王都无法发动技能。"},
        };

        void Start() {
            base.Start();
            // The text is also set directly, so Tab1's content appears whether or not the toggle
            // change reaches TabChangeCB.
            transform.Find("Dialog/TabList/Tab1").GetComponent<Toggle>().isOn = true;
            transform.Find("Dialog/ScrollView/Viewport/Content/Text").GetComponent<Text>().text = StringMap["Tab1"];
        }

        public void TabChangeCB() {
            var toggleGroup = transform.Find("Dialog/TabList").GetComponent<ToggleGroup>();
            var list = toggleGroup.ActiveToggles();
            // ActiveToggles yields the toggles that are on. With one active, the loop sets its
            // text once; with none, the text stays unchanged.
            foreach (var item in list) {
                transform.Find("Dialog/ScrollView/Viewport/Content/Text").GetComponent<Text>().text = StringMap[item.name];
            }
        }
    }
}
