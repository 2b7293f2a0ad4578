// Stand-in for TextMesh Pro's TMPro.TextMeshProUGUI (TextMesh Pro is not part of this project): a UI
// text whose text is a plain string; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic
    {
        [SerializeField]
        string m_text = "";

        public string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public float fontSize { get; set; } = 36f;
    }
}
