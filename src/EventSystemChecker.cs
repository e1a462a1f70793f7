using UnityEngine;
using UnityEngine.EventSystems;

public class EventSystemChecker : MonoBehaviour
{
    void Awake()
    {
        if (!FindObjectOfType<EventSystem>())
        {
            var gameObject = new GameObject("EventSystem");
            gameObject.AddComponent<EventSystem>();
            var eventModule = gameObject.AddComponent<StandaloneInputModule>() as StandaloneInputModule;
            eventModule.forceModuleActive = true;
        }
    }
}
