using System.IO;

/// <summary>
/// A save object that writes itself to a binary stream and reads itself back in the same order.
/// </summary>
public interface IBytesSerializable
{
    void Serialize(BinaryWriter writer);
    void Deserialize(BinaryReader reader);
}
