using System.Linq;
using Game.Client;
using Game.Client.Mono.Game;
using UnityEngine;
using Werewolf;
using Xunit;

// Issue "Game stages: night and day": stages and results pushed from the server's console, choices sent by
// CanvasGame as the scene runs it, relayed by the server; the engine at seat 1, bots at seats 2-4.
public class GameStagesTests
{
    // A started 4-seat game (1 villager, 1 werewolf, witch, seer; speeches of `speak` seconds), the engine's role pushed.
    static Session Game(Role role, out Bot[] bots, byte speak = 60)
    {
        var s = new Session();
        s.Login();
        DataRuntime.SendMessage(new CreateTableMessage { _roomId = 3, _tableData = new TableData
            { _name = "t", _config = WerewolfConfig.GetTheConfig(1, 1, Role.Witch, Role.Seer), _secondsSpeak = speak } });
        Assert.True(s.Until(() => Player.Roots.Any(r => r.name == "CanvasGame")), s.Show());
        bots = new[] { new Bot(s), new Bot(s), new Bot(s) };
        foreach (var b in bots) b.Send(new JoinGameMessage { _tableId = RoomManager.TableID });
        bots = bots.OrderBy(b => b.Wait<JoinGameMessage>(m => m._userId == b.User._id)._chairId).ToArray();
        s.Do("call CanvasGame EnterButton2CB");
        foreach (var b in bots) b.Send(new ReadyMessage());
        Assert.True(s.Until(() => GameData.Data._role != Role.Unknown), s.Show());
        Deal(s, 0, role);
        return s;
    }

    static void Deal(Session s, int seat, Role role)
    {
        s.Server.Console($"push GameActionMessage @{DataRuntime.UserData._id} _action=2 _stage=5 _to0={seat} _to1={(byte)role}");
        Assert.True(s.Until(() => seat > 0 || GameData.Data._role == role));
    }

    // A stage to everyone; a result to the engine.
    static void Stage(Session s, Stage stage, int from = 255, int to0 = 255, int to1 = 255) =>
        s.Server.Console($"push GameActionMessage _action=255 _stage={(int)stage} _from={from} _to0={to0} _to1={to1}");

    static void Push(Session s, GameAction a, int stage, int from = 255, int to0 = 255, int to1 = 255) =>
        s.Server.Console($"push GameActionMessage @{DataRuntime.UserData._id} _action={(byte)a} _stage={stage} _from={from} _to0={to0} _to1={to1}");

    static void Act(Bot b, GameAction a, int stage, int from, int to0 = 255) =>
        b.Send(new GameActionMessage { _action = (byte)a, _stage = (short)stage, _from = (byte)from, _to0 = (byte)to0 });

    // A head's control button (or an enter button when `seat` is 0), then the confirm dialog's button.
    static void Choose(Session s, int seat, string answer = "OnButtonCB1")
    {
        s.Do(seat > 0 ? $"call CanvasGame/Player{seat} CtrlButtonCB" : "call CanvasGame EnterButton1CB");
        s.Frames(1);
        s.Do("call CanvasDialog/SendActionDialog(Clone) " + answer);
        s.Frames(1);
    }

    static bool Chat(Session s, string text) => s.UntilShows("[Text] \"" + text + "\"");
    static bool Button(Session s, int seat) => s.Shows($"CanvasGame/Player{seat}/CtrlButton [");

