/*
 * Stand-in for TextMeshPro (Il2CppTMPro): a text component that holds its text, colour, size,
 * style, alignment and font; nothing is drawn.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Il2CppTMPro
{
    public sealed class TMP_FontAsset : Object
    {
    }

    [System.Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1,
        Italic = 2
    }

    public enum TextAlignmentOptions
    {
        MidlineLeft,
        Midline,
        MidlineRight,
        Center
    }

    public class TMP_Text : Graphic
    {
        public string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; }
        public TMP_FontAsset font { get; set; }
    }

    public sealed class TextMeshProUGUI : TMP_Text
    {
    }
}
