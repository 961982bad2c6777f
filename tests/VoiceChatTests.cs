using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using Game.Client;
using Game.Client.Mono.Game;
using gcloud_voice;
using UnityEngine;
using UnityEngine.UI;
using VoiceChat;
using Xunit;
using Xunit.Abstractions;

public class VoiceChatTests
{
    readonly ITestOutputHelper o;
    public VoiceChatTests(ITestOutputHelper o) { this.o = o; }

    const string Enter1 = "call CanvasGame EnterButton1CB", Button1 = "CanvasGame/ButtonEnter1/Text [Text] ";

    // The player at a new 4-seat table, and a bot at the same table.
    static Bot AtTable(Session s)
    {
        DataRuntime.SendMessage(new CreateTableMessage { _roomId = 1, _roomTypeId = 1 });
        Assert.True(s.Until(() => SceneController.CurrentScene == SceneType.Game && Player.Roots.Any(r => r.name == "CanvasGame")), s.Show());
        var b = new Bot(s);
        b.Send(new JoinGameMessage { _tableId = RoomManager.TableID });
        b.Wait<JoinGameMessage>(m => m._userId == b.User._id);
        return b;
    }

    // The bot's voice connection, entered at the table.
    static AsyncSocket Voice(Session s, Bot b)
    {
        var v = new AsyncSocket(IPAddress.Loopback, s.Port + 1);
        v.BeginConnect();
        s.Until(() => v.IsConnect);
        v.Send(new VoiceServer_EnterTableMessage { _tableId = RoomManager.TableID, _userId = b.User._id, _chairId = 1 });
        s.Until(() => v.ReceiveMessage() is VoiceServer_EnterTableMessage);
        return v;
    }

    // Frames at the player's pace (30 a second), so the recorder's encoding keeps up.
    static bool Paced(Session s, Func<bool> condition) => s.Until(() => { Thread.Sleep(30); return condition(); }, 15);

    // A tone rising from 1000 Hz, 22050 samples a second, and its WAV file.
    static float[] Tone(int n) => Enumerable.Range(0, n).Select(i => 0.5f * (float)Math.Sin(2 * Math.PI * (1000 + 200.0 * i / 22050) * i / 22050)).ToArray();

    static string Wav(float[] sound)
    {
        string path = Path.GetTempFileName();
        using var w = new BinaryWriter(File.Create(path));
        w.Write("RIFF".ToCharArray()); w.Write(36 + sound.Length * 2); w.Write("WAVEfmt ".ToCharArray());
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(22050); w.Write(44100); w.Write((short)2); w.Write((short)16);
        w.Write("data".ToCharArray()); w.Write(sound.Length * 2);
        foreach (float x in sound) w.Write((short)(x * 32767));
        return path;
    }

    // How closely the first n samples got follow the ones sent (normalized correlation), at the codec's delay.
    static double Follows(float[] sent, float[] got, int n)
    {
        double best = 0;
        for (int d = 0; d < 1000; d++)
        {
            double xy = 0, xx = 0, yy = 0;
            for (int i = 0; i < n; i++) { double x = sent[i], y = got[i + d]; xy += x * y; xx += x * x; yy += y * y; }
            best = Math.Max(best, xy / Math.Sqrt(xx * yy + 1e-9));
        }
        return best;
    }

    static AudioSource Speaker() => Player.Roots.First(r => r.name == "VoiceChatPlayer").GetComponent<AudioSource>();

    [Fact]
    public void MicQueueLetsTheFirstSpeakAndClosesTheOthers()
    {
        using var s = new Session();
        s.Login();
        using var b = AtTable(s);
        s.Do(Enter1);
        Assert.True(s.UntilShows(Button1 + "\"结束发言\""), s.Show());
        Assert.True(s.Until(() => s.Shows("CanvasGame/MicrophoneVolumn [")), s.Show());
        Assert.Contains("CanvasGame/Player1/Speaking [", s.Show());
        Assert.InRange(int.Parse(s.Find("CanvasGame/ClockNumber").GetComponent<Text>().text), 50, 60);

        b.Send(new MicrophoneActionMessage { _userId = b.User._id, _action = 1 });
        b.Wait<MicrophoneSequenceMessage>(m => m._users.Count == 2);
        s.Do("call CanvasGame MicListButtonCB");
        const string Items = "CanvasDialog/MicQueueDialog(Clone)/Dialog/ScrollView/Viewport/Content/";
        Assert.True(s.UntilShows(Items + "Item2/NickName [Text] \"" + b.User._nickname + "\""), s.Show());

        s.Do(Enter1);
        Assert.True(s.UntilShows(Button1 + "\"排麦\""), s.Show());
        Assert.True(s.UntilShows("CanvasGame/Player2/Speaking ["), s.Show());
        Assert.DoesNotContain("CanvasGame/MicrophoneVolumn [", s.Show());
        Assert.DoesNotContain(Items + "Item2 [", s.Show());

        s.Do(Enter1);
        Assert.True(s.UntilShows(Button1 + "\"下麦\""), s.Show());
        s.Do(Enter1);
        Assert.True(s.UntilShows(Button1 + "\"排麦\""), s.Show());
        Assert.True(b.Wait<MicrophoneSequenceMessage>(m => m._users.Count == 2 && m._users[1] == DataRuntime.UserData._id) != null);
    }

    [Fact]
    public void VoiceIsRecordedEncodedRelayedAndPlayed()
    {
        float[] sent = Tone(22050 * 2);
        Microphone.WavFile = Wav(sent);
        using var s = new Session();
        s.Login();
        using var b = AtTable(s);
        var voice = Voice(s, b);
        s.Do(Enter1);
        var heard = new List<float>();
        Assert.True(Paced(s, () =>
        {
            for (IMessage m; (m = voice.ReceiveMessage()) != null;)
                if (m is VoiceServer_DataMessage d && d._chairId == 0)
                    heard.AddRange(new SpeexCodec(640, 1).Decode(new VoiceChatPacket { Data = d._voiceData, FragmentLength = d._length }));
            return heard.Count >= 20480;
        }), "heard " + heard.Count);
        o.WriteLine("speaker " + Follows(sent, heard.ToArray(), 19000));
        for (int k = 0; k < 4; k++) o.WriteLine("pk " + k + " " + Follows(sent.Skip(k * 5120).ToArray(), heard.Skip(k * 5120).ToArray(), 4000) + " rms " + Math.Sqrt(heard.Skip(k * 5120).Take(5120).Average(x => x * x)));
        Assert.True(Follows(sent, heard.ToArray(), 19000) > 0.9);
        Assert.True(s.Find("CanvasGame/MicrophoneVolumn/Image").GetComponent<Image>().fillAmount > 0.2f);

        var codec = new SpeexCodec(640, 1);
        for (int k = 0; k < 4; k++)
        {
            VoiceChatPacket p = codec.Encode(sent.Skip(k * 5120).Take(5120).ToArray());
            voice.Send(new VoiceServer_DataMessage { _tableId = RoomManager.TableID, _chairId = 1, _length = p.FragmentLength, _voiceData = p.Data });
        }
        var clip = new float[20480];
        Assert.True(s.Until(() => Speaker().clip.GetData(clip, 0) && clip.Skip(20000).Any(x => x != 0)), s.Show());
        o.WriteLine("listener " + Follows(sent, clip, 19000));
        Assert.True(Follows(sent, clip, 19000) > 0.9);
        voice.Close();
    }
}
