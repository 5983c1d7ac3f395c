using System.Collections.Generic;
using System.IO;
using LeaderboardHandling;
using UnityEngine;

/// <summary>
/// Keeps the game save as the object section of a save file in Application.persistentDataPath.
/// Sections are read and written in the order bools, floats, ints, objects, strings, as in
/// ManualSavePersistanceLayer.
/// </summary>
public static class PlayerDataProvider
{
    private const string SaveFileName = "PlayerData.sav";
    private const string PlayerDataKey = "PlayerData";

    private static string SavePath { get { return Path.Combine(Application.persistentDataPath, SaveFileName); } }

    static PlayerDataProvider()
    {
        // The object section stores each object's type name; reading it back needs the type
        // registered. PlayerCarInfo has no parameterless constructor and is only ever read inside
        // PlayerData, so it is not registered.
        BytesSerializableFactory.RegisterType<PlayerData>();
        BytesSerializableFactory.RegisterType<CityTrackData>();
        BytesSerializableFactory.RegisterType<CityTrackVariantData>();
        BytesSerializableFactory.RegisterType<CarRecordData>();
        BytesSerializableFactory.RegisterType<CarRecordFrame>();
    }

    /// <summary>
    /// The saved data, or null when there is no save yet.
    /// </summary>
    public static PlayerData GetPlayerData()
    {
        if (!File.Exists(SavePath))
        {
            return null;
        }

        using (DefaultFileAccessor accessor = new DefaultFileAccessor(SavePath, FileAccess.Read))
        {
            IFileAccess reader = accessor.GetReader();
            reader.ReadBools();
            reader.ReadFloats();
            reader.ReadInts();
            Dictionary<string, IBytesSerializable> objects = reader.ReadObjects();
            return objects.TryGetValue(PlayerDataKey, out IBytesSerializable data) ? data as PlayerData : null;
        }
    }

    public static void SavePlayerData(PlayerData data)
    {
        ManualSavePersistanceLayer.Write(SavePath, new Dictionary<string, bool>(), new Dictionary<string, float>(), new Dictionary<string, int>(),
            new Dictionary<string, IBytesSerializable> { { PlayerDataKey, data } }, new Dictionary<string, string>());
        Debug.Log("Player data saved to " + SavePath);
    }

    /// <summary>
    /// A fresh save: PlayerData's constructor holds the starting state.
    /// </summary>
    public static PlayerData GetCleanGameData()
    {
        return new PlayerData();
    }

    public static void ClearFileSystemHandle()
    {
        // Every call opens and closes the file itself, so no handle is left to release.
    }
}
