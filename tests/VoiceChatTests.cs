using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Game.Client;
using Game.Client.Mono.Game;
using UnityEngine;
using UnityEngine.UI;
using VoiceChat;
using Xunit;
using Xunit.Abstractions;

public class VoiceChatTests
{
    readonly ITestOutputHelper o;
    public VoiceChatTests(ITestOutputHelper o) { this.o = o; }

    // The player at a new 4-seat table, and a bot at the same table.
    static Bot AtTable(Session s)
    {
        s.Login();
        DataRuntime.SendMessage(new CreateTableMessage { _roomId = 1, _roomTypeId = 1 });
        Assert.True(s.Until(() => SceneController.CurrentScene == SceneType.Game && Player.Roots.Any(r => r.name == "CanvasGame")), s.Show());
        var b = new Bot(s);
        b.Send(new JoinGameMessage { _tableId = RoomManager.TableID });
        b.Wait<JoinGameMessage>(m => m._userId == b.User._id);
        return b;
    }

    [Fact]
    public void MicQueueLetsTheFirstSpeak()
    {
        using var s = new Session();
        using var b = AtTable(s);
        s.Do("call CanvasGame EnterButton1CB");
        Assert.True(s.UntilShows("CanvasGame/ButtonEnter1/Text [Text] \"结束发言\""), s.Show());
        o.WriteLine(s.Show());
        b.Send(new MicrophoneActionMessage { _userId = b.User._id, _action = 1 });
        b.Wait<MicrophoneSequenceMessage>(m => m._users.Count == 2);
        s.Frames(10);
        s.Do("call CanvasGame MicListButtonCB");
        s.Frames(10);
        o.WriteLine(s.Show());
        s.Do("call CanvasGame EnterButton1CB");
        Assert.True(s.UntilShows("CanvasGame/ButtonEnter1/Text [Text] \"排麦\""), s.Show());
        o.WriteLine(s.Show());
    }
}
