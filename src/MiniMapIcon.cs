/*
 * Holds an icon's Image and two RectTransforms, which MiniMap recolors, moves and rotates.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniMapIcon : MonoBehaviour
{
    public Image Image;
    public RectTransform RectTransform;
    public RectTransform IconRectTransform;

    public void SetIcon(Sprite icon)
    {
        Image.sprite = icon;
    }

    public void SetColor(Color color)
    {
        Image.color = color;
    }
}
