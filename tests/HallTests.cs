/*
 * Tests table lists, table creation and joining in the hall. Bot clients on the same server make
 * and fill tables before or after the Session logs in as a visitor. Each test then drives list
 * paging, create dialogs, passwords, open-URI links or invites, and checks whether the player
 * reaches the Game scene with the right room shown or stays in the Hall. VIP is granted with a
 * pushed prop update and awaited through _vipDueTime before VIP-only steps. Waits pass a bound to
 * Until or UntilShows, and failures print the dump from Show.
 */
using System;
using System.Linq;
using Game.Client;
using Game.Client.Mono.Game;
using Game.Client.Mono.Hall;
using Game.Client.Mono.Public;
using UnityEngine;
using UnityEngine.UI;
using Werewolf;
using Xunit;

public class HallTests
{
    /// <summary>
    /// Room1 holds the preset tables' list content and Room3 the user-defined tables' list content.
    /// </summary>
    const string Room1 = "CanvasHall/PageContent/Room1/Viewport/Content", Room3 = "CanvasHall/PageContent/Room3/Viewport/Content";

    /// <summary>
    /// The number of TableItem components is the number of tables the list shows.
    /// </summary>
    static TableItem[] Items(Session s, string room) => s.Find(room).GetComponentsInChildren<TableItem>();

    // A bot at a new table of the preset type 1 (4 seats) in room 1, or of the given user-defined data in room 3.
    static int NewTable(Bot b, TableData data = null)
    {
        // Without data the table goes to room 1 with an empty TableData, and with data to room 3.
        // The id comes from the server's echoed reply.
        b.Send(new CreateTableMessage { _roomId = data == null ? 1 : 3, _roomTypeId = 1, _tableData = data ?? new TableData() });
        return b.Wait<CreateTableMessage>()._tableData._id;
    }

    // Visitor login, then a frame for the hall's Start (rooms, tabs, the first table list).
    static void Login(Session s) { s.Login(); s.Frames(2); }

    // The Game scene with the room's id (or name) shown.
    static bool InGame(Session s, string room = null) =>
        s.Until(() => SceneController.CurrentScene == SceneType.Game && s.Shows("CanvasGame/RoomNumberBox/RoomID [Text] \"" + (room ?? RoomManager.TableID.ToString()) + "\""), 15);

    /// <summary>
    /// 86400 seconds of VIP; callers wait until _vipDueTime is past now before using it.
    /// </summary>
    static void Vip(Session s) => s.Server.Console("push MyPropUpdate @" + DataRuntime.UserData._id + " propId=-5 realCount=86400");

    [Fact]
    public void RoomTabsAndPagedTableLists()
    {
        using var s = new Session();
        // 41 tables are one more than a 40-table page, so page 2 holds exactly one.
        var bots = Enumerable.Range(0, 41).Select(i => new Bot(s)).ToList();
        int first = bots.Select(b => NewTable(b)).ToList()[0];
        Login(s);
        // Tables made before login must already be in the first list the hall loads.
        Assert.True(s.UntilShows(Room1 + "/TableItemPrefab(Clone)/TableID [Text] \"" + first + "\""), s.Show());
        Assert.Equal(40, Items(s, Room1).Length);
        string shown = s.Show();
        Assert.Contains("CanvasHall/TabContent/Item0 [Toggle] on", shown);
        Assert.Contains("CanvasHall/TabContent/Item2/Label1 [Text] \"自建房\"", shown);
        Assert.Contains("CanvasHall/PageContent/Room3/Viewport/Content/BtnCreate", shown);
        // The creating bot sits, so a 4-seat table shows 1/4.
        Assert.Contains(Room1 + "/TableItemPrefab(Clone)/PeopelNum [Text] \"1/4\"", shown);
        Assert.Contains(Room1 + "/TableItemPrefab(Clone)/Stage [Text] \"准备开始\"", shown);
        var drop = s.Find("CanvasHall/PageContent/Room1").GetComponent<DropRefresh>();
        var content = s.Find("CanvasHall/PageContent/Room1").GetComponent<ScrollRect>().content;
        // pull up: the next page (the 41st table); pull down: page 1 again, without the table that is gone
        Assert.True(s.Until(() => { content.anchoredPosition = new Vector2(0, 1); drop.OnEndDrag(null); return Items(s, Room1).Length == 41; }, 20));
        // Disposing the first bot removes its table from the server.
        bots[0].Dispose();
        // y = −101 counts as pulling down, which reloads page 1; the retry ends once the gone
        // table's id has left the list.
        Assert.True(s.Until(() => { content.anchoredPosition = new Vector2(0, -101); drop.OnEndDrag(null); return Items(s, Room1).All(i => i.ID != first); }, 20));
        Assert.Equal(40, Items(s, Room1).Length);
        bots.ForEach(b => b.Dispose());
    }

