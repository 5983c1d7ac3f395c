//Required
using Microsoft.Xbox.Gdk;
using UnityEngine;

#if UNITY_ENGLNE_EDITOR || UNITY_EDITOR
using Microsoft.Xbox.Gdk.Editor;
#endif


public class StoreSampleLogic : MonoBehaviour
{
    public GameObject inGamePurchasableItemPrefab;
    public Transform canvasTransform;

    // Start is called before the first frame update
    void Start()
    {
    }

    public void ShowDLC()
    {
    }
}
