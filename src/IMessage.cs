/*
 * Frames messages for the wire and rebuilds them by id. WriteToBuffer reserves eight bytes, writes
 * the body, then seeks back to fill in the length and id. MessageFactory's static constructor
 * creates one instance of each concrete IMessage subclass that has a parameterless constructor, to
 * learn its id. ParseMessage reads a header, creates the type mapped to that id and has it read
 * its own body.
 */
using System;
using System.Collections.Generic;

// On the wire: int total length (counting itself), int message id, then the body.
public class MessageHeader
{
    public int _length;
    public int _id;

    public MessageHeader(int id)
    {
        _id = id;
    }

    public MessageHeader(DataBuffer buffer)
    {
        _length = buffer.ReadInt();
        _id = buffer.ReadInt();
    }
}

public abstract class IMessage
{
    public MessageHeader _header;

    public IMessage(int id)
    {
        _header = new MessageHeader(id);
    }

    public void WriteToBuffer(DataBuffer buffer)
    {
        int start = buffer.Tell();
        buffer.Seek(start + 8);
        WriteBody(buffer);
        int end = buffer.Tell();
        // The length counts the header too: a 4-byte body written from position 100 ends at 112,
        // so the length is 12.
        _header._length = end - start;
        buffer.Seek(start);
        buffer.WriteInt(_header._length);
        buffer.WriteInt(_header._id);
        buffer.Seek(end);
    }

    public abstract void WriteBody(DataBuffer buffer);
    public abstract void ReadBody(DataBuffer buffer);
}

public static class MessageFactory
{
    private static Dictionary<int, Type> _types = new Dictionary<int, Type>();

    static MessageFactory()
    {
        foreach (Type t in typeof(IMessage).Assembly.GetTypes())
        {
            if (!t.IsAbstract && t.IsSubclassOf(typeof(IMessage)) && t.GetConstructor(Type.EmptyTypes) != null)
            {
                _types[((IMessage)Activator.CreateInstance(t))._header._id] = t;
            }
        }
    }

    public static IMessage ParseMessage(DataBuffer buffer)
    {
        MessageHeader header = new MessageHeader(buffer);
        Type t;
        if (!_types.TryGetValue(header._id, out t))
        {
            // An unknown id gives null, with the read position left just after the header and the
            // body unread.
            return null;
        }
        IMessage msg = (IMessage)Activator.CreateInstance(t);
        msg._header = header;
        msg.ReadBody(buffer);
        return msg;
    }
}