    [Fact]
    public void SitCountsChangeOnTheTableItems()
    {
        using var s = new Session();
        using var a = new Bot(s);
        using var b = new Bot(s);
        int id = NewTable(a);
        Login(s);
        Assert.True(s.UntilShows("/PeopelNum [Text] \"1/4\""), s.Show());
        // A second bot joins and then leaves, and the shown count follows it: 1/4 → 2/4 → 1/4.
        b.Send(new JoinGameMessage { _tableId = id });
        Assert.True(s.UntilShows("/PeopelNum [Text] \"2/4\"", 3), s.Show());
        b.Dispose();
        Assert.True(s.UntilShows("/PeopelNum [Text] \"1/4\"", 3), s.Show());
    }

    [Fact]
    public void CreateAPresetTableAfterConfirmingItsPrice()
    {
        using var s = new Session();
        Login(s);
        const string types = "CanvasDialog/CreateTableDialogPrefab(Clone)/ItemList/ItemTemplate(Clone)";
        DataRuntime.SendMessage(new GoodsBuyMessage { _goodsId = 202, _count = 3 }); // 5 diamonds left
        s.Do("click CanvasHall/PageContent/Room2/Viewport/Content/BtnCreate");
        s.Frames(2);
        s.Do("click " + types + "#2"); // room 2's second type: 10 diamonds
        s.Do("call CanvasDialog/MessageDialog(Clone) HandleConfirm");
        // Three cards leave 5 diamonds, below the 10 this type costs, so creating fails and the
        // scene stays Hall.
        Assert.True(s.UntilShows("\"您的钻石不足\""), s.Show());
        Assert.True(s.Until(() => !s.Loading()) && SceneController.CurrentScene == SceneType.Hall);
        s.Do("call CanvasDialog/CreateTableDialogPrefab(Clone) Close");
        Assert.True(s.Until(() => !s.Shows("CreateTableDialogPrefab")));
        s.Do("click " + Room1 + "/BtnCreate");
        s.Frames(2);
        // Room 1's third type costs 100 gold, and confirming it enters the new table.
        s.Do("click " + types + "#3");
        Assert.True(s.UntilShows("确认花费<color='red'>100金币</color>创建房间"), s.Show());
        s.Do("call CanvasDialog/MessageDialog(Clone) HandleConfirm");
        Assert.True(InGame(s), s.Show());
        Assert.True(s.UntilShows("CanvasGame/Player12/SeatNumber"), s.Show());
        // 2,000 − 100 = 1,900 gold left after creating.
        Assert.Equal(1900, DataRuntime.UserData._money);
    }

    [Fact]
    public void CreateAUserDefinedTable()
    {
        using var s = new Session();
        Login(s);
        s.Do("click " + Room3 + "/BtnCreate");
        // Without VIP the user-defined create is refused with a message.
        Assert.True(s.UntilShows("只有VIP才能创建自建房"), s.Show());
        Vip(s);
        Assert.True(s.Until(() => DataRuntime.UserData._vipDueTime > DateTime.Now));
        s.Do("click " + Room3 + "/BtnCreate");
        const string d = "CanvasDialog/UserDefineTablePrefab(Clone)";
        s.Frames(2);
        // Confirming with an empty room name is refused before anything is sent.
        s.Do("call " + d + " HandleConfirm");
        Assert.True(s.UntilShows("房间名不能为空"), s.Show());
        s.Do("type " + d + "/Name 我的房");
        s.Do("type " + d + "/Password 123");
        // Raise the player count and the speaking seconds, and add the witch; the villager count
        // then reads 5.
        s.Do("call " + d + " HandlePlusPeople");
        s.Do("call " + d + " HandlePlusSpeakSecond");
        s.Do("click " + d + "/RoleList/Witch");
        Assert.Contains(d + "/VillageNumText [Text] \"5\"", s.Show());
        s.Do("call " + d + " HandleConfirm");
        Assert.True(InGame(s, "我的房"), s.Show());
        using var b = new Bot(s);
        // A separate bot lists room 3 to read back what the server stored for the new table.
        b.Send(new TablesMessage { _roomId = 3, _pageNumber = 1, _pageSize = 40 });
        TableData t = b.Wait<TablesMessage>(m => m._roomId == 3)._tables.Single();
        var config = new WerewolfConfig(t._config);
        // Expected values: name, password, 70 speaking seconds, 1 seated, and 10 players of whom 4
        // are werewolves and 5 villagers.
        Assert.Equal(("我的房", "123", 70, 1, 10, 4, 5), (t._name, t._password, (int)t._secondsSpeak, (int)t._sitCount, config.UserCount, config.WerewolfCount, config.VillagerCount));
    }