    [Fact]
    public void NightRolesActOneAfterAnotherWhileTheOthersWait()
    {
        using var s = Game(Role.Villager, out var bots);
        Stage(s, Werewolf.Stage.Seer_N1);
        Assert.True(Chat(s, "预言家出来，预言家请验人"), s.Show());
        Assert.DoesNotContain("/CtrlButton [", s.Show());

        Deal(s, 0, Role.Thief);
        Stage(s, Werewolf.Stage.Select, to0: (int)Role.Werewolf, to1: (int)Role.Seer);
        Assert.True(s.UntilShows("ThiefSelectDialog(Clone) [ThiefSelectBox]"), s.Show());
        s.Do("call CanvasDialog/ThiefSelectDialog(Clone) OnRole2");
        Assert.True(Chat(s, "<color=#00FFFF>你的职业发生变更</color>"), s.Show());

        Deal(s, 0, Role.Cupido);
        Stage(s, Werewolf.Stage.Cupido);
        Assert.True(s.Until(() => Button(s, 2)), s.Show());
        s.Do("call CanvasGame/Player2 CtrlButtonCB");
        Choose(s, 3, "OnButtonCB2"); // cancelled: the lover cards go, the buttons are back
        Assert.True(Button(s, 2) && !s.Shows("Player2/FereCard"), s.Show());
        s.Do("call CanvasGame/Player2 CtrlButtonCB");
        s.Do("call CanvasGame/Player3 CtrlButtonCB");
        Assert.True(s.Shows("\"您确定将2号玩家和3号玩家设置为恋人吗？\""), s.Show());
        s.Do("call CanvasDialog/SendActionDialog(Clone) OnButtonCB1");
        Assert.True(Chat(s, "<color=#00FFFF>2号玩家和3号玩家成为情侣</color>"), s.Show());
        Stage(s, Werewolf.Stage.Lovers, to0: 0, to1: 3);
        Assert.True(s.UntilShows("CanvasGame/Player4/FereCard ["), s.Show());
        Assert.Contains("CanvasGame/Player1/FereCard [", s.Show());

        Deal(s, 0, Role.WildChild);
        Stage(s, Werewolf.Stage.WildChild_N1);
        Assert.True(s.Until(() => Button(s, 2)), s.Show());
        Choose(s, 2);
        Assert.True(Chat(s, "<color=#00FFFF>你认了2号玩家为榜样</color>"), s.Show());

        Deal(s, 0, Role.Guard);
        Stage(s, Werewolf.Stage.Guard_N1, from: 2); // guarded last night: not again
        Assert.True(s.Until(() => Button(s, 2)) && !Button(s, 3), s.Show());
        Choose(s, 2);
        Assert.True(Chat(s, "<color=#00FFFF>你守护了2号玩家</color>"), s.Show());

        Deal(s, 0, Role.Seer);
        Stage(s, Werewolf.Stage.Seer_N1);
        Assert.True(s.Until(() => Button(s, 2)) && !Button(s, 1), s.Show());
        Choose(s, 2);
        Push(s, GameAction.See, 60, 0, 1, 1);
        Assert.True(Chat(s, "<color=#00FFFF>2号玩家是狼人</color>"), s.Show());

        Deal(s, 0, Role.Werewolf);
        Deal(s, 1, Role.Werewolf);
        Stage(s, Werewolf.Stage.Kill_N1);
        Assert.True(s.UntilShows("WerewolfKillInfo/Wolf2 [Text] \"2号狼人:等待操作\""), s.Show());
        Assert.True(s.UntilShows("WerewolfKillInfo/Timer [Text] \"44\""), s.Show());
        Choose(s, 3);
        Assert.True(s.UntilShows("Wolf1 [Text] \"1号狼人:选择杀3号玩家\""), s.Show());
        Act(bots[0], GameAction.Kill, 70, 1, 2);
        Assert.True(s.UntilShows("Wolf2 [Text] \"2号狼人:选择杀3号玩家\""), s.Show());
        Choose(s, 0); // "弃刀"
        Assert.True(s.UntilShows("Wolf1 [Text] \"1号狼人:选择弃刀\""), s.Show());
        Push(s, GameAction.KillResult, 70, to0: 2);
        Assert.True(Chat(s, "<color=#00FFFF>狼人杀了3号玩家</color>"), s.Show());
        Assert.True(s.Until(() => !s.Shows("WerewolfKillInfo")), s.Show());

        Deal(s, 0, Role.Witch);
        Stage(s, Werewolf.Stage.Witch_N1, from: 2, to0: 1, to1: 1);
        Assert.True(Chat(s, "<color=#00FFFF>3号玩家倒下了，若需要解救请点击下面的解救按钮</color>"), s.Show());
        Assert.True(s.Shows("ButtonEnter2/Text [Text] \"不操作\"") && Button(s, 2), s.Show());
        Choose(s, 0); // "解救"
        Assert.True(Chat(s, "<color=#00FFFF>你把解药给了3号玩家</color>"), s.Show());
        Stage(s, (Stage)280, from: 2, to0: 0, to1: 1); // the next night: the antidote is gone
        Assert.True(Chat(s, "您的解药已使用，无法知道哪位玩家遇害"), s.Show());
        Assert.True(s.Until(() => Button(s, 2)), s.Show());
        Choose(s, 2);
        Assert.True(Chat(s, "<color=#00FFFF>你毒杀了2号玩家</color>"), s.Show());
        bots[1].Wait<GameActionMessage>(m => m._stage == 280); // the engine's night choices went to no other player
        Assert.DoesNotContain(bots[1].Got.OfType<GameActionMessage>(), m => m._from == 0 && m._action != (byte)GameAction.Kill);
    }
}
