// Stand-in for TextMesh Pro's text components and input validator base.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text = string.Empty;

        internal override string shownText => text;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }
}
