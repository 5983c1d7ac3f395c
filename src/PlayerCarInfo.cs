/*
 * Holds one player's car setup and racing record and converts it to and from a binary stream. The
 * constructor sizes every array from the LevelParameters limits and fills in defaults. Serialize
 * and Deserialize walk the fields in the same fixed order, so the stream has no field names or
 * lengths for the arrays. Any change to that order or to the LevelParameters sizes shifts every
 * later value when older data is read.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
public class PlayerCarInfo : IBytesSerializable
{
    public string PlayerName;
    public int CarPrefab;
    public int[] TuningElements;    // wszystkie elementy tuninu
    public int[] ElementsColor;     // kolory budowy
    public bool[,] UnlockedTuningParts; // odlokowane elemementy tuningu
    public string Plate;            // tablica rejestracyjna

    public int Distance;
    public int Races;               // wszystkie wyscigi
    public int Podiums;             // podiumy
    public float[,] BestTimesOnTrackVariants;

    /// <summary>
    /// PlayerName starts empty, Plate starts as fixed text, and the counters, tuning choices and
    /// colors start at zero with no parts unlocked.
    /// </summary>
    public PlayerCarInfo(int carPrefab)
    {      
        PlayerName = string.Empty;
        CarPrefab = carPrefab;

        TuningElements = new int[LevelParameters.MaxTuningSlots];
        ElementsColor = new int[LevelParameters.MaxTuningSlots];
        UnlockedTuningParts = new bool[LevelParameters.MaxTuningSlots, LevelParameters.MaxTuningParts];

        Plate = "SGP 4EV3R";
        Distance = 0;
        Races = 0;
        Podiums = 0;

        // Every track and variant pair starts with a best time of 60000.
        BestTimesOnTrackVariants = new float[LevelParameters.MaxTracksNumber, LevelParameters.MaxTrackVariantsNumber];
        for (int i = 0; i < LevelParameters.MaxTracksNumber; i++)
        {
            for (int j = 0; j < LevelParameters.MaxTrackVariantsNumber; j++)
                BestTimesOnTrackVariants[i, j] = 60000;
        }

        for (int tuningSlot = 0; tuningSlot < LevelParameters.MaxTuningSlots; tuningSlot++)
        {
            TuningElements[tuningSlot] = 0;
            ElementsColor[tuningSlot] = 0;
            for (int part = 0; part < LevelParameters.MaxTuningParts; part++)
                UnlockedTuningParts[tuningSlot, part] = false;
        }
    }

    /// <summary>
    /// Strings are written length-prefixed by BinaryWriter, while the arrays are written with no
    /// length, so the reader must know the sizes from LevelParameters.
    /// </summary>
    public void Serialize(BinaryWriter writer)
    {
        writer.Write(this.PlayerName);
        writer.Write(this.CarPrefab);
        writer.Write(this.Plate);
        writer.Write(this.Distance);
        writer.Write(this.Races);
        writer.Write(this.Podiums);
        // Row-major order, all variants of one track before the next: with 2 tracks and 2 variants
        // this writes [0,0], [0,1], [1,0], [1,1], four floats of 4 bytes each.
        for (int i = 0; i < LevelParameters.MaxTracksNumber; i++)
        {
            for (int j = 0; j < LevelParameters.MaxTrackVariantsNumber; j++)
                writer.Write(BestTimesOnTrackVariants[i, j]);
        }
        for (int slot = 0; slot < LevelParameters.MaxTuningSlots; slot++)
        {
            for (int part = 0; part < LevelParameters.MaxTuningParts; part++)
                writer.Write(this.UnlockedTuningParts[slot, part]);
        }
        for (int slot = 0; slot < LevelParameters.MaxTuningSlots; slot++)
            writer.Write(this.TuningElements[slot]);
        for (int slot = 0; slot < LevelParameters.MaxTuningSlots; slot++)
            writer.Write(this.ElementsColor[slot]);
    }

    /// <summary>
    /// Reads into the existing BestTimesOnTrackVariants and UnlockedTuningParts arrays, so those
    /// must already be allocated at the current sizes, as the constructor does.
    /// </summary>
    public void Deserialize(BinaryReader reader)
    {
        this.PlayerName = reader.ReadString();
        this.CarPrefab = reader.ReadInt32();
        this.Plate = reader.ReadString();
        this.Distance = reader.ReadInt32();
        this.Races = reader.ReadInt32();
        this.Podiums = reader.ReadInt32();
        for (int i = 0; i < LevelParameters.MaxTracksNumber; i++)
        {
            for (int j = 0; j < LevelParameters.MaxTrackVariantsNumber; j++)
                BestTimesOnTrackVariants[i, j] = reader.ReadSingle();
        }
        for (int slot = 0; slot < LevelParameters.MaxTuningSlots; slot++)
        {
            for (int part = 0; part < LevelParameters.MaxTuningParts; part++)
                this.UnlockedTuningParts[slot, part] = reader.ReadBoolean();
        }
        // Unlike the two grids above, the tuning and color arrays are replaced with new ones, so
        // after loading their length is always MaxTuningSlots.
        this.TuningElements = new int[LevelParameters.MaxTuningSlots];
        for (int slot = 0; slot < this.TuningElements.Length; slot++)
            this.TuningElements[slot] = reader.ReadInt32();
        this.ElementsColor = new int[LevelParameters.MaxTuningSlots];
        for (int slot = 0; slot < this.ElementsColor.Length; slot++)
            this.ElementsColor[slot] = reader.ReadInt32();
    }
}
