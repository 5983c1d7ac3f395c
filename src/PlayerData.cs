/*
 * Holds the whole single-player save: money, cars, challenge results, per-track data and
 * quick-race completion flags. The constructor builds fresh-game defaults, and Serialize and
 * Deserialize stream the same fields in one fixed order. Only the unlocked-car array and the track
 * table carry a length prefix; every other array is written and read with the current
 * LevelParameters or scene counts, so those counts must match between saving and loading.
 * SceneManagment.instance must exist before construction, saving or loading.
 */
using System;
using System.IO;
using UnityEngine;

[System.Serializable]
public class PlayerData : IBytesSerializable
{
    /// <summary>
    /// Field initializers run before the constructor body, so a new save starts with the starting
    /// money and car.
    /// </summary>
    public int Money = LevelParameters.MoneyForStart;
    public int SinglePlayer_CurrentCar = LevelParameters.StartingCarID;
    public int MoneySpendedInGP;
    public bool[] SinglePlayer_UnlockedCars;
    public CityTrackData[] CityTrackTab;
    public bool itIsTutorialPassed;

    public int AchGoodRacer;

    public PlayerCarInfo[] PlayerCarsList;

    public bool[] SinglePlayer_ChallengeBestTimes_NeedsSend;
    public float[] SinglePlayer_ChallengePlayerBestTimes;

    public int[] SinglePlayer_PlayerStarsInChallange;

    public int[] SinglePlayer_PodiumsInChallange;

    public int LastSelected_My_TunedCarID = LevelParameters.StartingCarID;

    public bool[] CompletedTimeAttack_QR_tracks;
    public bool[] CompletedLastManStand_QR_tracks;

    public PlayerData()
    {
        // Every car starts locked here, including the starting car.
        SinglePlayer_UnlockedCars = new bool[LevelParameters.MaxCarsNumber];

        // Each challenge best time starts at 60000, the same value as the track-variant times.
        SinglePlayer_ChallengePlayerBestTimes = new float[LevelParameters.MaxChallenges];
        for (int i = 0; i < LevelParameters.MaxChallenges; i++)
        {
            SinglePlayer_ChallengePlayerBestTimes[i] = 60000;
        }

        SinglePlayer_PlayerStarsInChallange = new int[LevelParameters.MaxChallenges];
        for (int i = 0; i < LevelParameters.MaxChallenges; i++)
        {
            SinglePlayer_PlayerStarsInChallange[i] = 0;
        }

        CityTrackTab = new CityTrackData[LevelParameters.MaxTracksNumber];
        for (int i = 0; i < CityTrackTab.Length; i++)
        {
            CityTrackTab[i] = new CityTrackData();
        }

        PlayerCarsList = new PlayerCarInfo[LevelParameters.MaxCarsNumber];
        for (int i = 0; i < PlayerCarsList.Length; i++)
        {
            PlayerCarsList[i]=new PlayerCarInfo(i);
        }

        SinglePlayer_PodiumsInChallange = new int[LevelParameters.MaxChallenges];
        for (int i = 0; i < LevelParameters.MaxChallenges; i++)
        {
            SinglePlayer_PodiumsInChallange[i] = 0;
        }

        SinglePlayer_ChallengeBestTimes_NeedsSend = new bool[LevelParameters.MaxChallenges];
        for (int i = 0; i < LevelParameters.MaxChallenges; i++)
        {
            SinglePlayer_ChallengeBestTimes_NeedsSend[i] = false;
        }

        // Sized from the scene's track-variant list, which is why the constructor needs
        // SceneManagment.instance.
        CompletedTimeAttack_QR_tracks = new bool[SceneManagment.instance.GlobalTrackVariants.Length];
        for (int i = 0; i < SceneManagment.instance.GlobalTrackVariants.Length; i++)
        {
            CompletedTimeAttack_QR_tracks[i]=false;
        }
        CompletedLastManStand_QR_tracks = new bool[SceneManagment.instance.GlobalTrackVariants.Length];
        for (int i = 0; i < SceneManagment.instance.GlobalTrackVariants.Length; i++)
        {
            CompletedLastManStand_QR_tracks[i] = false;
        }
    }

