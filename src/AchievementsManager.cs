/*
 * In a Steam build, Start creates the demo or full-game achievement backend according to the
 * static demo flag, passing the matching app ID, and points the static unlock action at that
 * backend's SetAchievement so callers anywhere reach it; the backends' constructors start the
 * Steam client and fill in the static login fields.
 */
using Steamworks;
using Steamworks.Data;
using UnityEngine;
using UnityEngine.Events;

public class AchievementsManager : MonoBehaviour
{
    public static UnityAction<string> OnAchievementUnlock;

    [SerializeField] private bool IsSTEAM_BUILD = true;
    [SerializeField] private bool showLog;
    [SerializeField] private Achievements currentAchievements;

    public const uint MainGameSteamID = 2670800;
    public const uint DemoGameSteamID = 2985420;
    public static bool IsSTEAM_DEMO = false;
    public static int MaxDemoGPIndex = 3;

    public const string DiscordLink = "https://discord.gg/example";
    public const string SteamLink = "steam://store/APP_ID/";

    public static bool IsLoggedSteam = false;
    public static string SteamPlayerName;

    private void Start()
    {
        if (IsSTEAM_BUILD)
        {
            currentAchievements = IsSTEAM_DEMO == false ? new SteamAchievements(AchievementsManager.MainGameSteamID) : new SteamDEMO_Achievements(AchievementsManager.DemoGameSteamID);
            OnAchievementUnlock = currentAchievements.SetAchievement;
            currentAchievements.ShowLog = showLog;
        }
    }

}
