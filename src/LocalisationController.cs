using Assets.SimpleLocalization;
using UnityEngine;

/// <summary>
/// The settings page's language switch for the key-based localisation. LanguagesTab lists the
/// language names in the order of the saved CurrentLanguageId.
/// </summary>
public class LocalisationController : MonoBehaviour
{
    public string CurrentLanguage;
    public string[] LanguagesTab;

    void Awake()
    {
        // Starts in the saved language, or in the first listed one when none is saved.
        int index = MELMERENPlayerProfile.Profile?.CurrentLanguageId ?? 0;
        if (LanguagesTab != null && index >= 0 && index < LanguagesTab.Length)
        {
            SetLocalization(LanguagesTab[index]);
        }
    }

    public void SetLocalization(string language)
    {
        CurrentLanguage = language;
        LocalizationManager.Language = language;
    }
}
