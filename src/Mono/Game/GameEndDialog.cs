/*
 * Fills the end-of-game panel from an EndGameMessage. InitDialog sets the win, lose or end title,
 * covers the icon of each camp that did not win, fills seat cards for the werewolf, villager and
 * optional third-party camps, and writes the player's gold change. ShowCampCard fills each camp's
 * RoleBox slots and then calls CampCardQueued, which sizes the three camp panels and keeps the
 * player's own camp at the top. Every widget is found by a child path under "Dialog", so renaming
 * a node in the prefab breaks the matching Find. Chair IDs are zero-based and are shown plus one
 * as seat numbers.
 */
using System.Collections.Generic;
using Game.Client.Mono.Public;
using Game.Client.Mono.Widget;
using UnityEngine;
using UnityEngine.UI;
using Role = Werewolf.Role;

namespace Game.Client.Mono.Game {
    /// <summary>
    /// 游戏结束对话框
    /// </summary>
    public class GameEndDialog : DialogBase {

        public GameEndDialog() {

        }

        void Start() {
            base.Start();
        }

        /// <summary>
        /// 初始化弹窗
        /// </summary>
        public void InitDialog(EndGameMessage msg) {
            // ShowCampCard also runs the panel layout through CampCardQueued, so no separate
            // layout call follows.
            SetTitle(msg.IsWinner);
            SetGray(msg);
            ShowCampCard(msg);

            SetGold(msg);
        }

        /// <summary>
        /// 设置标题 胜利或失败 以及观战
        /// </summary>
        /// <param name="isWin"></param>
        void SetTitle(bool isWin) {
            // TitleWin follows the flag; on a win, TitleLose and TitleEnd are left as the prefab
            // has them.
            transform.Find("Dialog/TitleWin").gameObject.SetActive(isWin);
            if (!isWin)
            {
                // A losing seat below RoomConfig.UserCount is a player seat and gets the lose
                // title; seat IDs at or above UserCount get the neutral end title, the viewer case
                // named in the summary. This reads RoomManager.SeatID, while CampCardQueued uses
                // msg._chairId.
                transform.Find("Dialog/TitleLose").gameObject.SetActive(RoomManager.SeatID < RoomManager.RoomConfig.UserCount);
                transform.Find("Dialog/TitleEnd").gameObject.SetActive(RoomManager.SeatID >= RoomManager.RoomConfig.UserCount);
            }
        }
        /// <summary>
        /// 设置金币变化值
        /// </summary>
        /// <param name="msg"></param>
        void SetGold(EndGameMessage msg) {
            // GetMyRole yields only a camp (Werewolf, Villager or Cupido), so the path is built
            // from the asset name of that camp role, not the player's exact role.
            var roleTran = transform.Find(string.Format("Dialog/Info/{0}/Gold", AppConfig.GetRoleAssetsName((byte)GetMyRole(msg))));
            roleTran.gameObject.SetActive(true);
            var numTran = transform.Find(string.Format("Dialog/Info/{0}/Number", AppConfig.GetRoleAssetsName((byte)GetMyRole(msg))));
            numTran.gameObject.SetActive(true);
            // Non-negative amounts get an explicit plus sign, so 0 shows as "+0"; negative amounts
            // carry their own minus sign.
            var temp = string.Format("{0}{1}", msg._money >= 0 ? "+" : string.Empty, msg._money);
            numTran.GetComponent<Text>().text = temp;

            // Width is estimated at 38 units per character. Example: _money 120 gives "+120", 4
            // characters, width 152, so the gold icon moves by (40 - 152, 10) = (-112, 10) and the
            // number moves 152 left; "-30" gives width 114. The shifts are added to the current
            // local positions.
            float width = temp.Length * 38;
            roleTran.localPosition += new Vector3(40 - width, 10, 0);
            numTran.localPosition += new Vector3(-width, 0, 0);
        }