    [Fact]
    public void JoinALockedTableWithItsPassword()
    {
        using var s = new Session();
        using var b = new Bot(s);
        // A room-3 table with password 123, made before login so it is in the user-defined list.
        NewTable(b, new TableData { _name = "密室", _password = "123", _config = WerewolfConfig.GetTheConfig(5, 4, Role.Witch) });
        Login(s);
        Vip(s);
        Assert.True(s.Until(() => DataRuntime.UserData._vipDueTime > DateTime.Now));
        // Tab Item2 opens room 3's list.
        s.Do("click CanvasHall/TabContent/Item2");
        Assert.True(s.UntilShows("UserDefineTableItemPrefab(Clone)/TableID [Text] \"密室\""), s.Show());
        s.Do("click " + Room3 + "/UserDefineTableItemPrefab(Clone)");
        s.Frames(2);
        // The wrong password 12 is refused with 密码错误, and the same input dialog then takes 123.
        s.Do("type CanvasDialog/InputDialog(Clone)/Input 12");
        s.Do("call CanvasDialog/InputDialog(Clone) HandleConfirm");
        Assert.True(s.UntilShows("密码错误"), s.Show());
        s.Do("type CanvasDialog/InputDialog(Clone)/Input 123");
        s.Do("call CanvasDialog/InputDialog(Clone) HandleConfirm");
        Assert.True(InGame(s, "密室"), s.Show());
    }

    [Fact]
    public void ASharedTableLinkJoinsTheTable()
    {
        using var s = new Session();
        using var b = new Bot(s);
        int id = NewTable(b);
        // The table id is encrypted into the link's t parameter, and logging in with this open URI
        // joins that table directly.
        DataRuntime.OpenUri = "https://werewolf.example/table?t=" + Utilities.EncryptWithURL(id.ToString());
        Login(s);
        Assert.True(InGame(s), s.Show());
        Assert.Equal(id, RoomManager.TableID);
    }

    [Fact]
    public void InviteGiftCodeAwardsAndShare()
    {
        using var s = new Session();
        using var inviter = new Bot(s);
        using var invited = new Bot(s);
        Login(s);
        const string d = "CanvasDialog/InviteGiftDialog(Clone)";
        s.Do("call CanvasHall HandleShowInviteGift");
        s.Frames(2);
        // The inviter's user id is typed as the invitation code, and the confirm message that
        // follows is accepted.
        s.Do("type " + d + "/Send_Text " + inviter.User._id);
        s.Do("call " + d + " SendInvitationCode");
        s.Frames(2);
        s.Do("call CanvasDialog/MessageDialog(Clone) HandleConfirm");
        Assert.True(s.UntilShows(d + "/Dialog/SmallBox1/HeadBox/NameBox/Nickname [Text] \"" + inviter.User._nickname + "\""), s.Show());
        // Taking the first gift adds 10 diamonds, 20 → 30, and marks that box as taken.
        s.Do("call " + d + " GetGift1");
        Assert.True(s.UntilShows(d + "/Dialog/SmallBox1/NoGet"), s.Show());
        Assert.True(s.UntilShows("CanvasHall/DiamondNum [Text] \"30\""), s.Show());
        // Another bot names the player as its inviter, which makes a second reward of 10 diamonds
        // and 3 days of VIP pending.
        invited.Send(new InviteSetMessage { _myInvitationUserId = DataRuntime.UserData._id });
        Assert.True(s.UntilShows("未领取: <color=#ff0000>10</color>钻石, <color=#ff0000>3</color>天VIP"), s.Show());
        s.Do("call " + d + " GetGift2");
        Assert.True(s.UntilShows("已领取: <color=#ff0000>10</color>钻石, <color=#ff0000>3</color>天VIP"), s.Show());
        // Taking it gives 30 → 40 diamonds and shows the VIP mark.
        Assert.True(s.UntilShows("CanvasHall/DiamondNum [Text] \"40\""), s.Show());
        Assert.Contains("CanvasHall/VIP", s.Show());
        // The share callback prints its title, text and link, each carrying the player's id.
        Assert.Contains("WeChat share (scene 0): 玩家" + DataRuntime.UserData._id + "邀请你玩全民狼人杀 | 我的邀请码是" + DataRuntime.UserData._id + " | https://werewolf.example/invite?iu=" + DataRuntime.UserData._id,
            Session.Printed(() => s.Do("call " + d + " WeiXinCB")));
    }

