// Stand-in for the TextMeshPro plug-in: text components that keep their text, colour and gradient, nothing drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_ColorGradient : Object { }

    public class TMP_Text : Graphic
    {
        public string text;
        public TMP_ColorGradient colorGradientPreset;
    }

    public class TextMeshPro : TMP_Text { }
    public class TextMeshProUGUI : TMP_Text { }
}