        /// <summary>
        /// 按阵营显示身份牌
        /// </summary>
        /// <param name="msg"></param>
        void ShowCampCard(EndGameMessage msg) {
            // Wolf1 is one shared slot, so individual cards start at Wolf2: wolfIndex is set to 1
            // and incremented before each use.
            int wolfIndex = 0;
            var wolfCamp = transform.Find("Dialog/Info/Werewolf");
            wolfIndex = 1;

            foreach (var item in msg._werewolves) {
                // Plain werewolves other than the thief's chair get no card of their own; their
                // seat numbers are appended, each with a trailing space, to Wolf1's text after
                // whatever the prefab already holds. Example: chairs 0 and 4 give "1号 5号 ".
                if (item.Value == Role.Werewolf && item.Key != msg._thiefChairId) {
                    //: Text
                    var temp = wolfCamp.Find("RoleBox/Wolf1/Text").GetComponent<Text>();
                    if (item.Key == msg._chairId) {
                        // The player's own seat is wrapped in a green rich-text colour tag.
                        temp.text = string.Format("{0}<color=#1ee832>{1}号</color> ", temp.text, item.Key + 1);
                    } else {
                        temp.text = string.Format("{0}{1}号 ", temp.text, item.Key + 1);
                    }
                    continue;
                }

                // Every other werewolf-camp entry, including a thief who took the werewolf card,
                // activates the next WolfN slot with its small role card and seat number. The
                // prefab must hold as many Wolf slots as such entries can occur.
                wolfIndex++;
                wolfCamp.Find(string.Format("RoleBox/Wolf{0}", wolfIndex)).gameObject.SetActive(true);
                LoadImage.LoadTexture(string.Format("Card/Small/{0}.png", AppConfig.GetRoleAssetsName((byte)item.Value)),
                    wolfCamp.Find(string.Format("RoleBox/Wolf{0}/Icon", wolfIndex)).gameObject);
                var target = wolfCamp.Find(string.Format("RoleBox/Wolf{0}/Text", wolfIndex)).GetComponent<Text>();
                target.text = string.Format("{0}号", item.Key + 1);
                if (item.Key == msg._chairId) {
                    // Nearly the same green as the #1ee832 tag used in Wolf1, applied to the whole
                    // Text.
                    target.color = new Color(0.13f, 0.91f, 0.2f);
                }

                //: Thief
                if (item.Key == msg._thiefChairId) {
                    // The Thief badge marks the card of whichever chair _thiefChairId names.
                    wolfCamp.Find(string.Format("RoleBox/Wolf{0}/Icon/Thief", wolfIndex)).gameObject.SetActive(true);
                }
            }

            var villagerCamp = transform.Find("Dialog/Info/Villager");
            // Only the keys are checked: Villager (reached here only for the thief's chair) and
            // WildChild get a Mortal card, and every other villager-camp role is treated as a god
            // and gets a God card.
            var typeDic = new Dictionary<Role, byte> {
                {Role.Villager, 1}, 
                {Role.WildChild, 2},
            };
            // As with the wolves, Mortal1 is the shared plain-villager slot, so Mortal cards start
            // at 2 while God cards start at 1.
            int cardIndex = 1;
            int godIndex = 0;
            foreach (var item in msg._villagers) {
                // Plain villagers other than the thief's chair are appended to Mortal1's text,
                // just as plain werewolves are to Wolf1.
                if (item.Value == Role.Villager && item.Key != msg._thiefChairId) {
                    var temp = villagerCamp.Find("RoleBox/Mortal1/Text").GetComponent<Text>();
                    if (item.Key == msg._chairId) {
                        temp.text = string.Format("{0}<color=#1ee832>{1}号</color> ", temp.text, item.Key + 1);
                    } else {
                        temp.text = string.Format("{0}{1}号 ", temp.text, item.Key + 1);
                    }

                    continue;
                }

                if (typeDic.ContainsKey(item.Value)) {
                    cardIndex++;
                    villagerCamp.Find(string.Format("RoleBox/Mortal{0}", cardIndex)).gameObject.SetActive(true);
                    LoadImage.LoadTexture(string.Format("Card/Small/{0}.png", AppConfig.GetRoleAssetsName((byte)item.Value)),
                        villagerCamp.Find(string.Format("RoleBox/Mortal{0}/Icon", cardIndex)).gameObject);
                    var target = villagerCamp.Find(string.Format("RoleBox/Mortal{0}/Text", cardIndex)).GetComponent<Text>();
                    target.text = string.Format("{0}号", item.Key + 1);
                    if (item.Key == msg._chairId) {
                        target.color = new Color(0.13f, 0.91f, 0.2f);
                    }
                    //: Thief
                    if (item.Key == msg._thiefChairId) {
                        villagerCamp.Find(string.Format("RoleBox/Mortal{0}/Icon/Thief", cardIndex)).gameObject.SetActive(true);
                    }
                } else {
                    godIndex++;
                                        villagerCamp.Find(string.Format("RoleBox/God{0}", godIndex)).gameObject.SetActive(true);
                    LoadImage.LoadTexture(string.Format("Card/Small/{0}.png", AppConfig.GetRoleAssetsName((byte)item.Value)),
                        villagerCamp.Find(string.Format("RoleBox/God{0}/Icon", godIndex)).gameObject);
                    var target = villagerCamp.Find(string.Format("RoleBox/God{0}/Text", godIndex)).GetComponent<Text>();
                    target.text = string.Format("{0}号", item.Key + 1);
                    if (item.Key == msg._chairId) {
                        target.color = new Color(0.13f, 0.91f, 0.2f);
                    }
                    //: Thief
                    if (item.Key == msg._thiefChairId) {
                        villagerCamp.Find(string.Format("RoleBox/God{0}/Icon/Thief", godIndex)).gameObject.SetActive(true);
                    }                 
                }
            }

            // The third-party panel is only activated when the message lists at least one
            // third-party seat; a null list counts as empty.
            if (msg._thirdParty != null && msg._thirdParty.Count > 0) {
                var cupidCamp = transform.Find("Dialog/Info/Cupido");
                cupidCamp.gameObject.SetActive(true);
                // Third cards have no shared slot, so numbering restarts at Third1, reusing
                // cardIndex.
                cardIndex = 0;
                foreach (var item in msg._thirdParty) {
                    cardIndex++;
                    cupidCamp.Find(string.Format("RoleBox/Third{0}", cardIndex)).gameObject.SetActive(true);
                    LoadImage.LoadTexture(string.Format("Card/Small/{0}.png", AppConfig.GetRoleAssetsName((byte)item.Value)),
                        cupidCamp.Find(string.Format("RoleBox/Third{0}/Icon", cardIndex)).gameObject);
                    var target = cupidCamp.Find(string.Format("RoleBox/Third{0}/Text", cardIndex)).GetComponent<Text>();
                    target.text = string.Format("{0}号", item.Key + 1);
                    if (item.Key == msg._chairId) {
                        target.color = new Color(0.13f, 0.91f, 0.2f);
                    }
                    //: Thief
                    if (item.Key == msg._thiefChairId) {
                        cupidCamp.Find(string.Format("RoleBox/Third{0}/Icon/Thief", cardIndex)).gameObject.SetActive(true);
                    }
                }

            }

            // Layout runs last, after every card slot is filled.
            CampCardQueued(msg);
        }

