// Stand-in for TextMeshPro's text components (see README).
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Only stores the text and font size; unlike TextMeshPro, nothing is laid out or drawn.
    /// </summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        string m_Text = string.Empty;
        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public float fontSize { get; set; } = 36f;
        public void SetText(string sourceText) { text = sourceText; }
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}
