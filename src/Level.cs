/*
 * When the tagged player car enters this trigger, the static OnCompleted event is raised.
 * RespawnManager.OnRestart is passed on as Level.OnRestart, with the handler added in Awake and
 * removed in OnDestroy.
 */
using UnityEngine;
using static Constants;

public class Level : MonoBehaviour
{
    public delegate void Restart();
    public static event Restart OnRestart;

    public delegate void Completed();
    public static event Completed OnCompleted;

    private void Awake()
    {
        RespawnManager.OnRestart += LevelRestart;
    }

    private void OnDestroy()
    {
        RespawnManager.OnRestart -= LevelRestart;
    }

    private void OnTriggerEnter(Collider carCollider)
    {
        if (carCollider.CompareTag(PLAYER_TAG))
        {
            OnCompleted?.Invoke();
        }
    }

    void LevelRestart()
    {
        OnRestart?.Invoke();
    }
}