        /// <summary>
        /// 相应阵营标灰
        /// </summary>
        /// <param name="msg"></param>
        void SetGray(EndGameMessage msg) {
            // Each camp that does not equal _winners gets a cover image loaded onto its panel
            // Icon, so only the winning camp keeps its own icon; if _winners is none of the three,
            // all three are covered.
            if (msg._winners != Role.Werewolf) {
                //: Cover Wolf
                LoadImage.LoadTexture("GameEnd/ui_langren_jsyx9.png",
                    transform.Find("Dialog/Info/Werewolf/Icon").gameObject);
            }
            if (msg._winners != Role.Villager) {
                //: Cover Villager
                LoadImage.LoadTexture("GameEnd/ui_langren_jsyx10.png",
                    transform.Find("Dialog/Info/Villager/Icon").gameObject);
            }
            if (msg._winners != Role.Cupido) {
                //: Cover Cupido
                LoadImage.LoadTexture("GameEnd/ui_langren_jsyx11.png",
                    transform.Find("Dialog/Info/Cupido/Icon").gameObject);
            }
        }

        /// <summary>
        /// 获取自己的身份
        /// </summary>
        /// <param name="msg"></param>
        Role GetMyRole(EndGameMessage msg) {
            // Returns a camp marker, not the exact role: a chair in _werewolves gives Werewolf,
            // one in _villagers gives Villager, and any other chair, including one in no list, is
            // taken as Cupido.
            if (msg._werewolves.ContainsKey(msg._chairId)) {
                return Role.Werewolf;
            }
            if (msg._villagers.ContainsKey(msg._chairId)) {
                return Role.Villager;
            }
            return Role.Cupido;
        }

