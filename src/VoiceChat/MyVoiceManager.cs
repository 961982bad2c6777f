/*
 * Runs voice chat over a TCP connection to a voice server addressed by the room string. JoinRoom
 * connects synchronously and sets the status to ConnectOK. From then on, each OnSceneUpdate call
 * sends a heartbeat when sending has been idle, reads every complete framed message that has
 * arrived, and sends the enter-table login once per connection. Packets from the recorder are
 * wrapped in data messages and sent, while incoming data messages are turned back into packets and
 * handed to a lazily created player. QuitRoom sends a leave message, closes the socket and returns
 * the status to Beginning, which stops the update work.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace VoiceChat
{
    class MyVoiceManager : IVoiceManager
    {
        private GameObject microphoneVolume;
        private Image volumeImage;

        private short chairID;
        private int tableID;

        DateTime _lastSendTime;

        NetStatus voiceStatus = NetStatus.Beginning;
        delegate void AsynHandler(string ip, int port);

        public MyVoiceManager(int userID, short chairID, int tableID)
        {
            this.userID = userID.ToString();
            this.chairID = chairID;
            this.tableID = tableID;
        }

        /// <summary>
        /// This is set as the recorder's packet callback, so it runs for every encoded packet; the
        /// chair and table IDs tag the data for the server.
        /// </summary>
        private void SendPacket(VoiceChatPacket packet)
        {
            VoiceServer_DataMessage message = new VoiceServer_DataMessage()
            {
                _chairId = chairID,
                _length = packet.FragmentLength,
                _voiceData = packet.Data,
                _voiceType = (byte) packet.Type,
                _tableId = tableID,
            };
            SendVoiceMessage(message);
        }

        private void HandleVoiceConnectOK()
        {
            // Before any send, _lastSendTime is DateTime.MinValue, so the first connected update
            // sends a heartbeat. After that, a heartbeat goes out only when nothing has been sent
            // for over 5 seconds.
            IMessage msg = GetHeartMessage();
            if (msg != null)
            {
                SendVoiceMessage(msg);
            }
            ReceiveVoiceMessage();

            // The flag limits login to once per connection; ExitVoiceServer clears it so the next
            // connection logs in again.
            if (!voiceHasLogin)
            {
                voiceHasLogin = true;

                VoiceServer_EnterTableMessage loginMsg = new VoiceServer_EnterTableMessage();
                loginMsg._chairId = chairID;
                loginMsg._tableId = tableID;
                loginMsg._userId = int.Parse(userID);
                SendVoiceMessage(loginMsg);
            }
        }

        private void SendVoiceMessage(IMessage msg)
        {
            try
            {
                // Messages are dropped silently when there is no connected socket.
                if (msg != null && voiceSocket != null && voiceSocket.Connected)
                {
                    // The shared write buffer is rewound so each message is serialized from offset
                    // 0 and Tell gives its exact length.
                    voiceWriteBuffer.Seek(0);
                    msg.WriteToBuffer(voiceWriteBuffer);
                    voiceSocket.Send(voiceWriteBuffer.GetBuffer(), 0, voiceWriteBuffer.Tell(), SocketFlags.None);
                    _lastSendTime = DateTime.Now;
                }
            }
            catch (SocketException)
            {
                // ConnectError makes OnSceneUpdate do nothing, so heartbeats, reads and login stop
                // until JoinRoom connects again. Exceptions other than SocketException are not
                // caught here.
                voiceStatus = NetStatus.ConnectError;
            }
        }

        public void ExitVoiceServer()
        {
            VoiceServer_LeaveTableMessage message = new VoiceServer_LeaveTableMessage()
            {
                _chairId = chairID,
                _tableId = tableID,
                _userId = int.Parse(userID),
            };

            SendVoiceMessage(message);
            voiceSocket.Close();

            voiceStatus = NetStatus.Beginning;
            voiceHasLogin = false;
        }

        private void ConnectVoiceServer(string ip, int port)
        {
            try
            {
                Debug.Log("*****Begin connect voice server");
                if (voiceSocket != null)
                {
                    voiceSocket.Close();
                }
                voiceSocket = new Socket (AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // Connect blocks the calling thread. When ParseIP returns null, Connect throws and
                // the catch below sets ConnectError.
                voiceSocket.Connect(ParseIP(ip), port);
                voiceStatus = NetStatus.ConnectOK;
                Debug.Log("*****Connect voice server OK");
            }
            catch (Exception ex)
            {
                if (voiceSocket != null)
                {
                    voiceSocket.Close();
                }
                voiceStatus = NetStatus.ConnectError;
                Debug.LogError("服务器连接失败：" + ex.Message);
            }
        }

        IPAddress ParseIP(string host)
        {
            // Any host containing a letter, digit or underscore goes through DNS. The first IPv4
            // address is returned, or null if none is found or the lookup throws.
            if (Regex.IsMatch(host, @"[\w]"))
            {
                try
                {
                    return Array.Find(Dns.GetHostAddresses(host), a => a.AddressFamily == AddressFamily.InterNetwork);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return IPAddress.Parse(host);
        }

        private void ReceiveVoiceMessage()
        {
            try
            {
                //读完已到达的所有消息
                while (true)
                {
                    // Each frame is a 4-byte length that counts itself, followed by the body;
                    // voiceReadHeader alternates between waiting for the length and waiting for
                    // the rest.
                    if (voiceReadHeader && voiceSocket.Available >= 4)
                    {
                        voiceReadHeader = false;
                        voiceSocket.Receive(voiceReadBuffer.GetBuffer(), 0, 4, SocketFlags.None);
                        voiceReadBuffer.Seek(0);
                        voiceHeadLength = voiceReadBuffer.ReadInt();
                    }
                    else if (!voiceReadHeader && voiceSocket.Available >= voiceHeadLength - 4)
                    {
                        voiceReadHeader = true;
                        if (voiceHeadLength > 0)
                        {
                            // The body lands right after the 4 length bytes, so the parser reads
                            // the whole frame from offset 0. For a length of 100, the loop waits
                            // until 96 bytes are available and fills offsets 4 to 99.
                            voiceSocket.Receive(voiceReadBuffer.GetBuffer(), 4, voiceHeadLength - 4, SocketFlags.None);
                            voiceReadBuffer.Seek(0);
                            IMessage message = MessageFactory.ParseMessage(voiceReadBuffer);
                            if (message != null)
                            {
                                OnMessage(message);
                            }
                        }
                    }
                    else
                    {
                        // The loop stops once neither a length nor a full body is available, and
                        // the partial state carries over to the next update.
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private void OnMessage(IMessage msg)
        {
            MessageID id = (MessageID)msg._header._id;
            // Data messages go to playback and the enter-table reply reports a successful join;
            // all other IDs are ignored.
            switch (id)
            {
                case MessageID.VoiceServer_Data:
                    DoMessage((VoiceServer_DataMessage)msg);
                    break;
                case MessageID.VoiceServer_EnterTable:
                    OnJoinRoomComplete(true, 0);
                    break;
            }
        }

        private void DoMessage(VoiceServer_DataMessage message)
        {
            var packet = new VoiceChatPacket()
            {
                Data = message._voiceData,
                FragmentLength = message._length,
                PacketID = message._id,
                Type = (CodecType) message._voiceType,
            };
            Listen(packet);
        }

        IMessage GetHeartMessage()
        {
            if ((DateTime.Now - _lastSendTime).TotalSeconds > 5)
            {
                return new HeartMessage();
            }
            return null;
        }

        public override void OnSceneUpdate()
        {
            try
            {
                // Beginning and ConnectError do nothing, so nothing is read or sent until a
                // connect succeeds.
                switch (voiceStatus)
                {
                    case NetStatus.ConnectOK:
                        HandleVoiceConnectOK();
                        break;
                    case NetStatus.ConnectError:
                        break;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private void VolumeChange(float volume)
        {
            // Receives the recorder's mean absolute sample level, which falls between 0 and 1 for
            // normalized audio, and uses it as the indicator's fill.
            volumeImage.fillAmount = volume;
        }

        public override void QuitRoom(string room = null)
        {
            ExitVoiceServer();
        }

        public override void JoinRoom(string room)
        {
            base.JoinRoom(room);
            // The room string is a host and a port joined by '-'. The first part is the host and
            // the second is parsed as the port, which throws if it is missing or not a number.
            string[] arr = room.Split('-');
            ConnectVoiceServer(arr[0], int.Parse(arr[1]));
        }

        public override void OpenSpeaker()
        {
        }

        Socket voiceSocket;

        int voiceHeadLength;
        DataBuffer voiceWriteBuffer = new DataBuffer(new byte[40960]);
        DataBuffer voiceReadBuffer = new DataBuffer(new byte[40960]);
        bool voiceReadHeader = true;

        VoiceChatRecorder recorder;
        VoiceChatPlayer player;

        private bool voiceHasLogin;

        private bool playing;
        private void Listen(VoiceChatPacket packet)
        {
            // The player is created on first use. Play only sets its flag, and OnReceive decodes
            // the packet and queues it.
            if (!player)
            {
                player = new GameObject("VoiceChatPlayer").AddComponent<VoiceChatPlayer>();
            }
            if (!playing)
            {
                player.Play();
            }
            player.OnReceive(packet);
        }

        public override void CloseSpeaker()
        {
            if (player)
            {
                // Init rebuilds the clip, drops queued audio and stops playback.
                player.Init();
            }
        }

        public override void Mute(bool mute)
        {
            base.Mute(mute);
            // The player is also created here, so a mute chosen before any voice arrives already
            // applies to it.
            if (!player)
            {
                player = new GameObject("VoiceChatPlayer").AddComponent<VoiceChatPlayer>();
            }
            player.Mute(mute);
        }

        public override void OpenMicrophone()
        {
            // Only one recorder exists at a time, and it starts recording from its own Start.
            if (!recorder)
            {
                recorder = new GameObject("VoiceChatRecorder").AddComponent<VoiceChatRecorder>();
                recorder.SendPacketCallback = SendPacket;
                var canvasGame = GameObject.Find("CanvasGame");
                if (canvasGame)
                {
                    microphoneVolume = canvasGame.transform.Find("MicrophoneVolumn").gameObject;
                    recorder.VolumnChangeCallback = VolumeChange;

                    volumeImage = microphoneVolume.transform.Find("Image").GetComponent<Image>();
                    microphoneVolume.SetActive(true);
                }

                Debug.Log("Microphone Speak");
            }
        }

        public override void CloseMicrophone()
        {
            if (recorder)
            {
                if (microphoneVolume)
                {
                    microphoneVolume.SetActive(false);
                }
                recorder.StopRecord();
                recorder = null;    //停止的录音器发完余下的数据后自行销毁，再开麦时新建
                Debug.Log("Microphone Speak End");
            }
        }

        enum NetStatus
        {
            Beginning,
            ConnectOK,
            ConnectError,
        }
    }
}
