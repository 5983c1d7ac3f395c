using UnityEngine;

public class MixerColorCollectible : ColorChangeCollectible
{
    /// <summary>
    /// Replaces the base Awake; only sprites and palette length are set here.
    /// </summary>
    private void Awake()
    {
        sprites = GetComponentsInChildren<SpriteRenderer>();
        colorsLenght = ColorPaleteScript.GetLength();
    }
    private void OnTriggerEnter(Collider col)
    {
        if (col.name == "caroseria")
        {

        }
    }
}
