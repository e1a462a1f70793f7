/*
 * Creates an EventSystem with a standalone input module when the scene has none, so UI can receive
 * input. The module is forced to stay active.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventSystemChecker : MonoBehaviour
{
    void Awake()
    {
        if (!FindObjectOfType<EventSystem>())
        {
            var eventSystemObject = new GameObject("EventSystem");
            eventSystemObject.AddComponent<EventSystem>();
            var eventModule = eventSystemObject.AddComponent<StandaloneInputModule>();
            eventModule.forceModuleActive = true;
        }
    }
}
