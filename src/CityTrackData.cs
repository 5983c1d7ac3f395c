/*
 * Stores the per-variant progress of one track and writes it as an Int32 count followed by that
 * many CityTrackVariantData records, so Deserialize sizes its array from the file rather than from
 * LevelParameters.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class CityTrackData : IBytesSerializable
{
    public CityTrackVariantData[] VariantsData;

    public CityTrackData()
    {
        // Every slot gets a default variant, so Serialize never meets a null entry.
        VariantsData = new CityTrackVariantData[LevelParameters.MaxTrackVariantsNumber];
        for (int x = 0; x < VariantsData.Length; x++)
        {
            VariantsData[x] = new CityTrackVariantData();
        }
    }
    public void Deserialize(BinaryReader reader)
    {
        VariantsData = new CityTrackVariantData[(reader.ReadInt32())];

        for (int x = 0; x < VariantsData.Length; x++)
        {
            VariantsData[x] = new CityTrackVariantData();
            VariantsData[x].Deserialize(reader);
        }
    }

    public void Serialize(BinaryWriter writer)
    {
        writer.Write(VariantsData.Length);

        for (int x = 0; x < VariantsData.Length; x++)
        {
            VariantsData[x].Serialize(writer);
        }
    }
}
