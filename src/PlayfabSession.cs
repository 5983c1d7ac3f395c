/*
 * Keeps one PlayFab client session for the game. It logs in with an id stored per install, pushes
 * the player's display name, and tracks login and network state in static fields that other code
 * reads. Leaderboard fetches run as coroutines: each waits for any earlier fetch, first uploads
 * best times that were saved while they could not be sent, and then requests both the entries
 * around the player and the top entries. The rest is a binary key-value save format:
 * DefaultFileAccessor opens a file and hands its reader or writer to FileAccessUtility, which
 * stores each dictionary as a count followed by pairs, and objects are rebuilt by short type name
 * through BytesSerializableFactory.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using Steamworks;
using LeaderboardHandling;
using System.Linq;

/// <summary>
/// Session state lives in static fields, so it is read without a reference to this object, but
/// UpdatePlayerName and OnPlayfabLoginError reach back through instance and need the singleton to
/// exist.
/// </summary>
public class PlayfabUserSession : MonoBehaviour
{
    /// <summary>
    /// Set from the login result and null until the first successful login.
    /// </summary>
    public static string MyPlayFabId;
    public static string MyDisplayName;
    /// <summary>
    /// Set true in OnLoginSuccesful; leaderboard and statistic requests check it before calling
    /// PlayFab.
    /// </summary>
    public static bool ImLoginToPlayfab = false;
    /// <summary>
    /// Set true on login, and false again when a connection or service-unavailable error reaches
    /// OnPlayfabError or OnPlayfabLoginError.
    /// </summary>
    public static bool ImNetworked = false;
    public static string XboxToken;

    public static PlayfabUserSession instance;
    /// <summary>
    /// Handle of the leaderboard coroutine still running, or null once it has sent its requests or
    /// given up; NetCheckAndSendRequest stops it before starting a new one.
    /// </summary>
    public Coroutine lastWorkingNetCheckAndGetLB_Coroutine = null;
    /// <summary>
    /// Set when a leaderboard fetch is sent; NetCheckAndGetLB waits on it, so a new fetch waits
    /// while one is outstanding.
    /// </summary>
    public bool is_LBRequestWorking = false;
    bool SubmitNetworkRequestIsWorking = false;
    bool NSACoroutineIsWorking = false;

    /// <summary>
    /// Raised before the display name is switched and before ImLoginToPlayfab becomes true, so
    /// handlers see MyPlayFabId set but the flags still false.
    /// </summary>
    public static event System.Action PlayfabUserLoggedIn;

    void Awake()
    {
        // The first instance wins; a later copy destroys its own GameObject and returns before
        // DontDestroyOnLoad, so only the first survives scene loads.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(this.gameObject);
    }

    void Start()
    {
        // These flags are static and outlive any one object, so they are reset here before the
        // login call.
        ImLoginToPlayfab = false;
        ImNetworked = false;
        is_LBRequestWorking = false;
        SubmitNetworkRequestIsWorking = false;
        lastWorkingNetCheckAndGetLB_Coroutine = null;
        // The OS user name is used until login, when a Steam name may replace it.
        MyDisplayName = Environment.UserName;

        // The account is this install's own: an id made on the first start and kept in the save folder.
        string customIdPath = Path.Combine(Application.persistentDataPath, "PlayfabCustomID.txt");
        if (!File.Exists(customIdPath))
            File.WriteAllText(customIdPath, Guid.NewGuid().ToString());
        // CreateAccount true makes PlayFab create the account the first time this id logs in, so a
        // new install needs no separate sign-up.
        var request = new LoginWithCustomIDRequest { CustomId = File.ReadAllText(customIdPath), CreateAccount = true };
        PlayFabClientAPI.LoginWithCustomID(request, OnLoginSuccesful, OnPlayfabError);

        // Slot 0 of the tuning tab gets the same name; UpdatePlayerName overwrites it after login.
        LevelParameters.NearestRace_CarsTuningTab[0].PlayerName = MyDisplayName;
    }

    void OnLoginSuccesful(LoginResult result)
    {
        Debug.Log($"<color=green>Logged in to Playfab as {result.PlayFabId} (newly created: {result.NewlyCreated})</color>");
        MyPlayFabId = result.PlayFabId;

        PlayfabUserLoggedIn?.Invoke();

        // A Steam login replaces the OS user name; either way the name is sent to PlayFab before
        // the flags are set.
        if (AchievementsManager.IsLoggedSteam)
        {
            MyDisplayName = AchievementsManager.SteamPlayerName;
        }
        UpdatePlayerName(MyDisplayName);
        ImLoginToPlayfab = true;
        ImNetworked = true;
        NSACoroutineIsWorking = false;
        
    }

    /// <summary>
    /// The name is cut to its first 25 characters for PlayFab only: a 30-character name sends
    /// characters 0 to 24, while the tuning tab at the end gets all 30. The error callback goes
    /// through instance, so the singleton must exist when an error comes back.
    /// </summary>
    public static void UpdatePlayerName(string newDisplayName)
    {
        Debug.Log("Display name = " + newDisplayName);
        // Copied so the error callback logs the name that was actually sent, truncated or not.
        string displayNameClosure = newDisplayName;
        if (newDisplayName.Length > 25)
            displayNameClosure = newDisplayName.Substring(0, 25);
        var request = new UpdateUserTitleDisplayNameRequest { DisplayName = displayNameClosure };
        PlayFabClientAPI.UpdateUserTitleDisplayName(request, (UpdateUserTitleDisplayNameResult UpdateDN_Result) => Debug.Log("Display name updated"), Error => instance.OnUpdateNameError(Error, displayNameClosure));
        LevelParameters.NearestRace_CarsTuningTab[0].PlayerName = newDisplayName;
    }

    void OnUpdateNameError(PlayFabError error, string payload)
    {
        Debug.LogError("OnUpdateNameError: payload:"+payload);
        OnPlayfabError(error);
    }

    public static void OnPlayfabUnloged()
    {
        Debug.LogError("PlayFab player unloged, try to login");
    }

    /// <summary>
    /// Only a connection error or service-unavailable marks the session offline; any other error is
    /// logged and leaves ImNetworked as it was.
    /// </summary>
    public static void OnPlayfabError(PlayFabError error)
    {
        if(error.Error == PlayFabErrorCode.ConnectionError || error.Error == PlayFabErrorCode.ServiceUnavailable)
        {
            ImNetworked = false;
        }

        Debug.LogError(string.Format("PlayFabError: {0} {1} {2} {3}", error.Error, error.ErrorDetails, error.ErrorMessage, error.HttpCode));
    }

    /// <summary>
    /// Same as OnPlayfabError, and it also clears NSACoroutineIsWorking on the singleton.
    /// </summary>
    public static void OnPlayfabLoginError(PlayFabError error)
    {
        if (error.Error == PlayFabErrorCode.ConnectionError || error.Error == PlayFabErrorCode.ServiceUnavailable)
        {
            ImNetworked = false;
        }

        Debug.LogError(string.Format("PlayFabError: {0} {1} {2} {3}", error.Error, error.ErrorDetails, error.ErrorMessage, error.HttpCode));
        instance.NSACoroutineIsWorking = false;
    }

    public static void OnSendingHighScore_PlayfabError(PlayFabError error)
    {
        Debug.LogError(string.Format("PlayFabError: {0}/n {1}/n {2} {3}", error.Error, error.ErrorDetails, error.ErrorMessage, error.HttpCode));
    }

    public static void OnPlayfabError_empty(PlayFabError error)
    {
        Debug.LogError(string.Format("PlayFabError: {0}/n {1}/n {2} {3}", error.Error, error.ErrorDetails, error.ErrorMessage, error.HttpCode));
    }

    /// <summary>
    /// A new fetch stops the previous one if it is still waiting, so only the latest pair of
    /// requests goes out; the two callbacks receive the around-player and the top results
    /// separately.
    /// </summary>
    public void NetCheckAndSendRequest(GetLeaderboardAroundPlayerRequest request, System.Action<GetLeaderboardAroundPlayerResult> OnLeaderboardObtained,
        GetLeaderboardRequest request_TOP, System.Action<GetLeaderboardResult> OnLeaderboardObtained_TOP)
    {
        if(lastWorkingNetCheckAndGetLB_Coroutine != null)
        { StopCoroutine(lastWorkingNetCheckAndGetLB_Coroutine); }

        lastWorkingNetCheckAndGetLB_Coroutine = StartCoroutine(NetCheckAndGetLB(request, OnLeaderboardObtained, request_TOP, OnLeaderboardObtained_TOP));
    }

    /// <summary>
    /// Each call starts its own coroutine and stops none, so several updates can be in flight at
    /// once.
    /// </summary>
    public void NetCheckAndSendRequest_update(UpdatePlayerStatisticsRequest request, System.Action<UpdatePlayerStatisticsResult> OnStatisticUpdated)
    {
        StartCoroutine(NetCheckAndUpdateStats(request, OnStatisticUpdated));
    }


    IEnumerator NetCheckAndUpdateStats(UpdatePlayerStatisticsRequest request, System.Action<UpdatePlayerStatisticsResult> OnStatisticUpdated)
    {
        // Before login the update is dropped after a log line, not kept for later.
        if (!ImLoginToPlayfab)
        {
            OnPlayfabUnloged();
            yield break;
        }

        
        PlayFabClientAPI.UpdatePlayerStatistics(request, OnStatisticUpdated, OnSendingHighScore_PlayfabError);
        yield return null;
    }

    /// <summary>
    /// Uploads saved best times that still carry a needs-send mark, one per frame. Each success
    /// callback clears its mark, so a failed upload stays marked and is tried again on the next
    /// leaderboard fetch.
    /// </summary>
    IEnumerator SyncOldOfflineStats()
    {
        Debug.Log("SyncOldOfflineStats_Ch");
        // Challenge times use one bool flag per challenge; the Highscore pairs the saved time with
        // the challenge's required car and goes to the leaderboard named with true as the third
        // argument.
        for (int i = 0; i < LevelParameters.ChallengeBestTimes_NeedsSend.Length; i++)
        {

            if (LevelParameters.ChallengeBestTimes_NeedsSend[i])
            {
                Highscore tHighscore = new Highscore(LevelParameters.ChallengePlayerBestTimes[i], SceneManagment.instance.Challange_RaceContionTab[i].RequaredCar);
                // The lambda needs its own copy: a for-loop variable is shared across iterations,
                // so capturing i would make every callback clear the index the loop ended on.
                int sentIndex = i;

                PlayfabHighscoreUtility.UpdateMyHighscore(
                    LevelParameters.LeaderboardName(SceneManagment.instance.GlobalTrackVariants[(int)SceneManagment.instance.Challange_RaceContionTab[i].My_Variant].Track_ID,
                    SceneManagment.instance.GlobalTrackVariants[(int)SceneManagment.instance.Challange_RaceContionTab[i].My_Variant].Variant_ID, true), 
                    tHighscore, () => CleanBestTime_challange_NeedsSend(sentIndex));
                yield return null;
            }
        }

        Debug.Log("SyncOldOfflineStats_GP/QR");
        for (int i = 0; i < SceneManagment.instance.GlobalTrackVariants.Length-1; i++)
        {
            // Here -1 means nothing to send; any other value is both the pending mark and the
            // Highscore's second argument, and the callback sets it back to -1.
            if(LevelParameters.VariantsData(i).BestTime_NeedsSend != -1)
            {
                Highscore tHighscore = new Highscore(LevelParameters.VariantsData(i).PlayerBestLapTime, LevelParameters.VariantsData(i).BestTime_NeedsSend);
                int sentIndex = i;

                PlayfabHighscoreUtility.UpdateMyHighscore(
                    LevelParameters.LeaderboardName(SceneManagment.instance.GlobalTrackVariants[i].Track_ID, SceneManagment.instance.GlobalTrackVariants[i].Variant_ID, false), 
                    tHighscore, () => CleanBestTime_GPQT_NeedsSend(sentIndex));
                yield return null;
            }
        }

        yield return null;
    }

    /// <summary>
    /// Success callback for a challenge upload; it clears the flag so the next sync skips that
    /// challenge.
    /// </summary>
    private void CleanBestTime_challange_NeedsSend(int i)
    {
        Debug.Log("Highscore from saves updated! _Challenge i= " + i.ToString());
        LevelParameters.ChallengeBestTimes_NeedsSend[i] = false;

    }

    /// <summary>
    /// Success callback for a track-variant upload; -1 marks the variant as sent.
    /// </summary>
    private void CleanBestTime_GPQT_NeedsSend(int i)
    {
        Debug.Log("Highscore from saves updated! _BestTime i= " + i.ToString());
        LevelParameters.VariantsData(i).BestTime_NeedsSend = -1;
    }

    IEnumerator NetCheckAndGetLB(GetLeaderboardAroundPlayerRequest request, System.Action<GetLeaderboardAroundPlayerResult> OnLeaderboardObtained,
        GetLeaderboardRequest request_TOP, System.Action<GetLeaderboardResult> OnLeaderboardObtained_TOP)
    {
        // A request made while another's answer is on its way is sent once that answer is in,
        // not dropped (each answer clears is_LBRequestWorking).
        while (is_LBRequestWorking) yield return null;
        // Even when not logged in, the offline times are synced before anything else.
        if (!ImLoginToPlayfab)
        {
            if(!is_LBRequestWorking)
            {
                is_LBRequestWorking = true;
                StopCoroutine(SyncOldOfflineStats());
                yield return null;
                yield return StartCoroutine(SyncOldOfflineStats());
                // Before login PlayFab's calls throw, which left is_LBRequestWorking and the handle
                // (that stops the table's Offline line) set for good: give up until logged in.
                if (!ImLoginToPlayfab) { is_LBRequestWorking = false; lastWorkingNetCheckAndGetLB_Coroutine = null; OnPlayfabUnloged(); yield break; }
                PlayFabClientAPI.GetLeaderboardAroundPlayer(request, OnLeaderboardObtained, OnPlayfabError);
                PlayFabClientAPI.GetLeaderboard(request_TOP, OnLeaderboardObtained_TOP, OnPlayfabError_empty);
                
            }
        }
        else
        if(!is_LBRequestWorking)
        {
            // Setting the flag before the sync makes later fetches wait in the loop above while
            // this one uploads and sends.
            is_LBRequestWorking = true;
            StopCoroutine(SyncOldOfflineStats());
            yield return null;
            // Waiting for the sync means stored best times are submitted before the leaderboards
            // are requested.
            yield return StartCoroutine(SyncOldOfflineStats());
            // Both requests go out together; an around-player error also marks the session offline
            // on connection errors, while a top-list error is only logged.
            PlayFabClientAPI.GetLeaderboardAroundPlayer(request, OnLeaderboardObtained, OnPlayfabError);
            PlayFabClientAPI.GetLeaderboard(request_TOP, OnLeaderboardObtained_TOP, OnPlayfabError_empty);
        }

        // The requests are out, so the handle is cleared; the answers arrive through the
        // callbacks.
        lastWorkingNetCheckAndGetLB_Coroutine = null;
        yield return null;
    }
    public static void NotifingNetworkErrors()
    {

    }

    public IEnumerator SubmitNetworkRequest()
    {
        if (SubmitNetworkRequestIsWorking)
            yield break;


    }

    IEnumerator SwitchNSACoroutine()
    {
        yield break;
    }

}



/// <summary>
/// Maps a type's short name to the type, so ReadObjects can rebuild objects that WriteObjects
/// stored.
/// </summary>
public static class BytesSerializableFactory
{
    private static Dictionary<string, Type> _spawnableTypes = new Dictionary<string, Type>();

    /// <summary>
    /// Keyed by Name without namespace, so registering a second type with the same short name
    /// replaces the first. Types must be registered before a file holding them is read.
    /// </summary>
    public static void RegisterType<TBytesSerializable>() where TBytesSerializable : class, IBytesSerializable, new()
    {
        _spawnableTypes[typeof(TBytesSerializable).Name] = typeof(TBytesSerializable);
    }

    /// <summary>
    /// Returns null for a name never registered; otherwise it returns a fresh instance made with
    /// the parameterless constructor that the new() constraint guarantees.
    /// </summary>
    public static IBytesSerializable CreateObjectOfType(string typeId)
    {
        Type type;
        if (_spawnableTypes.TryGetValue(typeId, out type))
        {
            return Activator.CreateInstance(type) as IBytesSerializable;
        }
        return null;
    }
}

/// <summary>
/// One object serves as both reader and writer; which one works depends on the FileAccess given to
/// the constructor, since the other is left null.
/// </summary>
public class DefaultFileAccessor : IFileAccess, IDisposable, IFileAccessProvider
{
    FileStream _fileStream;
    BinaryWriter _writer;
    BinaryReader _reader;

    /// <summary>
    /// A missing file is first created with empty sections, so opening it for read alone still
    /// succeeds.
    /// </summary>
    public DefaultFileAccessor(string path, FileAccess fileAccess)
    {
        if (!File.Exists(path))
        {
            CreateEmpty(path);
        }

        _fileStream = File.Open(path, FileMode.Open, fileAccess);
        // Write gives only a writer, Read only a reader, and ReadWrite gives both, sharing one
        // stream and so one position.
        if ((fileAccess & FileAccess.Write) == FileAccess.Write)
        {
            _writer = new BinaryWriter(_fileStream, Encoding.UTF8);
        }
        if ((fileAccess & FileAccess.Read) == FileAccess.Read)
        {
            _reader = new BinaryReader(_fileStream, Encoding.UTF8);
        }
    }

    /// <summary>
    /// Writes five Int32 zeros, 20 bytes in all: each is a section count of 0, so the first five
    /// Read calls on the new file return empty dictionaries.
    /// </summary>
    void CreateEmpty(string path)
    {
        using (FileStream fs = File.Open(path, FileMode.Create, FileAccess.Write))
        {
            using (BinaryWriter writer = new BinaryWriter(fs, Encoding.UTF8))
            {
                writer.Write(0);
                writer.Write(0);
                writer.Write(0);
                writer.Write(0);
                writer.Write(0);
            }
        }
    }

    /// <summary>
    /// The stream is disposed first; the null-conditional calls cover whichever of reader or writer
    /// was never made.
    /// </summary>
    public void Dispose()
    {
        _fileStream.Dispose();
        _writer?.Dispose();
        _reader?.Dispose();
    }

    /// <summary>
    /// Read and Write calls must come in the same order the file was written, since sections carry
    /// no names or offsets, only counts.
    /// </summary>
    public Dictionary<string, bool> ReadBools()
    {
        return FileAccessUtility.ReadBools(_reader);
    }

    public Dictionary<string, float> ReadFloats()
    {
        return FileAccessUtility.ReadFloats(_reader);
    }

    public Dictionary<string, int> ReadInts()
    {
        return FileAccessUtility.ReadInts(_reader);
    }

    public Dictionary<string, IBytesSerializable> ReadObjects()
    {
        return FileAccessUtility.ReadObjects(_reader);
    }

    public Dictionary<string, string> ReadStrings()
    {
        return FileAccessUtility.ReadStrings(_reader);
    }

    public void WriteBools(Dictionary<string, bool> values)
    {
        FileAccessUtility.WriteBools(values, _writer);
    }

    public void WriteFloats(Dictionary<string, float> values)
    {
        FileAccessUtility.WriteFloats(values, _writer);
    }

    public void WriteInts(Dictionary<string, int> values)
    {
        FileAccessUtility.WriteInts(values, _writer);
    }

    public void WriteObjects(Dictionary<string, IBytesSerializable> values)
    {
        FileAccessUtility.WriteObjects(values, _writer);
    }

    public void WriteStrings(Dictionary<string, string> values)
    {
        FileAccessUtility.WriteStrings(values, _writer);
    }

    /// <summary>
    /// Both return this, so a caller gets the same accessor with its one access mode.
    /// </summary>
    public IFileAccess GetReader()
    {
        return this;
    }

    public IFileAccess GetWriter()
    {
        return this;
    }
}

/// <summary>
/// Each section is an Int32 count followed by that many pairs; keys and strings use BinaryWriter's
/// length-prefixed UTF-8 form. For example, WriteInts with the single pair "laps" and 3 writes 4
/// bytes of count 1, one length byte plus 4 letters, then 4 bytes of 3: 13 bytes.
/// </summary>
public static class FileAccessUtility
{
    public static Dictionary<string, bool> ReadBools(BinaryReader reader)
    {
        Dictionary<string, bool> result = new Dictionary<string, bool>();

        // A duplicate key in the stream makes Add throw, and a count larger than the data makes a
        // read run past the end and throw EndOfStreamException.
        int count = reader.ReadInt32();

        for (int i = 0; i < count; i++)
        {
            string key = reader.ReadString();
            bool b = reader.ReadBoolean();
            result.Add(key, b);
        }

        return result;
    }

    public static Dictionary<string, float> ReadFloats(BinaryReader reader)
    {
        Dictionary<string, float> result = new Dictionary<string, float>();

        int count = reader.ReadInt32();

        for (int i = 0; i < count; i++)
        {
            string key = reader.ReadString();
            float f = reader.ReadSingle();
            result.Add(key, f);
        }

        return result;
    }

    public static Dictionary<string, int> ReadInts(BinaryReader reader)
    {
        Dictionary<string, int> result = new Dictionary<string, int>();

        int count = reader.ReadInt32();

        for (int i = 0; i < count; i++)
        {
            string key = reader.ReadString();
            int n = reader.ReadInt32();
            result.Add(key, n);
        }

        return result;
    }

    public static Dictionary<string, IBytesSerializable> ReadObjects(BinaryReader reader)
    {
        Dictionary<string, IBytesSerializable> result = new Dictionary<string, IBytesSerializable>();

        int count = reader.ReadInt32();

        for (int i = 0; i < count; i++)
        {
            string key = reader.ReadString();
            // The stored short type name picks the class; the object then reads its own fields, so
            // it must consume exactly what its Serialize wrote, or every later pair is misread.
            IBytesSerializable t = BytesSerializableFactory.CreateObjectOfType(reader.ReadString());
            t.Deserialize(reader);
            result.Add(key, t);
        }

        return result;
    }

    public static Dictionary<string, string> ReadStrings(BinaryReader reader)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();

        int count = reader.ReadInt32();

        for (int i = 0; i < count; i++)
        {
            string key = reader.ReadString();
            string s = reader.ReadString();
            result.Add(key, s);
        }

        return result;
    }

    public static void WriteBools(Dictionary<string, bool> values, BinaryWriter writer)
    {
        // Pairs are written in the dictionary's enumeration order, and reads rebuild them in that
        // order.
        writer.Write(values.Count);

        foreach (KeyValuePair<string, bool> pair in values)
        {
            writer.Write(pair.Key);
            writer.Write(pair.Value);
        }
    }

    public static void WriteFloats(Dictionary<string, float> values, BinaryWriter writer)
    {
        writer.Write(values.Count);

        foreach (KeyValuePair<string, float> pair in values)
        {
            writer.Write(pair.Key);
            writer.Write(pair.Value);
        }
    }

    public static void WriteInts(Dictionary<string, int> values, BinaryWriter writer)
    {
        writer.Write(values.Count);

        foreach (KeyValuePair<string, int> pair in values)
        {
            writer.Write(pair.Key);
            writer.Write(pair.Value);
        }
    }

    public static void WriteObjects(Dictionary<string, IBytesSerializable> values, BinaryWriter writer)
    {
        writer.Write(values.Count);

        foreach (KeyValuePair<string, IBytesSerializable> pair in values)
        {
            writer.Write(pair.Key);
            // Only the short name is stored, matching the key that RegisterType uses.
            writer.Write(pair.Value.GetType().Name);
            pair.Value.Serialize(writer);
        }
    }

    /// <summary>
    /// BinaryWriter cannot write a null string, so every value here must be non-null.
    /// </summary>
    public static void WriteStrings(Dictionary<string, string> values, BinaryWriter writer)
    {
        writer.Write(values.Count);

        foreach (KeyValuePair<string, string> pair in values)
        {
            writer.Write(pair.Key);
            writer.Write(pair.Value);
        }
    }
}
