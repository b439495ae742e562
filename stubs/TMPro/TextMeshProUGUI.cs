// Stand-in for the TextMeshPro UI text: it keeps its text; SetText puts the number in place of {0}.
using System.Globalization;
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";

        public void SetText(string format, float arg0)
        {
            text = format.Replace("{0}", arg0.ToString(CultureInfo.InvariantCulture));
        }
    }
}
