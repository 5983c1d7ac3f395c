using System;
using UnityEngine;

/// <summary>
/// Base of the platform achievement backends (Steam, Steam demo, Xbox). The backends call
/// base.SetAchievement first and then report the unlock to their platform.
/// </summary>
[Serializable]
public class Achievements
{
    public bool ShowLog;

    public virtual void SetAchievement(string achievementName)
    {
        if (ShowLog)
        {
            Debug.Log($"<color=yellow>Achievement unlocked: {achievementName}</color>");
        }
    }
}
