/*
 * When the player's collider enters this trigger, raises OnEnter and slows the game to 0.2 speed.
 * After one real-time second, it restores normal speed and raises OnRespawn.
 */
using System.Collections;
using UnityEngine;
using static Constants;

public class DeathArea : MonoBehaviour
{
    public delegate void FallingInWater();
    public static event FallingInWater OnEnter;

    public delegate void Respawn();
    public static event Respawn OnRespawn;

    private void OnTriggerEnter(Collider car)
    {
        if (car.CompareTag(PLAYER_TAG))
        {
            OnEnter?.Invoke();
            Time.timeScale = 0.2f;
            StartCoroutine(ResetCar());
        }
    }

    IEnumerator ResetCar()
    {
        yield return new WaitForSecondsRealtime(1f);
        Time.timeScale = 1f;
        OnRespawn?.Invoke();
    }
}
