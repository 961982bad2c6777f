/*
 * Role help screen: each button calls ShowRoleInfoDialog with a role's numeric value. That call
 * opens an info dialog from InfoPre, loads the role's large card image and shows its description
 * from RoleMap.
 */
using System.Collections.Generic;
using Game.Client.Mono.Public;
using Game.Client.Mono.Widget;
using UnityEngine;
using UnityEngine.UI;
using Role = Werewolf.Role;

namespace Game.Client.Mono.Game {
    /// <summary>
    /// 游戏帮助 控制台
    /// </summary>
    public class HelpControl : DialogBase {
        public GameObject InfoPre;
        public GameObject TextPre;

        /// <summary>
        /// Each description gives the role's camp and skill, including the thief's two extra cards
        /// and the cupid's third-party rule; a role missing from this map cannot be shown.
        /// </summary>
        Dictionary<Role, string> RoleMap = new Dictionary<Role, string> {
            {Role.Villager, "阵营：好人阵营、民\n" +
        "技能：无。村民所能做的就是上警、发言及放逐投票。"},
            {Role.Werewolf, "阵营：狼人阵营\n" +
        "技能：拥有狼刀。每个夜晚的狼人行动阶段，所有拥有狼刀的玩家会统一意见并残忍地杀害一个玩家，" +
                "也可选择弃刀。意见不一致也将导致弃刀。"},
            { Role.Witch, "阵营：好人阵营、神\n" +
        "技能：每局仅有解药和毒药各一瓶；每个夜晚在狼人之后行动。解药可解救被狼刀杀死的玩家；毒药在夜晚可毒杀一人出局。" +
                "每晚最多只能施药一次；仅在首晚可以使用解药自救；解药使用后夜间无法再得知狼人杀死的玩家。"},
            { Role.Seer, "阵营：好人阵营、神\n" +
        "技能：每晚可查验一人是否拥有狼刀。"},
            { Role.Guard, "阵营：好人阵营、神\n" +
        "技能：守卫每晚可守一名玩家，该玩家即使被狼刀杀害，也不会死亡。守卫可以守自己；" +
                "但守卫不得连续两晚守同一个人。" +
        "\n注意：本游戏采用守卫女巫可同守同救规则。"},
            { Role.Hunter, "阵营：好人阵营、神\n" +
        "技能：拥有猎枪，临死前可以射杀一人出局。被女巫毒杀出局、情侣殉情出局，则无法发动技能。"},
            { Role.Thief, "阵营：开局后根据发牌选择\n" +
        "技能：在发牌前，整个游戏会多加入两张村民牌。第一个晚上，拿到盗贼牌的玩家将在多出的两张牌中进行身份选择。" +
                "两张牌中有狼人阵营牌的话，只能选择狼人阵营牌；两张牌是野孩子及一张好人阵营牌的话，只能选择野孩子牌；" +
                "选择后将一直使用该身份。\n" },
            { Role.Idiot, "阵营：好人阵营、神\n" +
        "技能：被放逐投票后，白痴亮出身份，并不会被放逐出局。但在此之后，不能再投票，不能被投票，也不能发言，" +
                "但可以在他人发言时进行文字发言。无论在被放逐投票前后，其他情况出局都会让白痴出局。" },
            { Role.Cupido, "阵营：阵营和情侣一致；人狼恋时属于第三方阵营\n" +
        "技能：在第一个晚上，指定两名玩家成为情侣(可选自己)。两名情侣中的一个死亡出局时，" +
                "另一名也立即殉情死亡出局；放逐投票时，一名情侣不得把票投给另一名情侣。" +
                "如果两名情侣分别属于狼人阵营和好人阵营（人狼恋），那么丘比特和情侣将组成第三方阵营，" +
                "这个阵营的胜利条件是，其余所有玩家都出局。\n" +
                "注意：\n1：丘比特和狼人阵营的一员成为情侣也属于人狼恋\n" +
                "2：没有人狼恋且狼人屠边时，丘比特不是民也不是神\n" +
                "3：一局游戏中，不建议野孩子和丘比特同时出现"},
            { Role.WildChild, "阵营：变身前属于好人阵营之村民，变身后属于狼人阵营\n" +
        "技能：第一个夜晚，野孩子将选择一个榜样。当榜样以任何形式出局时，野孩子在下一个夜晚到来时，" +
                "变身为一名狼人，获得狼刀并参与狼人行动，胜利目标也和狼人阵营一致。\n" +
                "注意：一局游戏中，不建议野孩子和丘比特同时出现\n" },

    };
        
        void Start() {
            base.Start();
        }

        public void ShowRoleInfoDialog(int _index) {
            Debug.LogFormat("ShowRoleInfoDialog{0}", _index);
            // The new dialog is filled in place, and this class keeps no reference to it.
            GameObject dialog = DialogManager.CreateDialog(InfoPre);
            // The index is narrowed to byte for the asset-name lookup and then cast to Role for
            // the description, so it must be a Role value present in RoleMap, or the lookup throws
            // KeyNotFoundException. Values above 255 wrap under the default unchecked cast.
            LoadImage.LoadTexture(string.Format("Card/Large/{0}.png", AppConfig.GetRoleAssetsName((byte)_index)), 
                dialog.transform.Find("Dialog/Icon").gameObject);
            dialog.transform.Find("Dialog/ScrollView/Viewport/Content/Text2").GetComponent<Text>().text = RoleMap[(Role)(byte)_index];
        }
    }
}
