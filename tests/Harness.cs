using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Game.Client;
using Game.Client.Mono.Game;
using Game.Client.Mono.Public;
using Game.Client.Mono.Welcome;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// One player (the engine running the project's scenes, as examples/Player does) against the server stand-in,
// both in the test process, on a free port pair, with its own PlayerPrefs file.
public sealed class Session : IDisposable
{
    public readonly GameServer Server;
    public readonly int Port;
    public readonly string Prefs;
    readonly bool ownPrefs;

    public Session(bool server = true, string prefs = null, bool gcloud = false)
    {
        // Port + 1 is also free, because the voice connection uses it.
        Port = FreePort();
        ownPrefs = prefs == null;
        Prefs = prefs ?? Path.GetTempFileName();
        // This is set before Player.Reset, which reads PlayerPrefs from this file.
        PlayerPrefs.FilePath = Prefs;
        Player.Reset();
        ResetClient();
        // These settings are kept before Player.Start, so the Welcome scene connects here. They
        // also go into the prefs file.
        LocalStorage.ServerIP = "127.0.0.1";
        LocalStorage.ServerPort = Port;
        if (server)
        {
            Server = new GameServer(Port, gcloud);
            Server.Start();
        }
        Player.Start("Welcome");
    }

    // The project's static state that a new player process would start with.
    static void ResetClient()
    {
        DataRuntime._socket?.Close();
        DataRuntime._status = DataRuntime.NetStatus.Beginning;
        DataRuntime._readHeader = true;
        DataRuntime.CanLogin = DataRuntime.hasLogin = false;
        DataRuntime.UserData = new UserData();
        DataRuntime.tableMap.Clear();
        DataRuntime.RoomMap.Clear();
        DataRuntime.VoiceServerMap.Clear();
        DataRuntime.ContinuePlayMessageCache = null;
        DataRuntime.InviteInfo = null;
        CanvasWelcome.isLoginEver = false;
        Microphone.WavFile = null;
        LocalStorage.LastLoginType = -1;
        // Welcome matches the scene that Player.Start loads.
        typeof(SceneController).GetProperty("CurrentScene").SetValue(null, SceneType.Welcome);
    }

    static int FreePort()
    {
        while (true)
        {
            var a = new TcpListener(IPAddress.Loopback, 0);
            a.Start();
            int port = ((IPEndPoint)a.LocalEndpoint).Port;
            a.Stop();
            // The loop retries until both port and port + 1 can be bound.
            try { var b = new TcpListener(IPAddress.Loopback, port + 1); b.Start(); b.Stop(); return port; }
            catch (SocketException) { }
        }
    }

    // Runs frames (about 30 a second of real time, so the network can answer) until the condition holds.
    public bool Until(Func<bool> condition, float seconds = 10)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        // A condition that already holds returns without running a frame. A timeout returns false.
        while (!condition())
        {
            if (DateTime.Now > end) return false;
            Frames(1);
        }
        return true;
    }

    public void Frames(int count)
    {
        // The sleep gives the socket threads time to deliver.
        for (int i = 0; i < count; i++) { Player.Frame(); Thread.Sleep(2); }
    }

    /// <summary>
    /// This always runs for the full time.
    /// </summary>
    public void Wait(float seconds) => Until(() => false, seconds);

    // The player's commands, as typed into examples/Player.
    public string Do(string command) => Commands.Run(command.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries));
    public string Show() => Do("show");
    public bool Shows(string text) => Show().Contains(text);
    public bool UntilShows(string text, float seconds = 10) => Until(() => Shows(text), seconds);
    public GameObject Find(string path) => Commands.Path(path);
    // What the player (and the stand-ins) printed while run ran.
    public static string Printed(Action run)
    {
        var (console, printed) = (Console.Out, new StringWriter());
        Console.SetOut(printed);
        // Console.Out is restored even if run throws.
        try { run(); } finally { Console.SetOut(console); }
        return printed.ToString();
    }
    // The loading box made (shown or not yet), until it goes.
    public bool Loading() => Find("CanvasDialog").GetComponentsInChildren<LoadingManager>(true).Length > 0;

    // Visitor login from the Welcome scene, until the hall shows.
    public void Login()
    {
        Until(() => DataRuntime.CanLogin);
        Do("call CanvasWelcome HandleVisitLogin");
        // Both checks are needed, because the scene type can change before the CanvasHall root
        // exists.
        if (!Until(() => SceneController.CurrentScene == SceneType.Hall && Player.Roots.Any(r => r.name == "CanvasHall"), 15))
            throw new TimeoutException("no hall:\n" + Show());
    }

    // A new table (the preset 4-seat type, or the user-defined data) with the player at seat 1, then the bots
    // joining it one after another (seats 2...).
    public Bot[] AtTable(int bots = 0, TableData userDefined = null)
    {
        DataRuntime.SendMessage(userDefined == null ? new CreateTableMessage { _roomId = 1, _roomTypeId = 1 }
            : new CreateTableMessage { _roomId = 3, _tableData = userDefined });
        // The check relies on Unity's bool conversion, which is false until the table canvas
        // exists.
        if (!Until(() => RoomManager.RootCanvas)) throw new TimeoutException("no table:\n" + Show());
        var all = Enumerable.Range(0, bots).Select(i => new Bot(this)).ToArray();
        // Each Join waits for its own reply, so bots take seats in array order.
        foreach (var b in all) b.Join(RoomManager.TableID);
        return all;
    }

    public void Dispose()
    {
        // A connect still under way would call back into the next session's socket.
        SpinWait.SpinUntil(() => DataRuntime._socket == null || DataRuntime._status != DataRuntime.NetStatus.Beginning, 5000);
        Server?.Stop();
        DataRuntime._socket?.Close();
        Player.Reset();
        // A prefs file passed in by the caller is left in place.
        if (ownPrefs) File.Delete(Prefs);
    }
}

// Another player at a table: a bare protocol client (the project's AsyncSocket and message classes), logged in as a visitor.
public sealed class Bot : IDisposable
{
    readonly Session s;
    readonly AsyncSocket socket;
    public readonly System.Collections.Generic.List<IMessage> Got = new System.Collections.Generic.List<IMessage>();
    public readonly UserData User;

    public Bot(Session session)
    {
        s = session;
        socket = new AsyncSocket(IPAddress.Loopback, s.Port);
        socket.BeginConnect();
        s.Until(() => socket.IsConnect);
        Send(new BaseInfoMessage(string.Empty));
        Send(new LoginMessage());
        User = Wait<LoginInfoMessage>()._userData;
    }

    public void Send(IMessage m) => socket.Send(m);

    public void Join(int table)
    {
        Send(new JoinGameMessage { _tableId = table });
        Wait<JoinGameMessage>(m => m._userId == User._id);
    }

    // The first message of that type (and condition) received, running the player's frames meanwhile.
    public T Wait<T>(Func<T, bool> condition = null) where T : IMessage
    {
        T found = default;
        s.Until(() =>
        {
            // Got is never cleared, so a later Wait with the same type and condition returns the
            // same earlier message.
            for (IMessage m; (m = socket.ReceiveMessage()) != null;) Got.Add(m);
            found = Got.OfType<T>().FirstOrDefault(m => condition == null || condition(m));
            return found != null;
        });
        return found ?? throw new TimeoutException("no " + typeof(T).Name);
    }

    public void Dispose() => socket.Close();
}
