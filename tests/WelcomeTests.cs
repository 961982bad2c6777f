/*
 * Runs the Welcome scene's login and server-message paths against GameServer. It covers visitor
 * login, automatic login from LastLoginType, the WechatPhone and Social sign-ins with their
 * refusal paths, forced and optional upgrades, QR code images from a one-request local HTTP
 * server, a redirect to another port, and AsyncSocket used alone. Server pushes go through
 * GameServer.Console, and the screen is checked through Session.Show text. Static switches such as
 * WechatPhone.Installed and Social.Refuse are restored in finally blocks, because every test
 * shares one process.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Game.Client;
using Game.Client.Mono.Public;
using Game.Client.Mono.Welcome;
using UnityEngine;
using UnityEngine.UI;
using WechatApp;
using Xunit;

// The Welcome jobs (issue "Game server stand-in and the Welcome jobs"), each run against the server stand-in.
public class WelcomeTests
{
    /// <summary>
    /// The message dialog appears under CanvasDialog as a prefab clone. Its confirm handler is
    /// called by this path.
    /// </summary>
    const string Dialog = "CanvasDialog/MessageDialog(Clone)";

    /// <summary>
    /// Matches any nickname starting with that prefix and allows 15 seconds, time enough for an
    /// automatic or multi-step login.
    /// </summary>
    static void UntilHall(Session s) => Assert.True(s.UntilShows("CanvasHall/NickName [Text] \"玩家", 15), s.Show());

    /// <summary>
    /// CanLogin turns true once the connection is ready. The tests call the login handlers only
    /// after that.
    /// </summary>
    static void UntilConnected(Session s) => Assert.True(s.Until(() => DataRuntime.CanLogin), s.Show());

    [Fact]
    public void VisitorLoginOpensTheHallWithNicknameAndGold()
    {
        using var s = new Session();
        s.Login();
        Assert.True(s.UntilShows("CanvasHall/NickName [Text] \"" + DataRuntime.UserData._nickname + "\""), s.Show());
        // Gold is shown with a thousands separator: 2000 reads as "2,000".
        Assert.Contains("CanvasHall/GoldNum [Text] \"2,000\"", s.Show());
    }

    [Fact]
    public void NextStartLogsInByItselfWithTheLastLoginType()
    {
        using var s = new Session();
        // No handler is called after this: the Welcome scene must log in by itself from the stored
        // type.
        LocalStorage.LastLoginType = (int)LoginType.Visit; // as the last run left it (StartTests: settings survive a restart)
        UntilHall(s);
    }

    [Fact]
    public void WechatLoginOpensTheHall()
    {
        using var s = new Session();
        // An empty stored code makes the client ask WechatPhone for one. Afterwards the code it
        // got must be stored, along with the login type.
        LocalStorage.WechatCode = "";
        UntilConnected(s);
        s.Do("call CanvasWelcome HandleWeChatLogin");
        UntilHall(s);
        Assert.Equal(WechatPhone.AuthCode, LocalStorage.WechatCode);
        Assert.Equal((int)LoginType.Wechat, LocalStorage.LastLoginType);
    }

    [Fact]
    public void WechatNotInstalledIsTold()
    {
        using var s = new Session();
        LocalStorage.WechatCode = "";
        WechatPhone.Installed = false;
        try
        {
            UntilConnected(s);
            s.Do("call CanvasWelcome HandleWeChatLogin");
            Assert.True(s.UntilShows("\"您没有安装微信\""), s.Show());
        }
        finally { WechatPhone.Installed = true; }
    }

    [Fact]
    public void WechatLoginRefusedTwiceShowsTheError()
    {
        using var s = new Session();
        // Keeps the real code so the finally can restore it for later tests.
        string code = WechatPhone.AuthCode;
        LocalStorage.WechatCode = "";                       // the last run used WeChat but kept no code: the server refuses,
        LocalStorage.LastLoginType = (int)LoginType.Wechat;
        WechatPhone.AuthCode = " ";                          // the client asks WeChat again and gets a blank code, refused too
        try
        {
            // After both refusals the error shows and the scene stays Welcome, with no hall
            // opened.
            Assert.True(s.UntilShows("\"微信登录异常，请选择游客登录\"", 15), s.Show());
            Assert.Equal(SceneType.Welcome, SceneController.CurrentScene);
        }
        finally { WechatPhone.AuthCode = code; LocalStorage.WechatCode = ""; }
    }

    [Fact]
    public void WechatLoginRefusedThenAuthorizedIsSentOnce()
    {
        using var s = new Session();
        LocalStorage.WechatCode = "";                       // the server refuses the last run's blank code,
        LocalStorage.LastLoginType = (int)LoginType.Wechat; // WeChat then answers with a code: that login goes once
        // Printed captures the console during the whole login. Splitting on the send line gives n
        // + 1 pieces for n sends, so exactly two sends are expected: the refused blank code and
        // the authorized one, neither repeated.
        string printed = Session.Printed(() => UntilHall(s));
        Assert.Equal(2, printed.Split("Send ThirdPartyLoginMessage" + Environment.NewLine).Length - 1);
    }

    [Fact]
    public void AppleLoginOpensTheHall()
    {
        using var s = new Session();
        UntilConnected(s);
        s.Do("call CanvasWelcome HandleAppleLogin");
        UntilHall(s);
        Assert.Equal((int)LoginType.Apple, LocalStorage.LastLoginType);
    }

    [Fact]
    public void AppleRefusalShowsTheQuitDialog()
    {
        using var s = new Session();
        // Social.Refuse makes the Apple sign-in refuse authorization, which should lead to the
        // quit dialog.
        Social.Refuse = true;
        try
        {
            UntilConnected(s);
            s.Do("call CanvasWelcome HandleAppleLogin");
            Assert.True(s.UntilShows("\"苹果登录授权失败，退出并重新启动后可重新授权\""), s.Show());
            Assert.Contains("BtnConfirmText [Text] \"退出游戏\"", s.Show());
        }
        finally { Social.Refuse = false; }
    }

    [Fact]
    public void MustUpgradeOpensTheUrlEndsInTheQuitDialogAndBlocksLogin()
    {
        using var s = new Session();
        UntilConnected(s);
        // _beMust=1 marks the upgrade as forced. The dialog's confirm button then reads as a
        // download button.
        s.Server.Console("push UpgradeMessage _versionCode=2 _beMust=1 _url=http://127.0.0.1/werewolf.apk _info=发现新版本");
        Assert.True(s.UntilShows("\"发现新版本\""), s.Show());
        Assert.Contains("BtnConfirmText [Text] \"下载\"", s.Show());
        // Set after the dialog is up, so the following wait shows whether the forced upgrade
        // blocks Welcome's own login.
        LocalStorage.LastLoginType = (int)LoginType.Visit; // a returning player: Welcome would log in by itself once it may

        // Confirming the forced upgrade opens the URL, which the player reports on the console as
        // an OpenURL line.
        Assert.Contains("OpenURL: http://127.0.0.1/werewolf.apk", Session.Printed(() => s.Do("call " + Dialog + " HandleConfirm")));

        Assert.True(s.UntilShows("\"新的版本已经开始下载，请在浏览器或通知栏中查看并安装\""), s.Show());
        // After one second the user id is still 0, so no login reply was applied.
        s.Wait(1);
        Assert.Equal(0, DataRuntime.UserData._id);
        // Confirming the second dialog requests quit instead of going on to login.
        s.Do("call " + Dialog + " HandleConfirm");
        Assert.True(Player.QuitRequested);
    }

    [Fact]
    public void OptionalUpgradeHoldsTheLoginUntilItsDialogCloses()
    {
        using var s = new Session();
        UntilConnected(s);
        // With _beMust=0 the login waits only while the dialog is open. Confirming it lets the
        // automatic visitor login reach the hall.
        s.Server.Console("push UpgradeMessage _versionCode=2 _beMust=0 _url=http://127.0.0.1/werewolf.apk _info=有新版本");
        Assert.True(s.UntilShows("\"有新版本\""), s.Show());
        LocalStorage.LastLoginType = (int)LoginType.Visit;
        s.Wait(1);
        Assert.Equal(0, DataRuntime.UserData._id);
        s.Do("call " + Dialog + " HandleConfirm");
        UntilHall(s);
    }

    // A one-request HTTP server on 127.0.0.1.
    static TcpListener Http(string status, byte[] body)
    {
        // Port 0 lets the system choose a free port. The task accepts one connection, reads up to
        // 4096 bytes of the request without parsing them, and always answers with an image/png
        // type, whatever the status.
        var http = new TcpListener(IPAddress.Loopback, 0);
        http.Start();
        Task.Run(() =>
        {
            using var c = http.AcceptTcpClient();
            var stream = c.GetStream();
            stream.Read(new byte[4096]);
            stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: image/png\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
            stream.Write(body);
        });
        return http;
    }

    /// <summary>
    /// Body served for the success case. The QR test expects it to load as a texture 1 pixel wide.
    /// </summary>
    static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

    [Fact]
    public void QrCodeFetchesTheImageAndShowsTheBox()
    {
        using var s = new Session();
        var http = Http("200 OK", Png);
        try
        {
            UntilConnected(s);
            // The URL points at the port the one-request server was given.
            s.Server.Console("push QRCodeMessage _type=1 _code=abc _url=http://127.0.0.1:" + ((IPEndPoint)http.LocalEndpoint).Port + "/qr.png");
            Assert.True(s.UntilShows("CanvasWelcome/Qrcode/Qrcode [Image]"), s.Show());
            Assert.Equal(1, s.Find("CanvasWelcome/Qrcode/Qrcode").GetComponent<Image>().sprite.texture.width);
        }
        finally { http.Stop(); }
    }

    [Fact]
    public void QrCodeThatFailsToLoadKeepsTheBoxHidden()
    {
        using var s = new Session();
        var http = Http("404 Not Found", new byte[0]);
        // Starting and stopping a listener gives a port with nothing behind it, so that request
        // fails with no HTTP status at all.
        var none = new TcpListener(IPAddress.Loopback, 0); // and no server at all: no status
        none.Start();
        none.Stop();
        try
        {
            UntilConnected(s);
            // Both the 404 and the refused connection must print the warning and keep the Qrcode
            // box out of Show for 2 seconds.
            foreach (var server in new[] { http, none })
                Assert.Contains("[Warning] Get order failed", Session.Printed(() =>
                {
                    s.Server.Console("push QRCodeMessage _type=1 _url=http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port + "/qr.png");
                    Assert.False(s.UntilShows("CanvasWelcome/Qrcode", 2), s.Show());
                }));
        }
        finally { http.Stop(); }
    }

    [Fact]
    public void RedirectReconnectsToTheOtherPortAndLogsIn()
    {
        using var s = new Session();
        // The same start-and-stop trick finds a port for the second GameServer.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        var other = new GameServer(port);
        other.Start();
        try
        {
            UntilConnected(s);
            // The pushed ServerConfigMessage sends the client to the other port. The client stores
            // that port and reconnects there.
            s.Server.Console("push ServerConfigMessage _serverIP=127.0.0.1 _serverPort=" + port);
            Assert.True(s.Until(() => LocalStorage.ServerPort == port && DataRuntime._socket.Connected), s.Show());
            s.Login();
            // The live socket's remote port shows that the login went to the second server.
            Assert.Equal(port, ((IPEndPoint)DataRuntime._socket.RemoteEndPoint).Port);
        }
        finally { other.Stop(); }
    }

    // AsyncSocket next to the player: the engine isn't run here, the socket works on its own threads.
    [Fact]
    public void AsyncSocketConnectsSendsAndReceives()
    {
        // The Session here only starts the server. No frames run, so SpinWait polls while
        // AsyncSocket works on its own threads.
        using var s = new Session();
        var socket = new AsyncSocket(IPAddress.Loopback, s.Port);
        bool connected = false;
        socket.BeginConnect(() => connected = true);
        Assert.True(SpinWait.SpinUntil(() => connected && socket.Status == AsyncSocket.NetStatus.ConnectOK, 10000));
        socket.Send(new BaseInfoMessage(string.Empty));
        IMessage answer = null;
        Assert.True(SpinWait.SpinUntil(() => (answer = socket.ReceiveMessage()) != null, 10000));
        // The server answers BaseInfoMessage with a ServerConfigMessage that names the session's
        // own port.
        Assert.Equal(s.Port, Assert.IsType<ServerConfigMessage>(answer)._serverPort);
        socket.Close();
    }

    [Fact]
    public void AsyncSocketJoinsAMessageThatArrivesInPiecesAndSeesTheClose()
    {
        // A bare TcpListener is the peer, so the test controls exactly how the bytes arrive.
        var server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        var socket = new AsyncSocket(IPAddress.Loopback, ((IPEndPoint)server.LocalEndpoint).Port);
        socket.BeginConnect();
        using (var peer = server.AcceptTcpClient())
        {
            var buffer = new DataBuffer(new byte[40960]);
            // 3000 copies of a non-ASCII character make a body of at least 3000 bytes, so the cut
            // at 1000 falls inside the body.
            new NotifyMessage { MessageType = 4, MessageString = new string('狼', 3000) }.WriteToBuffer(buffer);
            foreach (var (from, to) in new[] { (0, 2), (2, 1000), (1000, buffer.Tell()) }) // the header in two, the body in two
            {
                peer.GetStream().Write(buffer.GetBuffer(), from, to - from);
                // The pauses make each piece arrive on its own, so the socket has to join the
                // header and the body itself.
                Thread.Sleep(100);
            }
            IMessage got = null;
            Assert.True(SpinWait.SpinUntil(() => (got = socket.ReceiveMessage()) != null, 5000));
            Assert.Equal(new string('狼', 3000), Assert.IsType<NotifyMessage>(got).MessageString);
        }
        // Disposing the peer closes the connection, which the socket must report as ConnectError.
        Assert.True(SpinWait.SpinUntil(() => socket.Status == AsyncSocket.NetStatus.ConnectError, 5000));
        socket.Close();
        server.Stop();
    }

    [Fact]
    public void AsyncSocketWithoutServerFails()
    {
        // The session without a server leaves its port with no listener, so the connect must end
        // in ConnectError and IsConnect must stay false.
        using var s = new Session(server: false);
        var socket = new AsyncSocket(IPAddress.Loopback, s.Port);
        socket.BeginConnect();
        Assert.True(SpinWait.SpinUntil(() => socket.Status == AsyncSocket.NetStatus.ConnectError, 10000));
        Assert.False(socket.IsConnect);
    }
}
