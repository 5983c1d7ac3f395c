/*
 * Marks a ground area that grants the car's nitro when the car's palette index matches ColorNr, or
 * for any colour when isColorDoesntMater is set. CarColorsController finds the zone through its
 * BoostZone tag, calls OnBoostZoneEnter to ask for the boost and OnBoostZoneExit when the car
 * leaves. Leaving a coloured zone paints it inactiveColor, and it refuses every car for
 * BoostDeactiveTime seconds until BoostZoneOutUse restores it. Colour-agnostic zones never go
 * inactive.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class ColorBoostZone : MonoBehaviour
{
    /// <summary>
    /// Color of the zone.
    /// </summary>
    [HeaderAttribute("Boost Zone Settup")]
    public int ColorNr;
    Color color;
    [SerializeField]
    Color inactiveColor;
    Material material;
    SpriteRenderer sprite;

    public bool isBoostActive = true;
    float BoostActiveTime = 0.2f;
    float BoostDeactiveTime = 2f;
    bool isInUse;

    ParticleSystem my_particleSystem;

    [HeaderAttribute("Jump Zone Settup")]
    [SerializeField] bool isColorDoesntMater = false;


    void Awake()
    {
        material = GetComponentInChildren<SpriteRenderer>().material;
        sprite = GetComponentInChildren<SpriteRenderer>();
        // The tag is forced because CarColorsController ignores hits on colliders that lack it.
        if (!gameObject.CompareTag("BoostZone"))
        {
            gameObject.tag = "BoostZone";
        }
        my_particleSystem = GetComponentInChildren<ParticleSystem>();
    }

    void Start()
    {
        ColorPaleteScript.GetLength();
       // Colour-agnostic zones show white and reset ColorNr to 0; coloured zones take their
       // palette colour from ColorNr.
       if(isColorDoesntMater)
       {
            ColorNr = 0;
            color = Color.white;
            SetOnStartColor(color);            
       }
       else
       {
            color = ColorPaleteScript.GetColor(ColorNr);
            SetOnStartColor(ColorNr);
       }
        SetActive(true);
    }

    private void SetActive(bool value)
    {
        isBoostActive = value;
        SetColor(value ? color : inactiveColor);
    }

    public bool OnBoostZoneEnterColorDoesntMater()
    {
        return isColorDoesntMater;
    }

    public bool OnBoostZoneEnter(int carColor)
    {
        if (isColorDoesntMater)
        {
            return true;
        }
        else
        {
            // A coloured zone accepts only a matching index, and only while it is not cooling down
            // after an exit.
            if (carColor == ColorNr && isBoostActive)
            {
                return true;
            }
        }
        return false;
    }

    public void OnBoostZoneExit()
    {
        if (!isColorDoesntMater)
        {
            SetActive(false);
            StartCoroutine(BoostZoneOutUse());
            if (my_particleSystem)
            {
                my_particleSystem.Play();
            }
        }
    }

    /// <summary>
    /// Runs a single cycle: with BoostDeactiveTime 2, a car leaving at time 10 makes the zone
    /// refuse every car until about time 12, when it is repainted in its own colour.
    /// </summary>
    IEnumerator BoostZoneOutUse()
    {
        isBoostActive = false;
        var wait = new WaitForSeconds(BoostDeactiveTime);
        while (!isBoostActive)
        {
            yield return wait;
            isBoostActive = true;
            SetColor(color);
        }
    }

    void SetColor(Color color)
    {
        material.SetColor("_Color", color);
        material.SetColor("_EmissionColor", color);
        sprite.color = color;
    }

    public void SetOnStartColor(int newColorNr)
    {
        color = ColorPaleteScript.GetColor(newColorNr);
        material.SetColor("_Color", color);
        material.SetColor("_EmissionColor", color);
        sprite.color = color;
        ColorNr = newColorNr;
        if (my_particleSystem)
        {
            ParticleSystem.MainModule m = my_particleSystem.main;
            m.startColor = color;
        }
    }

    /// <summary>
    /// Only paints, leaving the color field and ColorNr unchanged, which is why Start sets color
    /// before calling it.
    /// </summary>
    public void SetOnStartColor(Color color)
    {
        material.SetColor("_Color", color);
        material.SetColor("_EmissionColor", color);
        sprite.color = color;
        if (my_particleSystem)
        {
            ParticleSystem.MainModule m = my_particleSystem.main;
            m.startColor = color;
        }
    }
}
