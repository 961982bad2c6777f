/*
 * Shows two role cards and sends the chosen role as a Select action before closing. InitDialog
 * must run first, because it loads the card images and sets the two role bytes that the buttons
 * send.
 */
using Game.Client.Mono.Public;
using Game.Client.Mono.Widget;
using Werewolf;

namespace Game.Client.Mono.Game
{
    class ThiefSelectBox : DialogBase
    {
        byte Role1;

        byte Role2;

        public void OnRole1()
        {
            RoomManager.SendPlayerAction(GameAction.Select, Role1);
            Close();
        }

        public void OnRole2()
        {
            RoomManager.SendPlayerAction(GameAction.Select, Role2);
            Close();
        }

        public void OnNoSelect()
        {
            // Declining sends Werewolf only when both offered cards are Werewolf; otherwise it
            // sends Thief.
            if (Role1 == (byte)Role.Werewolf && Role2 == (byte)Role.Werewolf)
            {
                RoomManager.SendPlayerAction(GameAction.Select, (byte)Role.Werewolf);
            }
            else
            {
                RoomManager.SendPlayerAction(GameAction.Select, (byte)Role.Thief);
            }
            Close();
        }

        public void InitDialog(byte role1, byte role2)
        {
            LoadImage.LoadTexture(string.Format("Card/Large/{0}.png", AppConfig.GetRoleAssetsName(role1)), transform.Find("Dialog/Role1").gameObject);
            LoadImage.LoadTexture(string.Format("Card/Large/{0}.png", AppConfig.GetRoleAssetsName(role2)), transform.Find("Dialog/Role2").gameObject);
            Role1 = role1;
            Role2 = role2;
        }

    }
}
