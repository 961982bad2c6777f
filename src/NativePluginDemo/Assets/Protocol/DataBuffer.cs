public interface ISerializable
{
    void WriteToBuffer(DataBuffer buffer);
    void ReadFromBuffer(DataBuffer buffer);
}
