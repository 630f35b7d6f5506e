// Stand-in for TextMeshPro's text components (TMP_Text, TextMeshProUGUI): nothing is laid out or drawn; they keep
// the string, the colour (from Graphic) and the shared font material the game sets.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = "";
        [SerializeField] private Material m_sharedMaterial;

        public string text
        {
            get => m_text;
            set => m_text = value;
        }

        /// <summary>The material shared with other texts using the same font setup (assigned, never copied).</summary>
        public Material fontSharedMaterial
        {
            get => m_sharedMaterial;
            set => m_sharedMaterial = value;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
