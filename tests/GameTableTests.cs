using System.Linq;
using Game.Client;
using Game.Client.Mono.Game;
using Game.Client.Mono.Public;
using UnityEngine;
using Werewolf;
using Xunit;
using Xunit.Abstractions;

public class GameTableTests
{
    readonly ITestOutputHelper o;
    public GameTableTests(ITestOutputHelper o) { this.o = o; }

    static Bot[] Table(Session s, CreateTableMessage create, int bots)
    {
        DataRuntime.SendMessage(create);
        Assert.True(s.Until(() => RoomManager.RootCanvas), s.Show());
        var all = Enumerable.Range(0, bots).Select(i => new Bot(s)).ToArray();
        foreach (var b in all) { b.Send(new JoinGameMessage { _tableId = RoomManager.TableID }); b.Wait<JoinGameMessage>(m => m._userId == b.User._id); }
        return all;
    }

    // Everyone ready until the player is dealt the role (a game dealt otherwise is ended).
    static void DealUntil(Session s, Bot[] bots, Role role)
    {
        for (int i = 0; GameData.Data._role != role; i++)
        {
            if (i > 0) s.Server.Console("end " + RoomManager.TableID + " Villager");
            Assert.True(s.Until(() => RoomManager.GameCurrentStatus == GameStatus.Sit));
            s.Do("call CanvasGame EnterButton2CB");
            foreach (var b in bots) b.Send(new ReadyMessage());
            Assert.True(s.Until(() => GameData.Data._role != Role.Unknown));
        }
    }

    [Fact]
    public void Scratch()
    {
        using var s = new Session();
        s.Login();
        var bots = Table(s, new CreateTableMessage { _roomId = 3, _tableData = new TableData { _name = "盗贼桌", _config = WerewolfConfig.GetTheConfig(1, 1, Role.Thief, Role.Seer) } }, 3);
        DealUntil(s, bots, Role.Thief);
        s.Server.Console("push GameActionMessage _action=255 _stage=10 _to0=1 _to1=2");
        s.Frames(30);
        o.WriteLine("---- thief\n" + s.Show());
        s.Do("call CanvasDialog/ThiefSelectDialog(Clone) OnRole2");
        try { var sel = bots[0].Wait<GameActionMessage>(m => m._action == (byte)GameAction.Select);
        o.WriteLine($"sel from {sel._from} to0 {sel._to0} seat {RoomManager.SeatID}"); }
        catch (System.Exception) { foreach (var b in bots) o.WriteLine($"bot {b.User._id} got {b.Got.Count} last {b.Got.Last().GetType().Name} status {typeof(AsyncSocket).GetProperty("Status").GetValue(typeof(Bot).GetField("socket", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(b))}"); throw; }
        s.Frames(30);
        o.WriteLine("---- thief chosen\n" + s.Show());
    }
}
