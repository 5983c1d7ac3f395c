using UnityEngine;
using UnityEngine.UI;
using Microsoft.Xbox.Gdk;
#if UNITY_ENGLNE_EDITOR || UNITY_EDITOR
using Microsoft.Xbox.Gdk.Editor;
#endif

public class UnlockAchievementSampleLogic : MonoBehaviour
{

    public Text output;

    public void UnlockAchievement()
    {
        Microsoft.Xbox.Gdk.Helpers.UnlockAchievement("1");
        output.text = "Unlocking achievement...";
    }
}
