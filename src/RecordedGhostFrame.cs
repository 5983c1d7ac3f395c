/*
 * Stores a recorded lap. CarRecordData holds the frames plus the lap time, car prefab number and
 * name, and each CarRecordFrame holds a pose, lap progress and timestamp. The frame list is
 * written as an Int32 count followed by the frames, each nine floats or 36 bytes, and both sides
 * must keep the same field order.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class CarRecordData : IBytesSerializable
{
    public CarRecordFrame[] RecordedTab;
    public float BestLapTime;
    public int CarPrefabNr;
    public string CarName;

    public CarRecordData()
    {
        // BestLapTime starts at 6000 and CarName at "-", so Serialize never writes a null string,
        // which BinaryWriter rejects.
        BestLapTime = 6000;
        CarPrefabNr = 0;
        CarName = "-";

        //default values
        RecordedTab = new CarRecordFrame[0];
    }
    public void Deserialize(BinaryReader reader)
    {
        // A stored count of 0 yields an empty array, the same state the constructor sets.
        RecordedTab = new CarRecordFrame[reader.ReadInt32()];
        for (int x = 0; x < RecordedTab.Length; x++)
        {
            RecordedTab[x] = new CarRecordFrame();
            RecordedTab[x].Deserialize(reader);
        }

        BestLapTime = reader.ReadSingle();
        CarPrefabNr = reader.ReadInt32();
        // Reads the length-prefixed string written by BinaryWriter.Write(string).
        CarName = reader.ReadString();
    }

    public void Serialize(BinaryWriter writer)
    {
        writer.Write(RecordedTab.Length);
        for (int x = 0; x < RecordedTab.Length; x++)
        {
            RecordedTab[x].Serialize(writer);
        }

        writer.Write(BestLapTime);
        writer.Write(CarPrefabNr);
        writer.Write(CarName);
    }
}


[System.Serializable]
public class CarRecordFrame : IBytesSerializable
{
    public SerializableVector3 position;
    public SerializableQuaternion rotation;
    public float lapProgress;
    public float timeStamp;

    public void Deserialize(BinaryReader reader)
    {
        // Implicit conversions turn the Unity types into the serializable wrappers.
        position = DeserializeVector3(reader);
        rotation = DeserializeQuaternion(reader);

        lapProgress = reader.ReadSingle();
        timeStamp = reader.ReadSingle();
    }

    public void Serialize(BinaryWriter writer)
    {
        // position and rotation are passed where Vector3 and Quaternion are expected, relying on
        // implicit conversions from the wrappers.
        SerializeVector3(writer, position);
        SerializeQuaternion(writer, rotation);
        writer.Write(lapProgress);
        writer.Write(timeStamp);
    }

    Vector3 DeserializeVector3(BinaryReader reader)
    {
        float x = reader.ReadSingle();
        float y = reader.ReadSingle();
        float z = reader.ReadSingle();

        return new Vector3(x, y, z);
    }
    void SerializeVector3(BinaryWriter writer, Vector3 value)
    {
        writer.Write(value.x);
        writer.Write(value.y);
        writer.Write(value.z);
    }

    /// <summary>
    /// Components are read as x, y, z, w, the order in which SerializeQuaternion writes them.
    /// </summary>
    Quaternion DeserializeQuaternion(BinaryReader reader)
    {
        float x = reader.ReadSingle();
        float y = reader.ReadSingle();
        float z = reader.ReadSingle();
        float w = reader.ReadSingle();

        return new Quaternion(x, y, z, w);
    }
    void SerializeQuaternion(BinaryWriter writer, Quaternion value)
    {
        writer.Write(value.x);
        writer.Write(value.y);
        writer.Write(value.z);
        writer.Write(value.w);
    }
}
