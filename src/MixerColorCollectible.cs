using UnityEngine;

public class MixerColorCollectible : ColorChangeCollectible
{
    /// <summary>
    /// Unity calls only this Awake: it runs the base one, then sets sprites and palette length here.
    /// </summary>
    private void Awake()
    {
        base.Awake();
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