    [Fact]
    public void NoticesSetTheHallTextOrToast()
    {
        using var s = new Session();
        Login(s);
        // Notice type 4 sets the hall's notice text. Type 5 only shows a toast, so the notice text
        // stays.
        s.Server.Console("push NotifyMessage MessageType=4 MessageString=今晚八点维护");
        Assert.True(s.UntilShows("CanvasHall/NoticeText [Text] \"今晚八点维护\""), s.Show());
        s.Server.Console("push NotifyMessage MessageType=5 MessageString=新活动上线");
        Assert.True(s.UntilShows("新活动上线"), s.Show());
        Assert.Contains("CanvasHall/NoticeText [Text] \"今晚八点维护\"", s.Show());
    }

    [Fact]
    public void TheListRefreshesEvery15Seconds()
    {
        using var s = new Session();
        using var b = new Bot(s);
        NewTable(b);
        Login(s);
        Assert.True(s.UntilShows("/PeopelNum [Text] \"1/4\""), s.Show());
        // When the bot leaves, its row first drops to 0/4 and then goes from the list on a later
        // refresh, within the wait bound of 20.
        b.Dispose();
        Assert.True(s.UntilShows("/PeopelNum [Text] \"0/4\""), s.Show());
        Assert.True(s.Until(() => Items(s, Room1).Length == 0, 20), s.Show());
    }

    [Fact]
    public void AFullTableLeavesThePlayerInTheHall()
    {
        using var s = new Session();
        var bots = Enumerable.Range(0, 4).Select(i => new Bot(s)).ToList();
        int id = NewTable(bots[0]);
        // Three bots join the first bot's table, filling all 4 seats.
        bots.Skip(1).ToList().ForEach(b => b.Send(new JoinGameMessage { _tableId = id }));
        Login(s);
        Assert.True(s.UntilShows("/PeopelNum [Text] \"4/4\""), s.Show());
        s.Do("click " + Room1 + "/TableItemPrefab(Clone)");
        // Clicking a full table shows loading, which closes with the player still in the Hall
        // after 10 more frames.
        Assert.True(s.Loading());
        Assert.True(s.Until(() => !s.Loading()), s.Show());
        s.Frames(10);
        Assert.Equal(SceneType.Hall, SceneController.CurrentScene);
        bots.ForEach(b => b.Dispose());
    }

    [Fact]
    public void ALinkToAGoneTableLeavesThePlayerInTheHall()
    {
        using var s = new Session();
        // No table 999 was made, so the link's join shows loading, fails, and leaves the player in
        // the Hall.
        DataRuntime.OpenUri = "https://werewolf.example/table?t=" + Utilities.EncryptWithURL("999");
        Login(s);
        Assert.True(s.Until(() => s.Loading()), s.Show());
        Assert.True(s.Until(() => !s.Loading()), s.Show());
        s.Frames(10);
        Assert.Equal(SceneType.Hall, SceneController.CurrentScene);
    }

    [Fact]
    public void AnInviteLinkOpensTheInviteGiftWithTheInviter()
    {
        using var s = new Session();
        // The open URI's iu value fills the invite dialog's code field once the hall has loaded.
        DataRuntime.OpenUri = "qmlrs://open?iu=10042";
        Login(s);
        Assert.True(s.UntilShows("CanvasDialog/InviteGiftDialog(Clone)/Send_Text [InputField] \"10042\""), s.Show());
    }
}
