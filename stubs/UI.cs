// Stand-in for Unity's UI package (UnityEngine.UI) and event system (UnityEngine.EventSystems):
// the fields that the game's scripts set and read; nothing is drawn or clicked.
namespace UnityEngine.UI
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1);
        public RectTransform rectTransform => GetComponent<RectTransform>() ?? gameObject.AddComponent<RectTransform>();
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }

    public class StandaloneInputModule : MonoBehaviour
    {
        public bool forceModuleActive;
    }
}
