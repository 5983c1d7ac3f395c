/*
 * Turns this object's Text into a shadow of another Text. Awake offsets it once by (x, y) in local
 * space. Each Update copies the source's text, alpha and scale, while the shadow keeps its own RGB
 * color.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextShadowMaker : MonoBehaviour
{
    [SerializeField] private Text TextToShadow;
    private Text ShadowText;

    [SerializeField] private Color ShadowColor;

    [Header("Shadow offset")]
    [Range(-10, 10)]
    [SerializeField] float x = 2;
    [Range(-10, 10)]
    [SerializeField] float y = 2;

    void Awake()
    {
        ShadowText = GetComponent<Text>();

        Vector3 pos = transform.localPosition;
        // The offset is applied once, so changing x or y at runtime has no effect.
        pos.x += x;
        pos.y += y;
        transform.localPosition = pos;
    }

    
    void Update()
    {
        ShadowText.text = TextToShadow.text;
        // The source's alpha overwrites ShadowColor's alpha every frame, so the inspector alpha is
        // ignored.
        ShadowColor.a = TextToShadow.color.a;
        ShadowText.color = ShadowColor;
        ShadowText.rectTransform.localScale = TextToShadow.rectTransform.localScale;
    }
}
