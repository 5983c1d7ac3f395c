/*
 * Shows a cup for a passed result and the bot level it was won against. Values 1 to 3 show gold, 4
 * to 6 silver and 7 to 9 brown. Within each group the first value means Hard, the second Medium
 * and the third Easy; for example, 5 shows silver with the Medium label. A value of 0 is logged
 * and ignored, and values outside 0..9 change nothing after the first log.
 */
using UnityEngine;
using UnityEngine.UI;

public class PassedPanelController : MonoBehaviour
{
    [SerializeField] private GameObject brown;
    [SerializeField] private GameObject silver;
    [SerializeField] private GameObject gold;

    [SerializeField] private Text cupBotLevelText;

    private void Awake()
    {
        // Replaces the serialized text with the first Text found on this object or its children.
        cupBotLevelText = GetComponentInChildren<Text>();
    }

    public void SetPassed(int value)
    {
        Debug.Log(string.Format("SetPassed value = {0}", value));

        // Zero means the variant was not passed, so no cup is changed.
        if(value == 0)
        {
            Debug.Log(string.Format("chcesz ustawić puchar dla wariantu niezaliczonego {0}", value));
            return;
        }

        // Gold group: exactly one cup object is active after each branch.
        if (value == 1 || value == 2 || value == 3)
        {
            brown.SetActive(false);
            silver.SetActive(false);
            gold.SetActive(true);
            if (value == 1)
            {
                cupBotLevelText.text = Assets.SimpleLocalization.LocalizationManager.Localize("MainMenu.BotLevelHard");
            }
            else if (value == 2)
            {
                cupBotLevelText.text = Assets.SimpleLocalization.LocalizationManager.Localize("MainMenu.BotLevelMedium");
            }
            else if (value == 3)
            {
                cupBotLevelText.text = Assets.SimpleLocalization.LocalizationManager.Localize("MainMenu.BotLevelEasy");
            }
        }
        else if (value == 4 || value == 5 || value == 6)
        {
            // Silver group, with the same Hard/Medium/Easy order as the gold group.
            brown.SetActive(false);
            silver.SetActive(true);
            gold.SetActive(false);

            if (value == 4)
            {
                cupBotLevelText.text = Assets.SimpleLocalization.LocalizationManager.Localize("MainMenu.BotLevelHard");
            }
            else if (value == 5)
            {
                cupBotLevelText.text = Assets.SimpleLocalization.LocalizationManager.Localize("MainMenu.BotLevelMedium");
            }
            else if (value == 6)
            {
                cupBotLevelText.text = Assets.SimpleLocalization.LocalizationManager.Localize("MainMenu.BotLevelEasy");
            }
        }
        else if (value == 7 || value == 8 || value == 9)
        {
            // Brown group; each group uses the same three localization keys.
            brown.SetActive(true);
            silver.SetActive(false);
            gold.SetActive(false);

            if (value == 7)
            {
                cupBotLevelText.text = Assets.SimpleLocalization.LocalizationManager.Localize("MainMenu.BotLevelHard");
            }
            else if (value == 8)
            {
                cupBotLevelText.text = Assets.SimpleLocalization.LocalizationManager.Localize("MainMenu.BotLevelMedium");
            }
            else if (value == 9)
            {
                cupBotLevelText.text = Assets.SimpleLocalization.LocalizationManager.Localize("MainMenu.BotLevelEasy");
            }
        }
    }
}
