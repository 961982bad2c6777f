/*
 * Runs voice chat at a table from end to end, with the player at seat 1 and one bot. It covers the
 * mic queue buttons, recording from a WAV file, encoding, relay over the voice port (the game port
 * + 1), playback, mute, and the GCloud route that joins and leaves a room named after the table.
 * Tone and Wav make a known signal. Voice gives the bot its own voice socket, Follows measures how
 * closely decoded audio matches the signal, and Manager and Room read VoiceChatManager's private
 * static state through reflection.
 */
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
using Werewolf;
using Xunit;

public class VoiceChatTests
{
    /// <summary>
    /// Enter1 presses the seat-1 speak button. Button1 is the start of its label line in Show, and
    /// the tests follow that label as the button changes between speaking, queued and idle.
    /// </summary>
    const string Enter1 = "call CanvasGame EnterButton1CB", Button1 = "CanvasGame/ButtonEnter1/Text [Text] ";

    // The bot's voice connection, entered at the table.
    static AsyncSocket Voice(Session s, Bot b)
    {
        // The voice server listens one port above the game port, which is why the session's port
        // choice also checks that neighbour.
        var v = new AsyncSocket(IPAddress.Loopback, s.Port + 1);
        v.BeginConnect();
        s.Until(() => v.IsConnect);
        // The bot sends the enter message and waits for it to come back. This registers it as a
        // listener before the player speaks, so relayed data reaches this socket.
        v.Send(new VoiceServer_EnterTableMessage { _tableId = RoomManager.TableID, _userId = b.User._id, _chairId = 1 });
        s.Until(() => v.ReceiveMessage() is VoiceServer_EnterTableMessage);
        return v;
    }

    // Frames at the player's pace (30 a second), so the recorder's encoding keeps up.
    static bool Paced(Session s, Func<bool> condition, float seconds = 15) => s.Until(() => { Thread.Sleep(30); return condition(); }, seconds);

    // A tone rising from 1000 Hz, 22050 samples a second, and its WAV file.
    static float[] Tone(int n) => Enumerable.Range(0, n).Select(i => 0.5f * (float)Math.Sin(2 * Math.PI * (1000 + 200.0 * i / 22050) * i / 22050)).ToArray();

    /// <summary>
    /// Writes a mono 16-bit PCM WAV at 22050 Hz. The byte rate is 44100 (22050 × 2), the block
    /// align is 2, and the RIFF size is 36 + data bytes. Each float is scaled to a short by 32767.
    /// </summary>
    static string Wav(float[] sound)
    {
        // Every test reuses one fixed temp path. This works only because test parallelization is
        // off for the assembly.
        string path = Path.Combine(Path.GetTempPath(), "werewolf-test-mic.wav");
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
        // Tries each delay from 0 to 999 samples and keeps the best normalized correlation, so got
        // must hold at least n + 999 samples. For n = 19000 that is 19999, below the 20480 the
        // tests wait for.
        for (int d = 0; d < 1000; d++)
        {
            double xy = 0, xx = 0, yy = 0;
            for (int i = 0; i < n; i++) { double x = sent[i], y = got[i + d]; xy += x * y; xx += x * x; yy += y * y; }
            // The 1e-9 term keeps an all-silent window from dividing by zero.
            best = Math.Max(best, xy / Math.Sqrt(xx * yy + 1e-9));
        }
        return best;
    }

    /// <summary>
    /// The player's voice output is the AudioSource on the VoiceChatPlayer root object.
    /// </summary>
    static AudioSource Speaker() => Player.Roots.First(r => r.name == "VoiceChatPlayer").GetComponent<AudioSource>();

