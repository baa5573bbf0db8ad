// Stand-in for TextMesh Pro's UI text (TMPro.TMP_Text, TextMeshProUGUI): keeps the text, draws nothing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";

        public virtual string text
        {
            get => m_text;
            set { if (m_text != value) { m_text = value; SetVerticesDirty(); } }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
