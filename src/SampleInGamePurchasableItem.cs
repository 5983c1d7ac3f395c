//Required 
using Microsoft.Xbox.Gdk;
using UnityEngine;
using UnityEngine.UI;

#if UNITY_ENGLNE_EDITOR || UNITY_EDITOR
using Microsoft.Xbox.Gdk.Editor;
#endif


public class SampleInGamePurchasableItem : MonoBehaviour
{
    public Text titleUIElement;
    public Text priceUIElement;
    public Text ownedUIElement;

    public void Purchase()
    {
    }
}
