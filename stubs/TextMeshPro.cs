// Stand-in for TextMeshPro (TMPro): a UI text's fields; nothing is drawn.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text;
        public float fontSize;
        public float alpha = 1f;
    }
}
