/*
 * Codec kinds, and an interface turning raw float samples into VoiceChatPacket and back.
 */
using UnityEngine;

namespace VoiceChat
{
	public enum CodecType
	{
		Speex
	}

	public interface ICodec
	{
		VoiceChatPacket Encode(float[] rawData);

		float[] Decode(VoiceChatPacket packet);
	}
}
