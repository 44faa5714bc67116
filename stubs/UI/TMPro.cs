// Stand-in for TMPro (Unity package, not served by any registry).
using System.Linq;
using System.Text.RegularExpressions;

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        /// <summary>
        /// A plain field here, unlike TextMeshPro's property.
        /// </summary>
        public string text = "";

        // No font here: 10 px a character of the widest line, rich text tags left out.
        public float preferredWidth =>
            Regex.Replace(text ?? "", "<[^>]*>", "").Split('\n').Max(line => line.Length) * 10f;
    }
}
