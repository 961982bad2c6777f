using System.Net;
using System.Net.Sockets;
using Game.Client.Mono.Public;
using Game.Client.Mono.Welcome;
using UnityEngine;
using Xunit;

// The start (issue "The start"): the Welcome scene run by the engine, without a server, and settings kept in the prefs file.
public class StartTests
{
    const string Failed = "\"连接服务器失败，请检查您的网络设置\"";

    [Fact]
    public void WelcomeOpensWithVersionAndConnectingBox()
    {
        using var s = new Session(server: false);
        // The connect succeeds (ConnectOK), but nothing ever replies, so the connecting box stays.
        var silent = new TcpListener(IPAddress.Loopback, s.Port); // takes the connection, never answers
        silent.Start();
        try
        {
            Assert.True(s.Until(() => DataRuntime._status == DataRuntime.NetStatus.ConnectOK));
            Assert.True(s.UntilShows("[Text] \"连接服务器\""), s.Show());
            Assert.Contains("CanvasWelcome/Version [Text] \"Version:" + Application.version + "\"", s.Show());
        }
        finally { silent.Stop(); }
    }

    [Fact]
    public void WithoutServerTheReconnectDialogShowsAndExitQuits()
    {
        using var s = new Session(server: false);
        Assert.True(s.UntilShows(Failed), s.Show());
        // The connecting box is gone once the failure dialog shows.
        Assert.DoesNotContain("\"连接服务器\"", s.Show());
        s.Do("call CanvasDialog/ReconnectDialog(Clone) HandleExit");
        Assert.True(Player.QuitRequested);
    }

    [Fact]
    public void ReconnectLoadsWelcomeAgainAndConnects()
    {
        using var s = new Session(server: false);
        Assert.True(s.UntilShows(Failed), s.Show());
        // The server starts on the same port only after the failure, so only the reconnect can
        // reach it.
        var server = new GameServer(s.Port);
        server.Start();
        try
        {
            s.Do("call CanvasDialog/ReconnectDialog(Clone) HandleReConnect");
            Assert.True(s.Until(() => DataRuntime.CanLogin), s.Show());
            Assert.DoesNotContain(Failed, s.Show());
            s.Login();
        }
        finally { server.Stop(); }
    }

    [Fact]
    public void SettingsSurviveARestartThroughLocalStorage()
    {
        using var s = new Session(server: false);
        LocalStorage.LastLoginType = (int)LoginType.Apple;
        // LastLoginType must already be in the file, and ServerPort is there from Session's
        // constructor.
        Player.Reset(); // the next run: the engine reads PlayerPrefs from its file again, as LocalStorage does at its start
        Assert.Equal((int)LoginType.Apple, PlayerPrefs.GetInt("LastLoginType", -1));
        Assert.Equal(s.Port, PlayerPrefs.GetInt("ServerPort"));
    }
}