    [Fact]
    public void MicQueueLetsTheFirstSpeakAndClosesTheOthers()
    {
        using var s = new Session();
        s.Login();
        using var b = s.AtTable(1)[0];
        // Nobody is speaking yet, so the first press takes the mic at once: the volume meter and
        // the seat-1 speaking mark appear, and the clock starts between 50 and 60.
        s.Do(Enter1);
        Assert.True(s.UntilShows(Button1 + "\"结束发言\""), s.Show());
        Assert.True(s.Until(() => s.Shows("CanvasGame/MicrophoneVolumn [")), s.Show());
        Assert.Contains("CanvasGame/Player1/Speaking [", s.Show());
        Assert.InRange(int.Parse(s.Find("CanvasGame/ClockNumber").GetComponent<Text>().text), 50, 60);

        // Action 1 from the bot asks for the mic. Waiting until the sequence lists two users puts
        // the bot in the queue behind the player.
        b.Send(new MicrophoneActionMessage { _userId = b.User._id, _action = 1 });
        b.Wait<MicrophoneSequenceMessage>(m => m._users.Count == 2);
        s.Do("call CanvasGame MicListButtonCB");
        const string Items = "CanvasDialog/MicQueueDialog(Clone)/Dialog/ScrollView/Viewport/Content/";
        Assert.True(s.UntilShows(Items + "Item2/NickName [Text] \"" + b.User._nickname + "\""), s.Show());

        // A second press ends the player's turn: the bot at seat 2 speaks, the player's meter goes
        // away, and the bot leaves the queue list.
        s.Do(Enter1);
        Assert.True(s.UntilShows(Button1 + "\"排麦\""), s.Show());
        Assert.True(s.UntilShows("CanvasGame/Player2/Speaking ["), s.Show());
        Assert.DoesNotContain("CanvasGame/MicrophoneVolumn [", s.Show());
        Assert.DoesNotContain(Items + "Item2 [", s.Show());

        // Pressing while someone else speaks queues the player, and pressing again leaves the
        // queue, so the label comes back.
        s.Do(Enter1);
        Assert.True(s.UntilShows(Button1 + "\"下麦\""), s.Show());
        s.Do(Enter1);
        Assert.True(s.UntilShows(Button1 + "\"排麦\""), s.Show());
    }

    [Fact]
    public void VoiceIsRecordedEncodedRelayedAndPlayed()
    {
        // Five seconds of tone at 22050 samples a second makes 110250 samples.
        float[] sent = Tone(22050 * 5);
        using var s = new Session();
        // Set after the Session is made, because the session reset clears Microphone.WavFile.
        Microphone.WavFile = Wav(sent);
        s.Login();
        // The user-defined table allows 200 seconds of speaking, so the turn does not end during
        // the long checks below.
        using var b = s.AtTable(1, new TableData { _name = "t", _config = WerewolfConfig.GetTheConfig(1, 1, Role.Witch), _secondsSpeak = 200 })[0];
        var voice = Voice(s, b);
        float start = Time.time;
        s.Do(Enter1);
        var heard = new List<float>();
        Assert.True(Paced(s, () =>
        {
            // Each relayed packet is decoded with a fresh SpeexCodec(640, 1), and the samples are
            // added to heard.
            for (IMessage m; (m = voice.ReceiveMessage()) != null;)
                if (m is VoiceServer_DataMessage d)
                    heard.AddRange(new SpeexCodec(640, 1).Decode(new VoiceChatPacket { Data = d._voiceData, FragmentLength = d._length }));
            // 20480 samples are four 5120-sample packets, enough for the 19000 + 999 samples that
            // Follows reads.
            return heard.Count >= 20480;
        }), "heard " + heard.Count);
        Assert.True(Follows(sent, heard.ToArray(), 19000) > 0.9);
        Assert.True(s.Find("CanvasGame/MicrophoneVolumn/Image").GetComponent<Image>().fillAmount > 0.2f);

        var codec = new SpeexCodec(640, 1);
        // Each packet encodes 5120 samples, so 20 packets cover the first 102400 samples of the
        // tone.
        for (int k = 0; k < 20; k++) // 20 packets at once: all of them are played after a few frames
        {
            VoiceChatPacket p = codec.Encode(sent.Skip(k * 5120).Take(5120).ToArray());
            voice.Send(new VoiceServer_DataMessage { _tableId = RoomManager.TableID, _chairId = 1, _length = p.FragmentLength, _voiceData = p.Data });
        }
        var clip = new float[20 * 5120];
        // Waits until the speaker's clip has any non-zero sample, meaning playback has begun.
        Assert.True(s.Until(() => Speaker().clip.GetData(clip, 0) && clip.Any(x => x != 0)), s.Show());
        // The pause and extra frames let the remaining packets be written. The check after index
        // 19 × 5120 + 1000 = 98280 shows that the last packet reached the clip.
        Thread.Sleep(300);
        s.Frames(4);
        Assert.True(Speaker().clip.GetData(clip, 0) && clip.Skip(19 * 5120 + 1000).Any(x => x != 0));
        Assert.True(Follows(sent, clip, 19000) > 0.9);

        // past the microphone clip's 120 s (game time, at 2 ms a frame): the tone of the first 5 s isn't read again
        var volume = s.Find("CanvasGame/MicrophoneVolumn/Image").GetComponent<Image>();
        // Only meter values taken after game time start + 8 count. By then the five-second tone is
        // over, so anything louder than 0 before start + 124 means the looping clip was read
        // again.
        float loudest = 0;
        Assert.True(s.Until(() =>
        {
            if (Time.time > start + 8) loudest = Math.Max(loudest, volume.fillAmount);
            return Time.time >= start + 124;
        }, 30));
        Assert.Equal(0, loudest);
        voice.Close();
    }

