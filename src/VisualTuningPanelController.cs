/*
 * Runs the car visual tuning panel, where the player browses slots, parts and colors on a preview
 * car and buys the shown selection with Submit. Browsing only changes the preview. A purchase
 * writes the part and color into the player's NearestRace tuning row and deducts LocalMoney. In
 * single-player it also stores the choice in the owned-car table and unlocks the part. OnEnable
 * loads the budget and the committed tuning. OnDisable reapplies the committed tuning and, in
 * single-player, writes the money back. The Current* fields are the shared selection state that
 * the button handlers, ChangeSlot and UpdatePartDetails read and update.
 */
using Assets.SimpleLocalization;
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class VisualTuningPanelController : MonoBehaviour
{

    /// <summary>
    /// Update ignores Submit until Time.time passes this value. Every slot, part or color change
    /// pushes it 0.15 s ahead, so a Submit right after browsing waits briefly.
    /// </summary>
    protected float lastMove;
    protected float inputCooldownTime = 0.15f;

    public int CurrentSlot;
    public int CurrentColor;
    public int CurrentPart;

    /// <summary>
    /// Zero when the shown part is already fitted or, in single-player, already unlocked. Submit
    /// compares it with LocalMoney, and the purchase resets it to 0.
    /// </summary>
    public int CurrentPrice;

    /// <summary>
    /// Body color bought during this visit, or -1 if none. While it is set, non-wheel slots start
    /// with this color instead of their stored color.
    /// </summary>
    public int CurrentBodyColor = -1;
    /// <summary>
    /// Wheel part bought during this visit, or -1 if none. While it is set, wheel slots open on
    /// this part instead of the stored one.
    /// </summary>
    public int CurrentWheelPart = -1;

    // Player input
    protected Rewired.Player player;
    protected Rewired.Player player2;
    protected Rewired.Player player3;
    protected Rewired.Player player4;

    /// <summary>
    /// Budget per player index. Single-player copies LevelParameters.Money into index 0, and
    /// multiplayer fills the first SelectedPlayers entries with the tuning budget.
    /// </summary>
    public int[] LocalMoney = new int[4]; // Custom pieniądze

    // Last selected car
    public int[] CurrentPlayerLastSelectedCarID = new int[4];

    /// <summary>
    /// OnEnable dereferences this, so it must be assigned before the panel is first enabled.
    /// </summary>
    public VisualTuningController_Menu currentCar;

    public UIAudioController AudioController;

    [SerializeField]
    Text partName;
    [SerializeField]
    Text partIndex;
    [SerializeField]
    Text slotName;
    [SerializeField]
    Text slotIndex;
    [SerializeField]
    Text partPrice;
    [SerializeField]
    UI_Tuning_ColorSwitchPanel colorSwitcher;

    [SerializeField]
    Text walletValue;
    [SerializeField]
    Animator walletBuyFxAnim;
    [SerializeField]
    Animator walletCantBuyFxAnim;
    [SerializeField]
    GameObject MultiNoSavePanel;
    [SerializeField]
    GameObject ColorsPanel;

    void OnEnable()
    {
        player = Rewired.ReInput.players.GetPlayer(0);
        player2 = Rewired.ReInput.players.GetPlayer(1);
        player3 = Rewired.ReInput.players.GetPlayer(2);
        player4 = Rewired.ReInput.players.GetPlayer(3);
        // Each enable restarts on slot 0 and clears this visit's body color and wheel part before
        // ChangeSlot reads them.
        CurrentSlot = 0;  //startowy element
        CurrentBodyColor = -1;
        CurrentWheelPart = -1;
        currentCar.SetCamera(CurrentSlot);
        ChangeSlot(false);

        // A single-player visit clears VisitedInMulti, so the next multiplayer visit refills the
        // budgets. Later multiplayer visits keep whatever money is left.
        if(LevelParameters.SelectedPlayers == 1)
        {
            LocalMoney[0] = LevelParameters.Money;
            MultiNoSavePanel.SetActive(false);
            VisitedInMulti = false;
        }
        else
        {
            if (!VisitedInMulti)
            {
                VisitedInMulti = true;
                for (int i = 0; i < LevelParameters.SelectedPlayers; ++i)
                {
                    LocalMoney[i] = LevelParameters.MultiPlayerTuningBudget;
                }
            }
            MultiNoSavePanel.SetActive(true);
        }
        
        // Shows the current player's committed tuning and starts the color switcher on slot 0's
        // stored color.
        currentCar.SetFullTuningOnCar(LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].TuningElements, LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].ElementsColor);
        colorSwitcher.SetStartColor(LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].ElementsColor[0]);
        colorSwitcher.ShiftColor(0);

        walletValue.text = string.Format("{0}{1}", LocalMoney[LevelParameters.currentPlayer], LevelParameters.GameCurrency);
    }

    /// <summary>
    /// Copies currentCar's owned tuning into the given player's NearestRace row. The loop length
    /// comes from that row's TuningElements.
    /// </summary>
    void ReadTuningFromSingle(int player = 0)
    {
        CurrentBodyColor = -1;
        CurrentWheelPart = -1;

        for (int i = 0; i < LevelParameters.NearestRace_CarsTuningTab[player].TuningElements.Length; ++i)
        {
            LevelParameters.NearestRace_CarsTuningTab[player].TuningElements[i] = LevelParameters.PlayerOwned_CarsTuningTab(currentCar.CarID).TuningElements[i];
            LevelParameters.NearestRace_CarsTuningTab[player].ElementsColor[i] = LevelParameters.PlayerOwned_CarsTuningTab(currentCar.CarID).ElementsColor[i];
        }
    }

    /// <summary>
    /// Reapplying the committed tuning drops any unbought preview. Multiplayer budgets are not
    /// written back anywhere.
    /// </summary>
    void OnDisable()
    {
        currentCar.SwitchOffAll();
        currentCar.SetFullTuningOnCar(LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].TuningElements, LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].ElementsColor);
        if(LevelParameters.SelectedPlayers == 1)
        {
            LevelParameters.Money = LocalMoney[0];
        }
        

    }

    void Awake()
    {
        if (AudioController == null)
        {
            AudioController = GetComponent<UIAudioController>();
        }
    }

    void Update()
    {
        if (Time.time > lastMove)
        {
            if (player.GetButtonDown("Submit") || player2.GetButtonDown("Submit") || player3.GetButtonDown("Submit") || player4.GetButtonDown("Submit"))
            {
                
                lastMove = Time.time + inputCooldownTime;

                // Equal money is enough: with 300 left and a price of 300, the purchase succeeds
                // and leaves 0.
                if (LocalMoney[LevelParameters.currentPlayer] >= CurrentPrice)
                {

                    AudioController.PlayOnceMount();
                    walletBuyFxAnim.SetTrigger("PlayAnim");

                    walletValue.text = string.Format("{0}{1}", LocalMoney[LevelParameters.currentPlayer], LevelParameters.GameCurrency);

                    // Grand Prix spending accumulates across purchases. Once the total reaches
                    // 1000, the achievement event fires on every later purchase.
                    if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.GranPrix)
                    {
                        LevelParameters.MoneySpendedInGP += CurrentPrice;
                        if (LevelParameters.MoneySpendedInGP >= 1000)
                        {
                            AchievementsManager.OnAchievementUnlock?.Invoke("tuning1000");
                        }
                    }

                    ComfirmCurrentCarSettup(CurrentSlot, CurrentPart, CurrentColor, LevelParameters.currentPlayer, currentCar.CarID);

                    
                    // The commit above reset CurrentPrice, so this label now reads 0.
                    partPrice.text = CurrentPrice.ToString() + LevelParameters.GameCurrency;                     ;
                    walletValue.text = string.Format("{0}{1}", LocalMoney[LevelParameters.currentPlayer], LevelParameters.GameCurrency);
                }

                else
                {
                    walletCantBuyFxAnim.SetTrigger("PlayAnim");
                    AudioController.PlayOnceBack();
                }


                
            }
        }
    }

    /// <summary>
    /// Writes the part and color for one slot into the player's NearestRace row. It remembers the
    /// body color and wheel part for later slot changes, then charges CurrentPrice to that player's
    /// LocalMoney.
    /// </summary>
    public void ComfirmCurrentCarSettup(int slot, int part, int color, int player, int CarID)
    {
        LevelParameters.NearestRace_CarsTuningTab[player].TuningElements[slot] = part;
        LevelParameters.NearestRace_CarsTuningTab[player].ElementsColor[slot] = color;

        if (slot == 0)// Zmianna na kolor bodyworku
        {
            CurrentBodyColor = color; 
        }

        if (LevelParameters.SelectedPlayers == 1) // W grze na dwóch graczy tuning jest niepermamentny
        {
            // The paint achievement is checked against the owned color before that color is
            // overwritten below.
            if(slot == 0 && LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.GranPrix)
            {
                if(color != LevelParameters.PlayerOwned_CarsTuningTab(CarID).ElementsColor[slot]) // Jeżeli jest to zmiana, a nie powtórzenie
                {
                    AchievementsManager.OnAchievementUnlock?.Invoke("carPaint");
                }
            }

            LevelParameters.PlayerOwned_CarsTuningTab(CarID).TuningElements[slot] = part;
            // Marks the part as owned, so in single-player UpdatePartDetails prices it at 0 from
            // now on.
            LevelParameters.PlayerOwned_CarsTuningTab(CarID).UnlockedTuningParts[slot, part] = true;
            LevelParameters.PlayerOwned_CarsTuningTab(CarID).ElementsColor[slot] = color;
        }



        // The charge applies in both modes. Clearing CurrentPrice means a repeated Submit on the
        // same part costs nothing.
        LocalMoney[player] -= CurrentPrice;
        CurrentPrice = 0;

        //Koła - przepisanie ID koła
        if (currentCar.ImAWheel[slot])
        {
            CurrentWheelPart = part;
        }
    }

    /// <summary>
    /// Previews color id without storing it; CurrentColor is committed on Submit. Slot 0 paints
    /// parts 0, 1 and 2 together, and wheel slots paint the pair CurrentPart and CurrentPart+1.
    /// </summary>
    public void SetColorByButton(int id)
    {
        if (!currentCar.ImAWheel[CurrentSlot])
        {
            if (CurrentSlot == 0)
            {
                currentCar.SetElementOnCar(0, 0, id);
                currentCar.SetElementOnCar(0, 1, id);
                currentCar.SetElementOnCar(0, 2, id);
            }
            else
            {
            currentCar.SetElementOnCar(CurrentSlot, CurrentPart, id);
            }
        }
        else
        {
            currentCar.SetElementOnCar(CurrentSlot, CurrentPart + 1, id);
            currentCar.SetElementOnCar(CurrentSlot, CurrentPart, id);
        }
        CurrentColor = id;
    }

    /// <summary>
    /// Single-player reloads currentCar's owned tuning into the NearestRace table and shows it.
    /// Multiplayer shows the player's NearestRace tuning only when their recorded car matches
    /// currentCar; otherwise every slot shows part 0 in color 0.
    /// </summary>
    public void PreviewCar(VisualTuningController_Menu freshNew_StockCar)
    {
        if (freshNew_StockCar == null)
            return;

        if (LevelParameters.SelectedPlayers == 1) // Zawsze bierz z tablicy gracza 0 (nie separujemy tuningu między graczami)
        {
            ReadTuningFromSingle();
            currentCar.SetFullTuningOnCar(LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].TuningElements, LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].ElementsColor);
            CurrentPlayerLastSelectedCarID[0] = LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].CarPrefab;
        }
        else // W grze wieloosobowej tuning jest "liczony" osobno dla każdego gracza
        {
            if (CurrentPlayerLastSelectedCarID[LevelParameters.currentPlayer] == currentCar.CarID) // Jeżeli auto jest wybrane przez tą osobę już
            {
                currentCar.SetFullTuningOnCar(LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].TuningElements, LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].ElementsColor);
            }
            else // To nowe auto
            {
                int[] ZeroTab = new int[LevelParameters.MaxTuningSlots];

                for (int i = 0; i < LevelParameters.MaxTuningSlots; ++i)
                {
                    ZeroTab[i] = 0;
                }
                currentCar.SetFullTuningOnCar(ZeroTab, ZeroTab);
            }
        }
    }

    /// <summary>
    /// Switches the panel to another car. It previews the car, records its CarID as the player's
    /// NearestRace car, returns to slot 0 and rebuilds the part, price and color readouts.
    /// </summary>
    public void SetCurrentCar(VisualTuningController_Menu freshNew_StockCar)
    {
        if (freshNew_StockCar == null)
            return;

        currentCar = freshNew_StockCar;

        PreviewCar(currentCar);

        LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].CarPrefab = currentCar.CarID;

        CurrentSlot = 0;  //startowy element

        ChangeSlot(false);


        // Uses the same pricing rule as UpdatePartDetails: the part is free if it is already
        // fitted in the NearestRace row, or unlocked in single-player.
        if (LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].TuningElements[CurrentSlot] == CurrentPart ||
            (LevelParameters.SelectedPlayers == 1 && 
             LevelParameters.PlayerOwned_CarsTuningTab(currentCar.CarID).UnlockedTuningParts[CurrentSlot, CurrentPart]))
        { CurrentPrice = 0; }
        else
        {
            CurrentPrice = currentCar.TuningSlots[CurrentSlot].PartsPrice[CurrentPart];
        }



        // A name containing MainMenu is replaced in PartsNames by its localized text, so the array
        // holds the translation afterwards.
        if (currentCar.TuningSlots[CurrentSlot].PartsNames[CurrentPart].Contains("MainMenu"))
        {
            currentCar.TuningSlots[CurrentSlot].PartsNames[CurrentPart] = LocalizationManager.Localize(currentCar.TuningSlots[CurrentSlot].PartsNames[CurrentPart]);
        }


        partName.text = currentCar.TuningSlots[CurrentSlot].PartsNames[CurrentPart];
        if (CurrentSlot == 0)
        {
            partIndex.text = "1/1";
        }
        else
        {
            partIndex.text = (CurrentPart + 1).ToString() + "/" + currentCar.TuningSlots[CurrentSlot].PartsNames.Length.ToString();
        }
        
        
        partPrice.text = CurrentPrice.ToString() + LevelParameters.GameCurrency;

        // These are cleared only after ChangeSlot used them, so the new car does not carry over
        // this visit's body color or wheel part.
        CurrentBodyColor = -1;
        CurrentWheelPart = -1;

        CurrentColor = freshNew_StockCar.TuningSlots[CurrentSlot].CurrentColorID;


        colorSwitcher.SetStartColor(CurrentColor);
        colorSwitcher.ShiftColor(0);
    }

    /// <summary>
    /// Localization keys indexed by slot; the array needs at least as many entries as
    /// currentCar.TuningSlots.
    /// </summary>
    [SerializeField]
    private string[] slotTranslationKeysTab;

    /// <summary>
    /// Before leaving a slot, this puts its committed part and color back on the car and drops any
    /// unbought preview. It then steps the slot index with wrap-around and moves the camera.
    /// </summary>
    public void ButtonChangeSlot(bool value)
    {
        lastMove = Time.time + inputCooldownTime;
        AudioController.PlayOnceAccept();
        currentCar.SetElementOnCar(CurrentSlot, LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].TuningElements[CurrentSlot], LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].ElementsColor[CurrentSlot]);

        UpDownSwitcherCarusel(value, ref CurrentSlot, currentCar.TuningSlots.Length - 1, 0);

        ChangeSlot(true);

    }

    public bool VisitedInMulti = false;

    // Obecny slot = Bodywork, kolory = auta
    bool canChangeColor;
    /// <summary>
    /// Does nothing while the current part cannot be colored. Passing false steps the switcher back
    /// and true steps it forward, then the switcher's new index is previewed.
    /// </summary>
    public void ButtonChangeColor(bool value)
    {
        if (!canChangeColor)
        {
            return;
        }

        if (!value)
        {
            lastMove = Time.time + inputCooldownTime;
            colorSwitcher.ShiftColor(-1);
            SetColorByButton(colorSwitcher.currentColorIndex);
            AudioController.PlayOnceAccept();
        }

        else
        {
            lastMove = Time.time + inputCooldownTime;
            colorSwitcher.ShiftColor(1);
            SetColorByButton(colorSwitcher.currentColorIndex);
            AudioController.PlayOnceAccept();
        }
    }

    /// <summary>
    /// Non-wheel slots start with CurrentBodyColor when it is set, otherwise with the stored color.
    /// Wheel slots start with CurrentWheelPart when it is set, otherwise with the stored part.
    /// </summary>
    private void ChangeSlot(bool moveCamera)
    {
        if(moveCamera)
        {
            currentCar.SetCamera(CurrentSlot);
        }
        
        lastMove = Time.time + inputCooldownTime;
        AudioController.PlayOnceAccept();
        slotName.text = LocalizationManager.Localize(slotTranslationKeysTab[CurrentSlot]);
        slotIndex.text = (CurrentSlot + 1).ToString() + "/" + currentCar.TuningSlots.Length.ToString();
        
        CurrentColor = CurrentBodyColor == -1 || currentCar.ImAWheel[CurrentSlot] ? LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].ElementsColor[CurrentSlot] : CurrentBodyColor; // Bierzemy z zapisanego w tabeli
        CurrentPart = CurrentWheelPart == -1 || !currentCar.ImAWheel[CurrentSlot] ? LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].TuningElements[CurrentSlot] : CurrentWheelPart; // Bierzemy z zapisanego w tabeli

        UpdatePartDetails(moveCamera);
    }

    /// <summary>
    /// Slot 0 has only the body part, so part changes are ignored there. The car is refreshed only
    /// when the index actually moved.
    /// </summary>
    public void ButtonChangePart(bool value)
    {
        if (CurrentSlot == 0)
        {
            return;
        }
        lastMove = Time.time + inputCooldownTime;

        if (UpDownSwitcher(value, ref CurrentPart, currentCar.TuningSlots[CurrentSlot].Parts.Length - 1, 0))
        {
            UpdatePartDetails(true);
        }
    }

    /// <summary>
    /// Recomputes the price, name, index label and color availability for CurrentSlot and
    /// CurrentPart. When setElement is true, it also fits the part on the preview car.
    /// </summary>
    private void UpdatePartDetails(bool setElement)
    {
        if (LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].TuningElements[CurrentSlot] == CurrentPart ||
            (LevelParameters.SelectedPlayers == 1 &&
             LevelParameters.PlayerOwned_CarsTuningTab(currentCar.CarID).UnlockedTuningParts[CurrentSlot, CurrentPart]))
        {
            CurrentPrice = 0;
        }
        else
        {
            CurrentPrice = currentCar.TuningSlots[CurrentSlot].PartsPrice[CurrentPart];
        }

        if (CurrentSlot == 0)
        {
            CurrentPart = 0;
        }

        if (currentCar.TuningSlots[CurrentSlot].PartsNames[CurrentPart].Contains("MainMenu"))
        {
            currentCar.TuningSlots[CurrentSlot].PartsNames[CurrentPart] = LocalizationManager.Localize(currentCar.TuningSlots[CurrentSlot].PartsNames[CurrentPart]);
        }


        partName.text = currentCar.TuningSlots[CurrentSlot].PartsNames[CurrentPart];
        if (!currentCar.ImAWheel[CurrentSlot])
        {
            if (CurrentSlot == 0)
            {
                partIndex.text = "1/1";
            }
            else
            {
                partIndex.text = (CurrentPart + 1).ToString() + "/" + currentCar.TuningSlots[CurrentSlot].PartsNames.Length.ToString();
            }
        }
        else
        {
            // Wheel parts come in pairs, so the label counts pairs. Example: CurrentPart 4 with 8
            // names gives CeilToInt(2) + 1 = 3 and 8/2 = 4, shown as 3/4.
            partIndex.text = (Mathf.CeilToInt(CurrentPart / 2f) + 1).ToString() + "/" + (currentCar.TuningSlots[CurrentSlot].PartsNames.Length / 2f).ToString();
        }


        partPrice.text = CurrentPrice.ToString() + LevelParameters.GameCurrency;


        // The part's CanColor flag both shows the colors panel and, through canChangeColor, gates
        // ButtonChangeColor.
        ColorsPanel.SetActive(currentCar.TuningSlots[CurrentSlot].CanColor[CurrentPart]);

        // Obecny slot = Bodywork, kolory = auta

            canChangeColor = currentCar.TuningSlots[CurrentSlot].CanColor[CurrentPart];

        colorSwitcher.SetStartColor(CurrentBodyColor == -1 || currentCar.ImAWheel[CurrentSlot] ? currentCar.TuningSlots[CurrentSlot].CurrentColorID : CurrentBodyColor);

        colorSwitcher.ShiftColor(0);

        if (setElement)//changed resets color
        {
            currentCar.SetElementOnCar(CurrentSlot, CurrentPart, CurrentBodyColor == -1 || currentCar.ImAWheel[CurrentSlot] ? CurrentColor : CurrentBodyColor);
        }
    }

    /// <summary>
    /// Steps by 1, or by 2 on wheel slots, only if the result stays within minValue..maxValue, and
    /// reports whether it moved; there is no wrap-around. Example: on a wheel slot with value 4 and
    /// max 5, up fails because 6 &gt; 5.
    /// </summary>
    bool UpDownSwitcher(bool upDown, ref int value, int maxValue, int minValue = 0)
    {
        int jump = 1; // Skok on/off
        if (currentCar.ImAWheel[CurrentSlot])
        {
            jump = 2; // Wheel skok
        }

        if (upDown)
        {
            if (value + jump <= maxValue)
            {
                value += jump;
                AudioController.PlayOnceAccept();
                return true;
            }
        }
        else
        {
            if (value - jump >= minValue)
            {
                value -= jump;
                AudioController.PlayOnceAccept();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Steps by 1 and wraps at both ends: up from maxValue gives minValue, and down from minValue
    /// gives maxValue.
    /// </summary>
    void UpDownSwitcherCarusel(bool upDown, ref int value, int maxValue, int minValue = 0)
    {
        if (upDown)
        {
            if (value + 1 <= maxValue)
            {
                value += 1;
                AudioController.PlayOnceAccept();
                return;
            }
            else
            {
                value = minValue; // Zapętlenie
                AudioController.PlayOnceAccept();
                return;
            }
            
        }
        else
        {
            if (value - 1 >= minValue)
            {
                value -= 1;
                AudioController.PlayOnceAccept();
                return;
            }
            else
            {
                value = maxValue; // Zapętlenie
                AudioController.PlayOnceAccept();
                return;
            }
        }
        
    }






}
