/*
 * Holds one track variant's progress: best times, counters, an unlock flag and a ghost lap.
 * Serialize and Deserialize use a fixed field order that differs from the declaration order, so
 * both must change together. Unlocked adds a demo-build check against the grand-prix table.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class CityTrackVariantData : IBytesSerializable
{
    public float PlayerBestLapTime;
    public float PlayerBestGPRaceTime;
    public float WorldBestTime;
    public float PlayerOptimalTime;
    public int BestTime_NeedsSend;
    public int Passed;
    public int PodiumsInGP;
    public bool IsUnlocked;
    public CarRecordData GhostRecordData;
    public int CurrentStarsInGP;

    public CityTrackVariantData()
    {
        // Times start at 60000 and BestTime_NeedsSend at -1, while IsUnlocked stays false.
        PlayerBestLapTime = 60000;
        PlayerBestGPRaceTime = 60000;
        WorldBestTime = 60000;
        PlayerOptimalTime = 60000;
        GhostRecordData = new CarRecordData();
        CurrentStarsInGP = 0;
        PodiumsInGP = 0;
        BestTime_NeedsSend = -1;
    }

    /// <summary>
    /// Reads four floats, Passed, IsUnlocked, the ghost record, then stars, podiums and
    /// BestTime_NeedsSend.
    /// </summary>
    public void Deserialize(BinaryReader reader)
    {
        PlayerBestLapTime = reader.ReadSingle();
        PlayerBestGPRaceTime = reader.ReadSingle();
        WorldBestTime = reader.ReadSingle();
        PlayerOptimalTime = reader.ReadSingle();
        Passed = reader.ReadInt32();
        IsUnlocked = reader.ReadBoolean();

        GhostRecordData = new CarRecordData();
        GhostRecordData.Deserialize(reader);

        CurrentStarsInGP = reader.ReadInt32();
        PodiumsInGP = reader.ReadInt32();
        BestTime_NeedsSend = reader.ReadInt32();
    }

    public void Serialize(BinaryWriter writer)
    {
        writer.Write(PlayerBestLapTime);
        writer.Write(PlayerBestGPRaceTime);
        writer.Write(WorldBestTime);
        writer.Write(PlayerOptimalTime);
        writer.Write(Passed);
        writer.Write(IsUnlocked);

        GhostRecordData.Serialize(writer);

        writer.Write(CurrentStarsInGP);
        writer.Write(PodiumsInGP);
        writer.Write(BestTime_NeedsSend);
    }

    /// <summary>
    /// ID 0 is always available. Any other ID needs IsUnlocked and, in the demo build, a match in
    /// the loop below.
    /// </summary>
    public bool Unlocked(int ID)
    {
        if (ID == 0)
        {
            return true;
        }
        else
        {
            if (IsUnlocked == true)
            {
                if (AchievementsManager.IsSTEAM_DEMO == true)
                {
                    for (int i = 0; i < AchievementsManager.MaxDemoGPIndex; i++)
                    {
                        // Entry i names another entry via RaceToUnlock_ID, and that entry's
                        // My_Variant is compared with ID: if entry 0 points to entry 2 with
                        // variant 5, ID 5 is unlocked.
                        if (SceneManagment.instance.GrandPrix_RaceContionTab[SceneManagment.instance.GrandPrix_RaceContionTab[i].RaceToUnlock_ID].My_Variant == (SceneManagment.VariantsEnum)ID)
                        {
                            return true;
                        }
                    }

                    return false;//cause it was not in collection of unlocked trackes in demo version
                }
                else
                {
                    return true; //ok returns true because it is in full version and raceUnlocking is unlocked
                }
            }
            else
            {
                return false;
            }
        }
    }
}
