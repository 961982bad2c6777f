/*
 * Checks the game table scene from end to end: entering and seating, the ready state, dealing and
 * the game's end, chat, menus, props, muting, titles and rejoining after a restart. Each test logs
 * a Session in and seats bots, which speak the protocol directly, while the server's console
 * pushes messages and ends games. The scene is read through its text dump (Show, Shows), lookups
 * (Find) and what the bots receive. DealUntil restarts games until the engine gets a wanted role,
 * and Flies and Play follow the prop animations step by step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Client;
using Game.Client.Mono.Game;
using Game.Client.Mono.Public;
using Game.Client.Mono.Welcome;
using Game.Client.Mono.Widget;
using UnityEngine;
using UnityEngine.UI;
using Werewolf;
using Xunit;

// Issue "Game table": the engine player and bots (bare protocol clients) at a 4-seat table of the server stand-in.
public class GameTableTests
{
    // Everyone ready until the engine is dealt the role (Unknown: any); a game dealt otherwise is ended.
    static void DealUntil(Session s, Bot[] bots, Role role = Role.Unknown)
    {
        // The loop runs at least once; after that it repeats only while a wanted role is given and
        // not yet dealt, for up to 200 games. With Role.Unknown there is one deal, whatever the
        // role.
        for (int i = 0; i == 0 || role != Role.Unknown && GameData.Data._role != role && i < 200; i++)
        {
            // Each later pass first ends the game dealt before, so the table returns to sitting
            // and can be readied again.
            if (i > 0) s.Server.Console("end " + RoomManager.TableID + " Villager");
            Assert.True(s.Until(() => RoomManager.GameCurrentStatus == GameStatus.Sit));
            // EnterButton2CB readies the engine; the bots' ReadyMessages complete the table.
            s.Do("call CanvasGame EnterButton2CB");
            foreach (var b in bots) b.Send(new ReadyMessage());
            Assert.True(s.Until(() => GameData.Data._role != Role.Unknown), s.Show());
        }
        Assert.True(role == Role.Unknown || GameData.Data._role == role);
    }

    /// <summary>
    /// Stricter than a contains check: the line must be a chat item's Text and end with the whole
    /// quoted line, so a line that only contains the text fails.
    /// </summary>
    static bool Chat(Session s, string line) => s.Until(() => s.Show().Split('\n').Any(l => l.Contains("/ChatBoxItemPre(Clone)") && l.EndsWith("/Text [Text] \"" + line + "\"")));
    static string Text(Session s, string path) => s.Find(path).GetComponent<Text>().text;
    static Text Nickname(Session s, int seat) => s.Find($"CanvasGame/Player{seat}/HeadBox/NameBox/Nickname").GetComponent<Text>();
    static Vector3 At(Session s, string path) => s.Find(path).transform.localPosition;
    /// <summary>
    /// The local position the tests expect for the engine's own head, whatever seat it holds.
    /// </summary>
    static readonly Vector3 Bottom = new Vector3(0, -460, 0);

    [Fact]
    public void EnteringATableShowsItsSeatsNumberAndPlayers()
    {
        using var s = new Session();
        s.Login();
        var a = new Bot(s);
        // Bot a creates the table and sits first (Player1), b joins second (Player2), and the
        // engine, joining by message, is third.
        a.Send(new CreateTableMessage { _roomId = 1, _roomTypeId = 1 });
        int table = a.Wait<CreateTableMessage>()._tableData._id;
        var b = new Bot(s);
        b.Join(table);
        DataRuntime.SendMessage(new JoinGameMessage { _tableId = table });
        Assert.True(s.Until(() => RoomManager.RootCanvas && s.Shows("Player2/HeadBox/NameBox/Nickname [Text] \"" + b.User._nickname)), s.Show());
        Assert.Equal(4, s.Find("CanvasGame").GetComponentsInChildren<HeadBoxCtrl>().Length);
        Assert.Equal(table.ToString(), Text(s, "CanvasGame/RoomNumberBox/RoomID"));
        Assert.Equal(a.User._nickname, Nickname(s, 1).text);
        // The engine sat third, at Player3, and the table is turned so its own head is at the
        // bottom.
        Assert.Equal(0, Vector3.Distance(Bottom, At(s, "CanvasGame/Player3")));   // one's own seat at the bottom
        var c = new Bot(s);
        c.Join(table);
        // A player joining later is announced in the chat and takes seat 4.
        Assert.True(Chat(s, c.User._nickname + "进入房间"), s.Show());
        Assert.Equal(c.User._nickname, Nickname(s, 4).text);
    }

    [Fact]
    public void SitStandAndReadyShowOnTheHeads()
    {
        using var s = new Session();
        s.Login();
        var bots = s.AtTable(2);
        // Clicking an empty seat moves the engine there; its head then sits at the bottom and seat
        // 1 is left empty.
        s.Do("click CanvasGame/Player4");
        Assert.True(s.Until(() => Vector3.Distance(Bottom, At(s, "CanvasGame/Player4")) == 0), s.Show());
        Assert.True(Chat(s, DataRuntime.UserData._nickname + "在4号位置坐下"));
        Assert.False(s.Shows("Player1/HeadBox/NameBox"));
        // A bot that stands leaves its head empty.
        bots[0].Send(new StandMessage());
        Assert.True(s.Until(() => !s.Shows("CanvasGame/Player2/HeadBox/NameBox")), s.Show());
        // Neither seated player is ready yet, so both names show at alpha 0.5.
        var (other, own) = (Nickname(s, 3), Nickname(s, 4));   // not ready: half transparent
        Assert.Equal((0.5f, 0.5f), (other.color.a, own.color.a));
        bots[1].Send(new ReadyMessage());
        s.Do("call CanvasGame EnterButton2CB");
        // Once the bot and the engine are ready both names are fully opaque and the ready button
        // is hidden.
        Assert.True(s.Until(() => other.color.a == 1 && own.color.a == 1));
        Assert.False(s.Shows("ButtonEnter2"));
    }

    [Fact]
    public void StartDealAndTheThiefsChoice()
    {
        using var s = new Session();
        s.Login();
        // The table's name takes the place of its number in the room box.
        var bots = s.AtTable(3, new TableData { _name = "盗贼局", _config = WerewolfConfig.GetTheConfig(1, 1, Role.Thief, Role.Seer) });
        Assert.Equal("盗贼局", Text(s, "CanvasGame/RoomNumberBox/RoomID"));
        DealUntil(s, bots, Role.Thief);
        // The background ID starts with the table number followed by a dash.
        Assert.True(s.UntilShows("CanvasGame/Background/ID [Text] \"" + RoomManager.TableID + "-"), s.Show());
        Assert.True(Chat(s, "您的职业是 盗贼"), s.Show());
        Assert.True(s.Shows("CanvasGame/Player1/RoleCard"));
        // This broadcast stage, with to0 1 and to1 2, opens the thief's choice between two cards.
        s.Server.Console("push GameActionMessage _action=255 _stage=10 _to0=1 _to1=2");
        Assert.True(s.UntilShows("ThiefSelectDialog(Clone)/Dialog/Role2"), s.Show());
        s.Do("call CanvasDialog/ThiefSelectDialog(Clone) OnRole2");
        Assert.True(Chat(s, "<color=#00FFFF>你的职业发生变更</color>"), s.Show());
        s.Server.Console("end " + RoomManager.TableID + " Werewolf");   // the thief now counts as a werewolf
        // The thief is listed with the werewolves as Wolf2, and the engine's camp wins.
        Assert.True(s.UntilShows("Info/Werewolf/RoleBox/Wolf2/Icon/Thief"), s.Show());
        Assert.True(s.Shows("Dialog/TitleWin"));
    }

    [Fact]
    public void GameEndShowsCampsAndGoldThenContinues()
    {
        using var s = new Session();
        s.Login();
        var bots = s.AtTable(3);
        DealUntil(s, bots);
        // The end is pushed so that the engine's camp loses, whichever role it was dealt.
        bool wolf = GameData.Data._role == Role.Werewolf;
        int gold = DataRuntime.UserData._money;
        s.Server.Console("end " + RoomManager.TableID + (wolf ? " Villager" : " Werewolf"));
        Assert.True(s.UntilShows("GameEndDialog(Clone)/Dialog/TitleLose"), s.Show());
        Assert.False(s.Shows("TitleWin"));
        string camp = wolf ? "Werewolf" : "Villager";
        // The engine's camp lists seat 1 (1号) among its roles.
        Assert.Contains(s.Show().Split('\n'), l => l.Contains($"Info/{camp}/RoleBox/") && l.Contains("1号"));
        // Even the losing side gets +20 gold, and the user's money rises by the same amount.
        Assert.Equal("+20", Text(s, $"CanvasDialog/GameEndDialog(Clone)/Dialog/Info/{camp}/Number"));
        Assert.Equal(gold + 20, DataRuntime.UserData._money);
        Assert.True(Chat(s, "本局游戏结束," + (wolf ? "好人" : "狼人") + "阵营胜利"));
        // A frame passes before the dialog's close is called.
        s.Frames(1);
        s.Do("call CanvasDialog/GameEndDialog(Clone) OnClose");   // continue
        Assert.True(s.Until(() => !s.Shows("GameEndDialog")), s.Show());
        // After continuing, the second enter button reads 准备 (ready) again.
        Assert.Equal("准备", Text(s, "CanvasGame/ButtonEnter2/Text"));
    }

    [Fact]
    public void ChatGoesToEveryPlayerWithItsSeat()
    {
        using var s = new Session();
        s.Login();
        var bots = s.AtTable(2);
        s.Do("type CanvasGame/Send_Text 大家好");
        s.Do("call CanvasGame SendMessageButtonCB");
        Assert.True(Chat(s, "<color=#7BF67B>1号</color>:大家好"));
        // The engine's chat reaches the others with its 0-based seat, 0.
        Assert.Equal(0, bots[1].Wait<ChatMessage>()._chairId);
        // A bot's chat with _chairId 1 shows as 2号, without the colour given to the engine's own
        // seat.
        bots[0].Send(new ChatMessage { _chairId = 1, _content = "你好" });
        Assert.True(Chat(s, "2号:你好"), s.Show());
    }

    [Fact]
    public void MenusRulesTermsHelpSettingsShareAndLeave()
    {
        using var s = new Session();
        s.Login();
        var bots = s.AtTable(1);
        // Each pair maps a menu button number to the dialog it opens; opening a dialog also closes
        // the menu.
        foreach (var (button, dialog) in new[] { (1, "GameRule"), (3, "GameTerm"), (2, "HelpPre"), (4, "SettingPre") })
        {
            s.Do("call CanvasGame MenuBoxButtonCB");
            s.Frames(1);
            s.Do("call CanvasDialog/MenuBoxPre(Clone) ButtonCB" + button);
            Assert.True(s.Until(() => s.Shows($"CanvasDialog/{dialog}(Clone)") && !s.Shows("MenuBoxPre")), s.Show());
        }
        foreach (var dialog in new[] { "GameRule", "GameTerm" })
        {
            // The click selects the second tab, and TabChangeCB is called so the dialog shows that
            // tab's text.
            s.Do($"click CanvasDialog/{dialog}(Clone)/Dialog/TabList/Tab2");
            s.Do($"call CanvasDialog/{dialog}(Clone) TabChangeCB");
        }
        Assert.True(s.Shows("GameRule(Clone)/Dialog/ScrollView/Viewport/Content/Text [Text] \"狼人阵营："));
        Assert.True(s.Shows("GameTerm(Clone)/Dialog/ScrollView/Viewport/Content/Text [Text] \"<color=#532B05>撕警徽："));
        s.Do("call CanvasDialog/HelpPre(Clone) ShowRoleInfoDialog 9");
        Assert.True(s.Shows("Content/Text2 [Text] \"阵营：开局后根据发牌选择"));
        Assert.True(s.Shows("SettingPre(Clone)/Music [Toggle] on"));
        // The share is checked through what it prints: the invitation text and a link with the
        // table number passed through Utilities.EncryptWithURL.
        string shared = Session.Printed(() => s.Do("call CanvasGame ShareButtonCB"));
        Assert.Contains($"{DataRuntime.UserData._nickname}邀请你加入{RoomManager.TableID}号房间", shared);
        Assert.Contains("table?t=" + Utilities.EncryptWithURL(RoomManager.TableID.ToString()), shared);
        // Leaving goes through a confirm dialog; the bots then get a JoinGameMessage for the
        // engine's user with a negative table id.
        s.Do("call CanvasGame BackButtonCB");
        s.Frames(1);
        s.Do("call CanvasDialog/SendActionDialog(Clone) OnButtonCB1");
        Assert.True(s.Until(() => s.Shows("CanvasHall")), s.Show());
        Assert.True(bots[0].Wait<JoinGameMessage>(m => m._userId == DataRuntime.UserData._id)._tableId < 0);
    }

    [Fact]
    public void PropsAndBadgesFlyFromHeadToHead()
    {
        using var s = new Session();
        s.Login();
        var bots = s.AtTable(3);
        int gold = DataRuntime.UserData._money;
        // Clicking another player's head opens its info dialog with the gifts for sale.
        s.Do("click CanvasGame/Player2");
        Assert.True(s.UntilShows("UserInfoDialog(Clone)/GiftList/GiftItemTemplate(Clone)"), s.Show());
        s.Do("click CanvasDialog/UserInfoDialog(Clone)/GiftList/GiftItemTemplate(Clone)");   // the first: flower
        s.Frames(1);
        s.Do("call CanvasDialog/MessageDialog(Clone) HandleConfirm");
        Assert.True(Chat(s, $"{DataRuntime.UserData._nickname}给{bots[0].User._nickname}送了鲜花"), s.Show());
        // A flower lands 40 right of and 40 below the receiver's head and costs the sender 10
        // gold.
        Assert.True(Flies(s, At(s, "CanvasGame/Player2") + new Vector3(40, -40, 0)));
        Assert.Equal(gold - 10, DataRuntime.UserData._money);
        // Props between two bots fly as well; each pair is a prop id and its landing offset from
        // Player4's position.
        foreach (var (prop, offset) in new[] { (302, Vector3.zero), (303, Vector3.zero), (304, new Vector3(-10, -10, 0)) })
        {
            bots[1].Send(new InteractionMessage { _to = bots[2].User._id, _propId = prop, _count = 1 });
            Assert.True(Flies(s, At(s, "CanvasGame/Player4") + offset), prop.ToString());
        }
        s.Server.Console($"push InteractionMessage _from={DataRuntime.UserData._id} _to={bots[0].User._id} _propId=101 _count=1"); // a prop not sold
        Assert.True(Chat(s, $"{DataRuntime.UserData._nickname}给{bots[0].User._nickname}送了村民头像"), s.Show());
        DealUntil(s, bots);
        // Seats are 0-based here: from 1 is Player2 and to0 2 is Player3.
        s.Server.Console("push GameActionMessage _action=8 _from=1 _to0=2");   // the sheriff at seat 2 passes the badge to seat 3
        Assert.True(s.UntilShows("CanvasGame/Player3/SheriffCard"), s.Show());
        s.Server.Console("push GameActionMessage _action=8 _from=2 _to0=255");   // and seat 3 tears it up
        Assert.True(s.Until(() => !s.Shows("SheriffCard") && !s.Shows("PrankAnimation")), s.Show());
    }

    // The props' animations, stepped as SerialAnimation steps them (1/30 s a step); the frames shown, until the end.
    static List<string> Play(MyAnimation a, Image image)
    {
        var shown = new List<string>();
        // At most 100 steps are taken; an animation still running after them makes Play return
        // null.
        for (int i = 0; i < 100 && !a.IsEnd; i++)
        {
            a.update();
            // A name is added only when it differs from the last one, so the list holds each
            // change of frame once.
            if (shown.LastOrDefault() != image.sprite?.texture.name) shown.Add(image.sprite?.texture.name);
        }
        return a.IsEnd ? shown : null;
    }

    [Fact]
    public void PropAnimationsEndReplayAndKeepTheirFrames()
    {
        var image = new GameObject("PrankAnimation").AddComponent<Image>();
        int calls = 0;
        // The outer action runs the inner one twice and the inner runs the callback once, so 2 × 1
        // = 2 calls.
        var twice = new SerialAction(2, new SerialAction(1, new FunctionCB<byte>(_ => calls++, 0)));
        Assert.NotNull(Play(twice, image));
        Assert.Equal(2, calls);

        // four frames at 10 a second in 0.1 s: the time runs out first, yet every frame plays, again after a reset
        var frames = new InFrame(image.transform, 0.1f, 10, new List<string> { "F/1.png", "F/2.png", "F/3.png", "F/4.png" }, false);
        Assert.Equal(new[] { "1", "2", "3", "4" }, Play(frames, image));
        frames.InitAnimation();
        Assert.Equal(new[] { "4", "2", "3", "4" }, Play(frames, image));

        // Stepped for 1 s at 10 frames a second over two images, this animation shows the same two
        // images again and again.
        var loop = new InFrame(image.transform, 1f, 10, new List<string> { "L/a.png", "L/b.png" });
        var sprites = new HashSet<Sprite>();
        while (!loop.IsEnd) { loop.update(); sprites.Add(image.sprite); }
        Assert.Equal(2, sprites.Count); // each frame's image loaded once
    }

    // A prop's animation runs, reaches the target and goes.
    static bool Flies(Session s, Vector3 target)
    {
        GameObject prank = null;
        // Three waits in order: a PrankAnimation image appears under CanvasGame, it comes within 1
        // unit of the target or is gone, and then it goes. The check of prank between them fails
        // an animation that was gone before it reached the target.
        return s.Until(() => prank = s.Find("CanvasGame").GetComponentsInChildren<Image>().FirstOrDefault(i => i.name == "PrankAnimation")?.gameObject)
            && s.Until(() => !prank || Vector3.Distance(prank.transform.localPosition, target) < 1) && prank && s.Until(() => !prank);
    }

    [Fact]
    public void MuteAndTitleCompleted()
    {
        using var s = new Session();
        s.Login();
        s.AtTable();
        // The click flips the toggle and HandleValueChange applies it: the music and every
        // AudioManager source mute, and the second round unmutes them.
        s.Do("click CanvasGame/Mute");
        s.Do("call CanvasGame/Mute HandleValueChange");
        Assert.True(s.Find("MusicManager").GetComponent<AudioSource>().mute);
        Assert.All(s.Find("AudioManager").GetComponents<AudioSource>(), a => Assert.True(a.mute));
        s.Do("click CanvasGame/Mute");
        s.Do("call CanvasGame/Mute HandleValueChange");
        Assert.False(s.Find("MusicManager").GetComponent<AudioSource>().mute);
        // A title notice for the engine stores level 2 for achievement 100 and shows a dialog that
        // later goes away by itself.
        s.Server.Console($"push TitleCompleteNotifyMessage _userId={DataRuntime.UserData._id} _achieveId=100 _level=2");
        Assert.True(s.UntilShows("CanvasDialog/TitleCompleteNotify(Clone)/Title"), s.Show());
        Assert.Equal(2, DataRuntime.MyTitles[100]);
        Assert.True(s.Until(() => !s.Shows("TitleCompleteNotify"), 5));
    }

    [Fact]
    public void LoggingInAgainRejoinsTheRunningGame()
    {
        using var s = new Session();
        // The first login goes through WeChat, so WeChat is the last login type kept in the prefs.
        s.Until(() => DataRuntime.CanLogin);
        s.Do("call CanvasWelcome HandleWeChatLogin");
        s.Login();
        var bots = s.AtTable(3);
        DealUntil(s, bots);
        // Stage 60 is set so the rejoined game can be checked for the same stage.
        s.Server.Console("push GameActionMessage _action=255 _stage=60 _from=1");
        Assert.True(s.Until(() => GameData.Data._stage == 60));
        var (role, seat, inning) = (GameData.Data._role, GameData.Data._chairId, Text(s, "CanvasGame/Background/ID"));
        // The new session reuses the first one's prefs; the port and last login type are set so it
        // logs in by WeChat with no call.
        using var again = new Session(false, s.Prefs);   // the player starts again: the last login (WeChat) by itself
        LocalStorage.ServerPort = s.Port;
        LocalStorage.LastLoginType = (int)LoginType.Wechat;
        Assert.True(s.Until(() => RoomManager.RootCanvas, 15), s.Show());
        // The rejoined game has the same role, seat, inning and stage.
        Assert.Equal((role, seat, inning, (short)60), (GameData.Data._role, GameData.Data._chairId, GameData.Data._inningId, GameData.Data._stage));
        Assert.Equal(inning, Text(s, "CanvasGame/Background/ID"));
        // _chairId is 0-based, hence seat + 1 for the head.
        Assert.True(s.Shows($"CanvasGame/Player{seat + 1}/RoleCard"));
        // Splitting at the RoleCard marker gives 2 parts, so exactly one role card shows: the
        // engine's own.
        Assert.Equal(2, s.Show().Split("/RoleCard [Image]").Length);   // no one else's card (one werewolf)
    }

    [Fact]
    public void NoEmptyChatNorChatInPlayAndNoEnterLinesWhenSwitchedOff()
    {
        using var s = new Session();
        s.Login();
        var bots = s.AtTable(2);
        // ShowEnterMessage is static storage, so finally sets it back for the other tests.
        LocalStorage.ShowEnterMessage = false;
        var late = new Bot(s);
        try
        {
            late.Join(RoomManager.TableID);
            Assert.True(s.UntilShows("Player4/HeadBox/NameBox/Nickname [Text] \"" + late.User._nickname), s.Show());
            Assert.False(s.Shows(late.User._nickname + "进入房间"));
        }
        finally { LocalStorage.ShowEnterMessage = true; }
        s.Do("call CanvasGame SendMessageButtonCB");   // an empty text
        // The late bot is added so that all four seats get ready.
        DealUntil(s, bots.Append(late).ToArray());
        s.Do("type CanvasGame/Send_Text 在吗");
        s.Do("call CanvasGame SendMessageButtonCB");   // no chat in play
        // A bot's chat during play still reaches the other bot, and the engine's typed line has
        // not shown by then.
        bots[1].Send(new ChatMessage { _chairId = 2, _content = "天黑请闭眼" });
        Assert.Equal("天黑请闭眼", bots[0].Wait<ChatMessage>()._content);
        Assert.False(s.Shows(":在吗"));
    }

    [Fact]
    public void OnlyWerewolvesSeeTheWerewolves()
    {
        using var s = new Session();
        s.Login();
        var bots = s.AtTable(3, new TableData { _name = "狼局", _config = WerewolfConfig.GetTheConfig(1, 3) });
        DealUntil(s, bots, Role.Werewolf);
        // 3 parts means two chat lines naming another player as a werewolf; with the engine's own,
        // 3 role cards show (4 parts).
        Assert.True(s.Until(() => s.Show().Split("号玩家职业是 狼人").Length == 3), s.Show());
        Assert.Equal(4, s.Show().Split("/RoleCard [Image]").Length);
    }
}
