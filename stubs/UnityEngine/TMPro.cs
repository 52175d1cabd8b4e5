// Stand-in for the TextMeshPro text components, no rendering.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text = "";
    }
}
