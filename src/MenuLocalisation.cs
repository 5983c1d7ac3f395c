/*
 * Translates every Text under this object from a JSON file in StreamingAssets that maps each
 * language name to a table of Text object names and strings. Awake collects the translatable Texts
 * and picks the language from the profile or the system language. It can then write a template
 * file built from the current texts before applying the language. ChangeLanguage reloads the file
 * on every call and stores the chosen index in the player profile.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Maps a Text object's name to its string in one language, so Texts that share a name share one
/// translation.
/// </summary>
[System.Serializable]
public class MySubDictionary : SerializableDictionary<string, string>
{
}

/// <summary>
/// Maps a language name from LanguagesTab to that language's table.
/// </summary>
[System.Serializable]
public class MyDictionary : SerializableDictionary<string, MySubDictionary>
{
}

public class MenuLocalisation : MonoBehaviour
{
    public string CurrentLanguage;
    /// <summary>
    /// Indexed by language number: 0 is the fallback and 1 to 8 follow the system-language switch
    /// in Awake, so the order here must match it.
    /// </summary>
    public string[] LanguagesTab;

    [SerializeField]
    public string SaveLocalisationFileName = "GameLocalization.json";
    private Text[] AllTextChildren;
    private Text[] TranslatableTexts;
    /// <summary>
    /// Count of filled slots in TranslatableTexts; the array is sized for all Texts, so only the
    /// first translatableLenght entries are valid.
    /// </summary>
    private int translatableLenght;
    private MyDictionary MainDict;
    [SerializeField]
    private string filePath;
    [SerializeField]
    private bool saveTemplateToFile;
    private int LanguageIndex;
    private MELMERENPlayerProfile _profile;

    void Awake()
    {
        // Any serialized filePath is replaced here.
        filePath = Path.Combine(Application.streamingAssetsPath, SaveLocalisationFileName);

        _profile = MELMERENPlayerProfile.Profile;

        MainDict = new MyDictionary();
        AllTextChildren = new Text[this.gameObject.GetComponentsInChildren<Text>(true).Length];
        AllTextChildren = this.gameObject.GetComponentsInChildren<Text>(true);
        TranslatableTexts = new Text[this.gameObject.GetComponentsInChildren<Text>(true).Length];
        translatableLenght = 0;

        // A saved choice wins over the system language; a null saved value gives 0.
        if (_profile.HasKey("CurrentLanguageId"))
        {
            LanguageIndex = _profile.CurrentLanguageId ?? 0;
        }
        else
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.German:
                    LanguageIndex = 1;
                    break;
                case SystemLanguage.Polish:
                    LanguageIndex = 2;
                    break;
                case SystemLanguage.Russian:
                    LanguageIndex = 3;
                    break;
                case SystemLanguage.Turkish:
                    LanguageIndex = 4;
                    break;
                case SystemLanguage.Italian:
                    LanguageIndex = 5;
                    break;
                case SystemLanguage.French:
                    LanguageIndex = 6;
                    break;
                case SystemLanguage.Spanish:
                    LanguageIndex = 7;
                    break;
                case SystemLanguage.Portuguese:
                    LanguageIndex = 8;
                    break;
                default: LanguageIndex = 0;
                    break;
            }
        }
        // Texts whose names contain "NotTranslate", "InputFieldText" or "Label" are left out and
        // keep their text.
        for (int i = 0; i < AllTextChildren.Length; i++)
        {
            if (!AllTextChildren[i].name.Contains("NotTranslate") && !AllTextChildren[i].name.Contains("InputFieldText") && !AllTextChildren[i].name.Contains("Label"))
            {
                TranslatableTexts[translatableLenght] = AllTextChildren[i];
                translatableLenght++;
            }

        }

        // Template writing runs before the language is applied, so it captures the texts as
        // authored in the scene and overwrites the file at filePath.
        if (saveTemplateToFile)
        {
            PrepareTemplateDictionary();
            SaveTemplateToFile();

        }

        ChangeLanguage(LanguageIndex);

    }

    private void PrepareTemplateDictionary()
    {


        // Every language receives the same authored strings as placeholders. Texts that share a
        // name keep only the first one's string, and with no translatable texts no language entry
        // is created.
        for (int i = 0; i < LanguagesTab.Length; i++)
        {

            for (int j = 0; j < translatableLenght; j++)
            {
                string Language = LanguagesTab[i];
                MySubDictionary LocalDict_;
                if (MainDict.TryGetValue(Language, out LocalDict_))
                {// Key was in dictionary;
                    string value_;
                    if (!LocalDict_.TryGetValue(TranslatableTexts[j].name, out value_))
                    {
                        LocalDict_.Add(TranslatableTexts[j].name, TranslatableTexts[j].text);
                    }
                }
                else
                {// Key was NOT in the dictionary
                    LocalDict_ = new MySubDictionary();
                    LocalDict_.Add(TranslatableTexts[j].name, TranslatableTexts[j].text);
                    MainDict.Add(Language, LocalDict_);
                }

            }
        }
    }


    private void LoadTextFromDictionary()
    {

        for (int j = 0; j < translatableLenght; j++)
        {


            MySubDictionary LocalDict_;
            string value_;
            // Texts with no entry for their name, or any Text when the language is missing from
            // the file, keep their current string.
            if (MainDict.TryGetValue(CurrentLanguage, out LocalDict_) && LocalDict_.TryGetValue(TranslatableTexts[j].name, out value_))
            {
                TranslatableTexts[j].text = value_;

            }
        }
    }



    private void SaveTemplateToFile()
    {
        string dataAsJson = JsonUtility.ToJson(MainDict, true);
        File.WriteAllText(filePath, dataAsJson);
    }

    private void LoadFromFile()
    {
        if (File.Exists(filePath))
        {
            string dataAsJson = File.ReadAllText(filePath);
            MainDict = JsonUtility.FromJson<MyDictionary>(dataAsJson);
        }
        else
        {
            MainDict = new MyDictionary();

        }

    }

    /// <summary>
    /// Reloads the file on every change; a missing file leaves all texts unchanged. The choice is
    /// saved when it differs from the saved one.
    /// </summary>
    public void ChangeLanguage(int value)
    {
        CurrentLanguage = LanguagesTab[value];
        LoadFromFile();
        LoadTextFromDictionary();

        // A missing saved id compares as unequal, so the first call stores the index; for example,
        // a German system with nothing saved stores 1.
        if (value != _profile.CurrentLanguageId)
        {
            _profile.CurrentLanguageId = value;
            _profile.Save();
        }
    }

}

//https://discussions.unity.com/t/building-and-saving-localisation-text-in-a-pretty-json-format/593853
