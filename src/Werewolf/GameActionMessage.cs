/*
 * Defines three Werewolf network messages on the IMessage base. Each constructor passes its own
 * message number to the base, and WriteBody and ReadBody move the fields through a DataBuffer.
 * Each ReadBody reads exactly the fields its WriteBody writes, with the same types and in the same
 * order. That order is the layout the other side must match.
 */
namespace Werewolf
{
    public class GameActionMessage : IMessage
    {
        public short _stage;
        public byte _action;
        public byte _from;
        public byte _to0;
        public byte _to1;

        /// <summary>
        /// The three byte fields start at byte.MaxValue rather than 0, so any field the sender
        /// leaves unset goes out as that value. ReadBody replaces all of them.
        /// </summary>
        public GameActionMessage() : base(787)
        {
            _from = byte.MaxValue;
            _to0 = byte.MaxValue;
            _to1 = byte.MaxValue;
        }
        public override void WriteBody(DataBuffer buffer)
        {
            buffer.WriteShort(_stage);
            buffer.WriteByte(_action);
            buffer.WriteByte(_from);
            buffer.WriteByte(_to0);
            buffer.WriteByte(_to1);
        }
        public override void ReadBody(DataBuffer buffer)
        {
            _stage = buffer.ReadShort();
            _action = buffer.ReadByte();
            _from = buffer.ReadByte();
            _to0 = buffer.ReadByte();
            _to1 = buffer.ReadByte();
        }
    }

    public class ContinuePlayMessage : IMessage
    {
        public WerewolfClientData _data;

        public ContinuePlayMessage() : base(786)
        {
        }
        public override void WriteBody(DataBuffer buffer)
        {
            // _data must be assigned before sending. ReadBody instead builds a new
            // WerewolfClientData and fills it from the buffer.
            _data.WriteToBuffer(buffer);
        }
        public override void ReadBody(DataBuffer buffer)
        {
            _data = new WerewolfClientData();
            _data.ReadFromBuffer(buffer);
        }
    }

    public class ChatMessage : IMessage
    {
        public byte _chairId;
        public byte _type;
        public string _content;

        public ChatMessage() : base(782)
        {
        }
        public override void WriteBody(DataBuffer buffer)
        {
            buffer.WriteByte(_chairId);
            buffer.WriteByte(_type);
            buffer.WriteString(_content);
        }
        public override void ReadBody(DataBuffer buffer)
        {
            _chairId = buffer.ReadByte();
            _type = buffer.ReadByte();
            _content = buffer.ReadString();
        }
    }
}
