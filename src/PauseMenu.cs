/*
 * A respawn click raises the static OnRespawn event; with no subscriber it does nothing.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
    public delegate void Respawn();
    public static event Respawn OnRespawn;

    public void Respawn_Click()
    {
        OnRespawn?.Invoke();
    }
}