    [Fact]
    public void MuteSilencesTheListenerAndEndingTheTurnStopsSending()
    {
        using var s = new Session();
        Microphone.WavFile = Wav(Tone(22050 * 5));
        s.Login();
        using var b = s.AtTable(1)[0];
        const string Mute = "click CanvasGame/Mute", Muted = "call CanvasGame/Mute HandleValueChange";
        // Each click toggles the Mute control, and the call runs its change handler. The first
        // round must mute the speaker and the second must unmute it.
        s.Do(Mute);
        s.Do(Muted);
        bool muted = Speaker().mute;
        s.Do(Mute);
        s.Do(Muted);
        Assert.True(muted && !Speaker().mute);

        var voice = Voice(s, b);
        s.Do(Enter1);
        // Data on the bot's voice socket shows the player is sending. The next press ends the
        // turn.
        Assert.True(Paced(s, () => voice.ReceiveMessage() is VoiceServer_DataMessage));
        s.Do(Enter1);
        Assert.True(Paced(s, () => s.Shows(Button1 + "\"排麦\"")), s.Show());
        s.Do(Enter1); // at once again: the microphone records again
        Assert.True(Paced(s, () => s.Shows("CanvasGame/MicrophoneVolumn [")), s.Show());
        s.Frames(1); // the new recorder starts
        s.Do(Enter1);
        DateTime last = DateTime.Now;
        // last is updated on every data message. The condition holds once a full second passes
        // with none, meaning sending stopped after the turn ended.
        Assert.True(Paced(s, () => (voice.ReceiveMessage() is VoiceServer_DataMessage ? last = DateTime.Now : last) < DateTime.Now.AddSeconds(-1)));
        voice.Close();
    }

    /// <summary>
    /// VoiceChatManager keeps its instance in a private static field, reached here by reflection.
    /// </summary>
    static readonly FieldInfo Manager = typeof(VoiceChatManager).GetField("manager", BindingFlags.NonPublic | BindingFlags.Static);

    // The server stand-in under --gcloud (a Tencent app id, no voice server of its own), and no voice manager yet,
    // as in a new process: GCloud voice.
    static Session GCloud(bool fails)
    {
        var s = new Session(gcloud: true);
        // Clearing the instance before Login makes the next scene create a new manager, which
        // picks up the GCloud setting.
        Manager.SetValue(null, null);
        s.Login();
        // Set only after Login, so that only the table's room join is affected.
        GCloudVoice.JoinFails = fails;
        return s;
    }

    /// <summary>
    /// Reads the public CurrentRoom field from the manager instance.
    /// </summary>
    static string Room() => (string)Manager.FieldType.GetField("CurrentRoom").GetValue(Manager.GetValue(null));

    [Fact]
    public void GCloudVoiceJoinsAndQuitsTheTableRoom()
    {
        using var s = GCloud(false);
        s.AtTable();
        // The room is named by the table id as a string. Quitting through SendQuitRoom goes back
        // to the Hall and leaves the room name empty.
        Assert.True(s.Until(() => Room() == RoomManager.TableID.ToString()), Room());
        s.Do("call CanvasGame SendQuitRoom 255");
        Assert.True(s.Until(() => SceneController.CurrentScene == SceneType.Hall && Room() == ""), Room());
    }

    [Fact]
    public void AFailedGCloudJoinIsRetriedThenLeadsBackToTheHall()
    {
        using var s = GCloud(true);
        // The finally resets the static JoinFails so later tests in the process join normally.
        try
        {
            // Game time from table creation to the failure dialog must be at least 30 seconds, the
            // span of the retries.
            float joined = Time.time;
            s.AtTable();
            Assert.True(s.UntilShows("CanvasDialog/MessageDialog(Clone)/Content [Text] \"连接语音服务器失败(2)\"", 60), s.Show());
            Assert.True(Time.time - joined >= 30);
            s.Do("call CanvasDialog/MessageDialog(Clone) HandleConfirm");
            Assert.True(s.Until(() => SceneController.CurrentScene == SceneType.Hall && Player.Roots.Any(r => r.name == "CanvasHall")), s.Show());
        }
        finally { GCloudVoice.JoinFails = false; }
    }
}
