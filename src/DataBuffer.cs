/*
 * Serializes values into and out of a caller-supplied byte array through a single cursor shared by
 * reads and writes, which Seek moves and Tell reports. Wider numbers are composed from narrower
 * ones, high part first, and collections are a count followed by their elements. ISerializable
 * types write and read themselves through the same buffer, which is how the list and dictionary
 * methods recurse into element types. Nothing checks the array's length, so going past its end
 * throws from the array access or Array.Copy.
 */
using System;
using System.Collections.Generic;
using System.Text;

public interface ISerializable
{
    void WriteToBuffer(DataBuffer buffer);
    void ReadFromBuffer(DataBuffer buffer);
}

// Big-endian reader/writer over a fixed byte array; counts and string lengths are shorts.
public class DataBuffer
{
    private byte[] _buffer;
    private int _pos;

    public DataBuffer(byte[] buffer)
    {
        _buffer = buffer;
    }

    public byte[] GetBuffer() { return _buffer; }
    public int Tell() { return _pos; }
    public void Seek(int pos) { _pos = pos; }

    public void WriteByte(byte v) { _buffer[_pos++] = v; }
    public byte ReadByte() { return _buffer[_pos++]; }

    public void WriteShort(short v) { WriteByte((byte)(v >> 8)); WriteByte((byte)v); }
    /// <summary>
    /// C# evaluates operands left to right, so the first byte read becomes the high byte: 01 02
    /// gives 258.
    /// </summary>
    public short ReadShort() { return (short)(ReadByte() << 8 | ReadByte()); }

    public void WriteInt(int v) { WriteShort((short)(v >> 16)); WriteShort((short)v); }
    /// <summary>
    /// The low half is taken as ushort so its sign bit does not spread into the high half. Example:
    /// 00 00 80 00 gives high 0 and low 0x8000 read as 32768, so the result is 32768, not -32768.
    /// </summary>
    public int ReadInt() { return ReadShort() << 16 | (ushort)ReadShort(); }

    public void WriteLong(long v) { WriteInt((int)(v >> 32)); WriteInt((int)v); }
    /// <summary>
    /// Same idea, with uint keeping the low 32 bits unsigned.
    /// </summary>
    public long ReadLong() { return (long)ReadInt() << 32 | (uint)ReadInt(); }

    /// <summary>
    /// Writes the float's IEEE 754 bit pattern as an int.
    /// </summary>
    public void WriteFloat(float v) { WriteInt(BitConverter.SingleToInt32Bits(v)); }
    public float ReadFloat() { return BitConverter.Int32BitsToSingle(ReadInt()); }

    public void WriteRawBytes(byte[] bytes, int offset, int count)
    {
        Array.Copy(bytes, offset, _buffer, _pos, count);
        _pos += count;
    }

    public void ReadRawBytes(byte[] bytes, int offset, int count)
    {
        Array.Copy(_buffer, _pos, bytes, offset, count);
        _pos += count;
    }

    public void WriteString(string s)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(s ?? string.Empty);
        // The prefix counts UTF-8 bytes, not characters; null is written like an empty string,
        // with prefix 0.
        WriteShort((short)bytes.Length);
        WriteRawBytes(bytes, 0, bytes.Length);
    }

    public string ReadString()
    {
        // Read as unsigned, so prefixes up to 65535 round-trip: 40000 is written as (short)-25536
        // and read back as 40000.
        int len = (ushort)ReadShort();
        _pos += len;
        // The cursor moves past the string first, then the len bytes ending at the new position
        // are decoded.
        return Encoding.UTF8.GetString(_buffer, _pos - len, len);
    }

    public void WriteIntList(List<int> list)
    {
        WriteShort((short)list.Count);
        foreach (int v in list) WriteInt(v);
    }

    public List<int> ReadIntList()
    {
        List<int> list = new List<int>();
        // The count is read as a signed short and the loop runs while it is positive, so 0 or a
        // negative count gives an empty list.
        for (int n = ReadShort(); n > 0; n--) list.Add(ReadInt());
        return list;
    }

    public void WriteList<T>(List<T> list) where T : ISerializable
    {
        WriteShort((short)list.Count);
        foreach (T v in list) v.WriteToBuffer(this);
    }

    public List<T> ReadList<T>() where T : ISerializable, new()
    {
        List<T> list = new List<T>();
        for (int n = ReadShort(); n > 0; n--) list.Add(ReadOne<T>());
        return list;
    }

    private T ReadOne<T>() where T : ISerializable, new()
    {
        // Relies on the new() constraint for a parameterless constructor; the new object fills
        // itself from the current cursor.
        T v = new T();
        v.ReadFromBuffer(this);
        return v;
    }

    public void WriteDictionary_ByInt<T>(Dictionary<int, T> dict) where T : ISerializable
    {
        WriteShort((short)dict.Count);
        foreach (var p in dict) { WriteInt(p.Key); p.Value.WriteToBuffer(this); }
    }

    public Dictionary<int, T> ReadDictionary_ByInt<T>() where T : ISerializable, new()
    {
        var dict = new Dictionary<int, T>();
        // The key expression runs before ReadOne, matching the write order of key then value; a
        // repeated key keeps the last value read.
        for (int n = ReadShort(); n > 0; n--) dict[ReadInt()] = ReadOne<T>();
        return dict;
    }

    public void WriteDictionary_IntByInt(Dictionary<int, int> dict)
    {
        WriteShort((short)dict.Count);
        foreach (var p in dict) { WriteInt(p.Key); WriteInt(p.Value); }
    }

    public Dictionary<int, int> ReadDictionary_IntByInt()
    {
        var dict = new Dictionary<int, int>();
        for (int n = ReadShort(); n > 0; n--) dict[ReadInt()] = ReadInt();
        return dict;
    }

    public void WriteDictionary_ByteByInt(Dictionary<int, byte> dict)
    {
        WriteShort((short)dict.Count);
        foreach (var p in dict) { WriteInt(p.Key); WriteByte(p.Value); }
    }

    public Dictionary<int, byte> ReadDictionary_ByteByInt()
    {
        var dict = new Dictionary<int, byte>();
        for (int n = ReadShort(); n > 0; n--) dict[ReadInt()] = ReadByte();
        return dict;
    }

    public void WriteDictionary_StringByInt(Dictionary<int, string> dict)
    {
        WriteShort((short)dict.Count);
        foreach (var p in dict) { WriteInt(p.Key); WriteString(p.Value); }
    }

    public Dictionary<int, string> ReadDictionary_StringByInt()
    {
        var dict = new Dictionary<int, string>();
        for (int n = ReadShort(); n > 0; n--) dict[ReadInt()] = ReadString();
        return dict;
    }
}
