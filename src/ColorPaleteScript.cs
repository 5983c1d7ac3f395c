/*
 * Keeps one persistent palette that the static methods read through the first instance that
 * registered.
 */
using UnityEngine;

public class ColorPaleteScript : MonoBehaviour
{
    [SerializeField]
    Color32[] colorsTab;
    public static ColorPaleteScript instance;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }

    public static Color32 GetColor(int index)
    {
        return instance.colorsTab[index];
    }

    public static int GetLength()
    {
        return instance.colorsTab.Length;
    }

    /// <summary>
    /// Returns the plain sum of the two indices, so 1 and 2 give 3, with no range check.
    /// </summary>
    public static int GetColorMix(int index1, int index2)
    {
        return index1 + index2;
    }
}