    /// <summary>
    /// Reads in exactly the order Serialize writes, and any change to one must be mirrored in the
    /// other, or every later field is read from the wrong bytes.
    /// </summary>
    public void Deserialize(BinaryReader reader)
    {
        SinglePlayer_CurrentCar = reader.ReadInt32();
        Money = reader.ReadInt32();
        MoneySpendedInGP = reader.ReadInt32();

        // Length-prefixed: a stored 12 followed by 12 booleans gives a 12-entry array even if
        // MaxCarsNumber has since changed.
        int SavedDataLength = reader.ReadInt32();
        SinglePlayer_UnlockedCars = new bool[SavedDataLength];
        for (int i = 0; i < SinglePlayer_UnlockedCars.Length; i++)
        {
            SinglePlayer_UnlockedCars[i] = reader.ReadBoolean();
        }

        // There is no prefix here: MaxChallenges floats are read, so a save written with a
        // different MaxChallenges shifts all following fields.
        SinglePlayer_ChallengePlayerBestTimes = new float[LevelParameters.MaxChallenges];
        for (int i = 0; i < LevelParameters.MaxChallenges; i++)
        {
            SinglePlayer_ChallengePlayerBestTimes[i] = reader.ReadSingle();
        }

        SinglePlayer_PlayerStarsInChallange = new int[LevelParameters.MaxChallenges];
        for (int i = 0; i < LevelParameters.MaxChallenges; i++)
        {
            SinglePlayer_PlayerStarsInChallange[i] = reader.ReadInt32();
        }

        SavedDataLength = reader.ReadInt32();
        CityTrackTab = new CityTrackData[SavedDataLength];
        for (int i = 0; i < CityTrackTab.Length; i++)
        {
            CityTrackTab[i] = new CityTrackData();
            CityTrackTab[i].Deserialize(reader);
        }

        itIsTutorialPassed = reader.ReadBoolean();
        AchGoodRacer = reader.ReadInt32();

        // Each PlayerCarInfo is constructed with its index and then read from the stream.
        PlayerCarsList = new PlayerCarInfo[LevelParameters.MaxCarsNumber];
        for (int i = 0; i < LevelParameters.MaxCarsNumber; i++)
        {
            PlayerCarsList[i]= new PlayerCarInfo(i);
            PlayerCarsList[i].Deserialize(reader);
        }

        SinglePlayer_PodiumsInChallange = new int[LevelParameters.MaxChallenges];
        for (int i = 0; i < LevelParameters.MaxChallenges; i++)
        {
            SinglePlayer_PodiumsInChallange[i] = reader.ReadInt32();
        }

        LastSelected_My_TunedCarID = reader.ReadInt32();

        SinglePlayer_ChallengeBestTimes_NeedsSend = new bool[LevelParameters.MaxChallenges];
        for (int i = 0; i < LevelParameters.MaxChallenges; i++)
        {
            SinglePlayer_ChallengeBestTimes_NeedsSend[i] = reader.ReadBoolean();
        }

        // Both flag arrays follow the scene's current GlobalTrackVariants.Length, with one boolean
        // per variant.
        CompletedTimeAttack_QR_tracks = new bool[SceneManagment.instance.GlobalTrackVariants.Length];
        for (int i = 0; i < SceneManagment.instance.GlobalTrackVariants.Length; i++)
        {
            CompletedTimeAttack_QR_tracks[i] = reader.ReadBoolean();
        }
        CompletedLastManStand_QR_tracks = new bool[SceneManagment.instance.GlobalTrackVariants.Length];
        for (int i = 0; i < SceneManagment.instance.GlobalTrackVariants.Length; i++)
        {
            CompletedLastManStand_QR_tracks[i] = reader.ReadBoolean();
        }
       
        Debug.Log("Player data deserialized!");
    }

    public void Serialize(BinaryWriter writer)
    {
        writer.Write(SinglePlayer_CurrentCar);

        writer.Write(Money);
        writer.Write(MoneySpendedInGP);

        // The unlocked-car count is written first so Deserialize can size its array from it.
        writer.Write(SinglePlayer_UnlockedCars.Length);
        for (int i = 0; i < SinglePlayer_UnlockedCars.Length; i++)
        {
            writer.Write(SinglePlayer_UnlockedCars[i]);
        }

        // In these fixed-count loops, each challenge array must hold at least MaxChallenges
        // entries, or indexing throws.
        for (int i = 0; i < LevelParameters.MaxChallenges; i++)
        {
            writer.Write(SinglePlayer_ChallengePlayerBestTimes[i]);
        }
        for (int i = 0; i < LevelParameters.MaxChallenges; i++)
        {
            writer.Write(SinglePlayer_PlayerStarsInChallange[i]);
        }

        // Each CityTrackData then writes its own variant count and records.
        writer.Write(CityTrackTab.Length);
        for (int i = 0; i < CityTrackTab.Length; i++)
        {
            CityTrackTab[i].Serialize(writer);
        }

        writer.Write(itIsTutorialPassed);
        writer.Write(AchGoodRacer);

        // Cars are written for every index up to MaxCarsNumber, which is also the count
        // Deserialize reads.
        for (int i = 0; i < LevelParameters.MaxCarsNumber; i++)
        {
            PlayerCarsList[i].Serialize(writer);
        }

        for (int i = 0; i < LevelParameters.MaxChallenges; i++)
        {
            writer.Write(SinglePlayer_PodiumsInChallange[i]);
        }

        writer.Write(LastSelected_My_TunedCarID);

        for (int i = 0; i < LevelParameters.MaxChallenges; i++)
        {
            writer.Write(SinglePlayer_ChallengeBestTimes_NeedsSend[i]);
        }

        // These loops count by GlobalTrackVariants.Length, not by the arrays' own lengths, so the
        // arrays must be at least that long.
        for (int i = 0; i < SceneManagment.instance.GlobalTrackVariants.Length; i++)
        {
            writer.Write(CompletedTimeAttack_QR_tracks[i]);
        }
        for (int i = 0; i < SceneManagment.instance.GlobalTrackVariants.Length; i++)
        {
            writer.Write(CompletedLastManStand_QR_tracks[i]);
        }
    }
}
