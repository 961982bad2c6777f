/*
 * Encoded voice payload with per-fragment byte length, codec type and message ID.
 */
using System;

namespace VoiceChat
{
    public struct VoiceChatPacket
    {
        public byte[] Data { get; set; }
        public Int16 FragmentLength { get; set; }
        public CodecType Type { get; set; }
        public int PacketID { get; set; }
    }
}
