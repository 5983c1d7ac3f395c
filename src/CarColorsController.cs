/*
 * Drives a car's neon colour and its use of colour-matched boost zones. In a race, Start hooks
 * NewUpdate to SGP.TickingMachine.Tick, and OnDestroy undoes it. Each tick, a downward sphere cast
 * looks for a ColorBoostZone and asks it whether it accepts the car's palette index CurrentColNr,
 * then switches the car's nitro on or off through SetNitroAvailable. CatchColorCollectible changes
 * CurrentColNr when a collectible is caught, may fade the neons in from black with ColorChangeFx,
 * and counts achievements on car.GameState. For menu cars (isMenu) none of this runs, and only
 * MenuCarColorChange and MenuSetCarActive repaint the model.
 */
using System.Collections;
using FMODUnity;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class CarColorsController : MonoBehaviour
{
    /// <summary>
    /// Renderers whose single material is recoloured as a whole, on both _Color and _EmissionColor.
    /// </summary>
    [SerializeField]
    MeshRenderer[] caroseriaNeons;
    /// <summary>
    /// Renderers where only the materials whose names contain neonOnPartsMaterialName or
    /// neonBlurOnPartsMaterialName are recoloured; their other materials keep their own colours.
    /// </summary>
    [SerializeField]
    MeshRenderer[] partsTab;
    [SerializeField]
    float NitroSphereCastRadious = .5f;
    [SerializeField]
    string neonOnPartsMaterialName = "Neon";
    [SerializeField]
    string neonBlurOnPartsMaterialName = "wheel_A_blur";
    [SerializeField]
    public Light[] headlights;
    /// <summary>
    /// Palette index passed to ColorPaleteScript.GetColor; the Inspector value is applied in Start,
    /// and boost zones compare their ColorNr against it.
    /// </summary>
    public int CurrentColNr;
    /// <summary>
    /// Last colour painted on the neons, so during a fade it holds the intermediate colour rather
    /// than the target.
    /// </summary>
    public Color32 NeonStartColor;

    [SerializeField]
    bool isMenu;
    [SerializeField]
    Projector immuteCaroseriaProjector;
    [SerializeField]
    CollisionNeonsController neonsController;

    ColorPaleteScript colorPalete;

    public bool isInZone;

    [HeaderAttribute("Color Change Effect Settings:")]
    [Range(0f, 1f)]
    [SerializeField]
    float catchDuration = 0.8f;
    /// <summary>
    /// Shared by every running ColorChangeFx: it is false while a fade runs, and the first fade to
    /// finish sets it true, which also ends the loops of any other running fades.
    /// </summary>
    bool colorChangeWork = true;
    [Range(0f, 10f)]
    [HeaderAttribute("Reset Pulse Effect Settings:")]
    [SerializeField]
    float pulseAfterResetDuration = 5f;
    bool carResetWork = true;
    CarController car;
    CarResetScript carReset;
    CarAIControl carAi;

    [SerializeField]
    [HeaderAttribute("Nitro Zone Effect Settings:")]
    LayerMask NitroZoneLayer;
    [SerializeField]
    ParticleSystem Glow;
    [SerializeField]
    ParticleSystemMultiplier catchFx;
    CarSoundsController carSoundController;

    /// <summary>
    /// Target of a pending colour change; ColorChangeFx reads these fields as it runs, so a later
    /// catch changes the colour an earlier fade ends on.
    /// </summary>
    int newColorNr;
    Color32 newColor;

    Transform m_Transform;

    ColorBoostZone currentBoostZone;

    int partsMaterialIndex;

    private void Awake()
    {
        if (!isMenu)
        {
            car = GetComponent<CarController>();
            carSoundController = GetComponent<CarSoundsController>();
            carReset = GetComponent<CarResetScript>();
            // Only these two owner IDs fetch CarAIControl; CatchColorCollectible reads carAi for
            // owner -1 and relies on this lookup.
            if (car.CarOwnerID == -1 || car.CarOwnerID == -3)
            {
                carAi = car.GetComponent<CarAIControl>();
            }
            m_Transform = GetComponent<Transform>();
            neonsController = GetComponentInChildren<CollisionNeonsController>();
        }
    }

    void Start()
    {
        if (!isMenu)
        {
            // Ticks come from the shared event instead of Update; OnDestroy removes this handler,
            // so the two must stay paired.
            SGP.TickingMachine.Tick += NewUpdate;
            SetColor(CurrentColNr);
            // Replaces the dictionary built by the field initialiser, so any IDs added before
            // Start are dropped.
            VisitedCollectible = new System.Collections.Generic.Dictionary<int, bool>();
        }
    }

    void NewUpdate(float deltaTime)
    {
        if (!isMenu)
        {
            RaycastHit hit;
            // Casts a sphere from 4 units above the car along the car's own down axis for up to 10
            // units, and hits only NitroZoneLayer colliders; the first hit decides this tick's
            // state.
            if (Physics.SphereCast(new Vector3(m_Transform.position.x, m_Transform.position.y + 4f, m_Transform.position.z), NitroSphereCastRadious, -m_Transform.up, out hit, 10, NitroZoneLayer))
            {
                {
                    if (hit.collider.CompareTag("BoostZone"))
                    {
                        // No current zone yet: the zone's colour-agnostic flag is handed to the
                        // sound controller before the zone is asked. A refusal falls through to
                        // the reset at the end, which clears that flag but keeps the zone as
                        // current.
                        if (!currentBoostZone)
                        {
                            currentBoostZone = hit.collider.gameObject.GetComponent<ColorBoostZone>();
                            this.car.CarSoundController.IsColorDoesntMaterNitro = currentBoostZone.OnBoostZoneEnterColorDoesntMater();
                            if (currentBoostZone.OnBoostZoneEnter(CurrentColNr))
                            {
                                // Nitro is switched on only on the transition into a zone, so the
                                // zone's forward direction is passed once, not every tick.
                                if (!isInZone)
                                {
                                    isInZone = true;
                                    SetNitroAvailable(true, hit.transform.forward);
                                }
                                return;
                            }
                        }
                        else
                        {
                            // The two zones are compared by game object instance ID. When a
                            // different zone is under the car, the old one is exited, but only if
                            // it had accepted the car, before the new one is asked.
                            if (currentBoostZone.gameObject.GetInstanceID() != hit.collider.gameObject.GetInstanceID())
                            {
                                if (currentBoostZone && isInZone)
                                {
                                    currentBoostZone.OnBoostZoneExit();
                                }
                                currentBoostZone = hit.collider.gameObject.GetComponent<ColorBoostZone>();
                                this.car.CarSoundController.IsColorDoesntMaterNitro = currentBoostZone.OnBoostZoneEnterColorDoesntMater();
                                if (currentBoostZone.OnBoostZoneEnter(CurrentColNr))
                                {
                                    // If the old zone had accepted the car, isInZone is still true
                                    // here, so nitro is not switched again and keeps the forward
                                    // direction passed by the earlier zone.
                                    if (!isInZone)
                                    {
                                        isInZone = true;
                                        SetNitroAvailable(true, hit.transform.forward);
                                    }
                                    return;
                                }
                            }
                            else
                            {
                                // Same zone as last tick: the method returns without asking it
                                // again, so the result from its first sighting holds until another
                                // collider or nothing is hit. A refused zone is not asked again
                                // even if the car changes colour meanwhile.
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Something else on the nitro layer is under the car, which counts as
                        // leaving the zone; a zone that refused the colour is forgotten too.
                        if (currentBoostZone && isInZone)
                        {
                            currentBoostZone.OnBoostZoneExit();
                            this.car.CarSoundController.IsColorDoesntMaterNitro = false;
                        }
                        currentBoostZone = null;
                    }
                }
            }
            else
            {
                if (currentBoostZone && isInZone)
                {
                    currentBoostZone.OnBoostZoneExit();
                    this.car.CarSoundController.IsColorDoesntMaterNitro = false;
                }
                // A zone that refused the colour is forgotten as well, so coming back to it
                // enters it again.
                currentBoostZone = null;
            }
            // Reached on every tick where no zone accepted the car: after refusals, non-zone hits
            // and misses alike. Nitro and the sound flag are therefore forced off on each such
            // tick.
            isInZone = false;
            // just in case
            SetNitroAvailable(false, Vector3.zero);
            this.car.CarSoundController.IsColorDoesntMaterNitro = false;
        }
    }

    public void SetColor(int colorNr)
    {
        // Applies the colour at once with no fade: it sets the index and paints the body and part
        // neons, the glow, the collision neons and every headlight.
        CurrentColNr = colorNr;
        NeonStartColor = ColorPaleteScript.GetColor(CurrentColNr);
        GameCarColorChange(NeonStartColor);

        if (neonsController != null)
        {
            neonsController.ColorUpdate(colorNr);
        }

        for (int i = 0; i < headlights.Length; i++)
        {
            headlights[i].color = NeonStartColor;
        }
    }

    public void CatchColorCollectible(int newColNr, int colID)
    {
        if (CurrentColNr != newColNr)
        {
            newColorNr = newColNr;
            newColor = ColorPaleteScript.GetColor(newColNr);
            // For this owner ID, the fade and sound play only when carAi reports the player in
            // range; otherwise the colour simply switches. Every other owner always gets the fade
            // and sound, and adds to AchFavoriteColor while the timer runs.
            if (car.CarOwnerID == -1)
            {
                if (carAi.IsPlayerInRange)
                {
                    StartCoroutine(ColorChangeFx());

                    carSoundController.PlayOnceCatchColorSound();
                }
                else
                {
                    SetColor(newColNr);
                }
            }
            else
            {
                StartCoroutine(ColorChangeFx());
                if (car.GameState.IsTimerRunning)
                {
                    car.GameState.AchFavoriteColor++;
                }

                carSoundController.PlayOnceCatchColorSound();
            }
        }
        else
        {
            // Catching the colour the car already has plays a different sound and resets the
            // collision neons instead of fading.
            carSoundController.PlayOnceCatchColorAgainSound();
            if (neonsController != null)
            {
                neonsController.ResetNeons();
            }
        }
        // Each collectible ID counts toward AchClearLevel at most once per car, and only if it is
        // first caught while the timer runs; a first catch outside the timer marks the ID as
        // visited without counting it.
        if (!VisitedCollectible.ContainsKey(colID))
        {
            VisitedCollectible.Add(colID, true);
            if (car.GameState.IsTimerRunning)
            {
                car.GameState.AchClearLevel++;
            }
        }

        // Runs on every path, so CurrentColNr, the headlights and the collision neons change at
        // once. A started ColorChangeFx then repaints the neons over this on later frames and
        // calls SetColor again when it ends.
        newColorNr = newColNr;
        SetColor(newColorNr);
    }

    /// <summary>
    /// Keys are the collectible IDs already counted for this car; every value stored is true, and
    /// only the keys are read.
    /// </summary>
    public System.Collections.Generic.Dictionary<int, bool> VisitedCollectible = new System.Collections.Generic.Dictionary<int, bool>();
    public void ResetPulse(bool value)
    {
        immuteCaroseriaProjector.gameObject.SetActive(value);
    }

    /// <summary>
    /// Fades the neons from black to newColor over catchDuration, taking one step after each frame
    /// ends. With catchDuration 0.8 and 0.2 s elapsed, interpolator is 0.25, a quarter of the way
    /// from black; Color.Lerp clamps a final step past 1 to newColor.
    /// </summary>
    IEnumerator ColorChangeFx()
    {
        colorChangeWork = false;
        float startTime = Time.time;
        float timeStop = startTime + catchDuration;
        float interpolator = 0f;
        catchFx.Play();
        var wait = new WaitForEndOfFrame();
        while (!colorChangeWork)
        {
            interpolator = (Time.time - startTime) / (timeStop - startTime);
            GameCarColorChange(Color.Lerp(Color.black, newColor, interpolator));

            // On finishing, SetColor applies the pending index, so a catch made during the fade
            // decides the final colour.
            if (Time.time >= timeStop)
            {
                colorChangeWork = true;
                SetColor(newColorNr);
                yield return null;
            }
            yield return wait;
        }
    }

    public void SetNitroAvailable(bool isOn, Vector3 boostzoneForward)
    {
        // Menu cars never fetch a CarController in Awake, so for them this does nothing.
        if (car != null)
        {
            this.car.SetNitroAvailableOnCar(isOn, boostzoneForward);
        }
    }

    /// <summary>
    /// Paints the neons and the glow without touching CurrentColNr, the headlights or the collision
    /// neons; ColorChangeFx calls it each frame with the fading colour.
    /// </summary>
    public void GameCarColorChange(Color color)
    {
        for (int i = 0; i < caroseriaNeons.Length; i++)
        {
            caroseriaNeons[i].material.SetColor("_Color", color);
            caroseriaNeons[i].material.SetColor("_EmissionColor", color);
        }

        for (int i = 0; i < partsTab.Length; i++)
        {
            for (int y = 0; y < partsTab[i].materials.Length; y++)
            {
                // This is a substring match, not equality, so any material whose name contains
                // either configured name is painted.
                if (partsTab[i].materials[y].name.Contains(neonOnPartsMaterialName) || partsTab[i].materials[y].name.Contains(neonBlurOnPartsMaterialName))
                {
                    partsTab[i].materials[y].SetColor("_Color", color);
                    partsTab[i].materials[y].SetColor("_EmissionColor", color);
                }
            }
        }

        ParticleSystem.MainModule m = Glow.main;
        m.startColor = color;

        NeonStartColor = color;
    }

    /// <summary>
    /// In the menu, -1 blackens only the part neons and leaves CurrentColNr alone, so
    /// MenuSetCarActive can later restore the chosen colour. The body neons are skipped for -1
    /// because MenuSetCarActive disables those renderers.
    /// </summary>
    public void MenuCarColorChange(int colorNr)
    {
        if (colorNr == -1)
        {
            NeonStartColor = Color.black;
            for (int i = 0; i < partsTab.Length; i++)
            {
                if (partsTab[i] != null)
                {
                    for (int y = 0; y < partsTab[i].materials.Length; y++)
                    {
                        if (partsTab[i].materials[y].name.Contains(neonOnPartsMaterialName) || partsTab[i].materials[y].name.Contains(neonBlurOnPartsMaterialName))
                        {
                            partsTab[i].materials[y].SetColor("_Color", NeonStartColor);
                            partsTab[i].materials[y].SetColor("_EmissionColor", NeonStartColor);
                        }
                    }
                }
            }
        }
        else
        {
            CurrentColNr = colorNr;
            NeonStartColor = ColorPaleteScript.GetColor(CurrentColNr);

            for (int i = 0; i < headlights.Length; i++)
            {
                headlights[i].color = NeonStartColor;
            }

            for (int i = 0; i < caroseriaNeons.Length; i++)
            {
                caroseriaNeons[i].material.SetColor("_Color", NeonStartColor);
                caroseriaNeons[i].material.SetColor("_EmissionColor", NeonStartColor);
            }

            for (int i = 0; i < partsTab.Length; i++)
            {
                if (partsTab[i] != null)
                {
                    for (int y = 0; y < partsTab[i].materials.Length; y++)
                    {
                        if (partsTab[i].materials[y].name.Contains(neonOnPartsMaterialName) || partsTab[i].materials[y].name.Contains(neonBlurOnPartsMaterialName))
                        {
                            partsTab[i].materials[y].SetColor("_Color", NeonStartColor);
                            partsTab[i].materials[y].SetColor("_EmissionColor", NeonStartColor);
                        }
                    }
                }
            }

            // Unlike GameCarColorChange, this menu path null-checks Glow and each part renderer.
            if (Glow != null)
            {
                ParticleSystem.MainModule m = Glow.main;
                m.startColor = new Color(NeonStartColor.r, NeonStartColor.g, NeonStartColor.b, NeonStartColor.a);
            }
        }
    }

    /// <summary>
    /// Toggles the glow and the body neon renderers, then repaints with the stored index when
    /// switching on, or with -1 (black part neons) when switching off.
    /// </summary>
    public void MenuSetCarActive(bool value)
    {
        if (Glow != null)
        {
            if (value)
            {
                Glow.Play();
            }
            else
            {
                Glow.Stop();
            }
        }

        for (int i = 0; i < caroseriaNeons.Length; i++)
        {
            if (caroseriaNeons[i] != null)
            {
                caroseriaNeons[i].enabled = value;
            }
        }

        if (value)
        {
            MenuCarColorChange(CurrentColNr);
        }
        else
        {
            MenuCarColorChange(-1);
        }

    }

    public int GetColor()
    {
        return CurrentColNr;
    }

    void OnDestroy()
    {
        if (!isMenu)
        { 
            // Menu cars never subscribed in Start, so only race cars unsubscribe here.
            SGP.TickingMachine.Tick -= NewUpdate;
        }
    }
}