        /// <summary>
        /// 显示身份排队
        /// </summary>
        /// <param name="msg"></param>
        void CampCardQueued(EndGameMessage msg) {
            // Values are in the units of the panel RectTransforms; the inline notes give the parts
            // each one adds up from.
            float wolfHeight = 205;  // 狼人 200 + 5
            float margin = 20;      // 卡排col边距
            float addend = 55;      // 加金币height 50 + 5

            // Without a third party, the camp panel height becomes (205 * 3 + 20) / 2 = 317.5, and
            // the Villager panel is 55 taller for its gold row.
            if (msg._thirdParty == null || msg._thirdParty.Count == 0) {
                wolfHeight = (wolfHeight * 3 + margin) / 2;
            }
            float offset = 0;       // 位移值
            // Player seats use their own camp; seats at or above UserCount use the winning camp
            // instead.
            Role camp = msg._chairId < RoomManager.RoomConfig.UserCount ? GetMyRole(msg) : msg._winners;
            // The chosen camp's panel stays in place at the top, so offset starts at that panel's
            // height, with the Villager panel addend taller.
            offset = camp == Role.Villager ? wolfHeight + addend : wolfHeight;

            transform.Find("Dialog/Info/Werewolf").GetComponent<RectTransform>().sizeDelta =
                new Vector2(transform.Find("Dialog/Info/Werewolf").GetComponent<RectTransform>().sizeDelta.x, wolfHeight);
            transform.Find("Dialog/Info/Villager").GetComponent<RectTransform>().sizeDelta =
                new Vector2(transform.Find("Dialog/Info/Villager").GetComponent<RectTransform>().sizeDelta.x, wolfHeight + addend);
            transform.Find("Dialog/Info/Cupido").GetComponent<RectTransform>().sizeDelta =
                new Vector2(transform.Find("Dialog/Info/Cupido").GetComponent<RectTransform>().sizeDelta.x, wolfHeight);
            
            // The other panels are pushed down in the fixed order Werewolf, Villager, Cupido, each
            // one margin below the previous panel's bottom. Example with a third party and camp
            // Werewolf: offset 205, Villager moves down 225 and offset becomes 205 + 20 + 205 + 55
            // = 485, then Cupido moves down 505.
            if (camp != Role.Werewolf) {
                transform.Find("Dialog/Info/Werewolf").localPosition += new Vector3(0, -offset - margin, 0);
                offset = offset + margin + wolfHeight;
            }
            if (camp != Role.Villager) {
                transform.Find("Dialog/Info/Villager").localPosition += new Vector3(0, -offset - margin, 0);
                offset = offset + margin + wolfHeight + addend;
            }

            if (camp != Role.Cupido) {
                transform.Find("Dialog/Info/Cupido").localPosition += new Vector3(0, -offset - margin, 0);
            }
        }
    }
}
