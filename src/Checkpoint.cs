/*
 * Raises a static event with this checkpoint object and the collider whenever a collider tagged as
 * the player enters its trigger box.
 */
using UnityEngine;
using static Constants;

[RequireComponent(typeof(BoxCollider))]
public class Checkpoint : MonoBehaviour
{
    public delegate void CheckpointEnter(GameObject checkpoint, Collider car);
    public static event CheckpointEnter OnCheckpointEnter;

    private void OnTriggerEnter(Collider carCollider)
    {
        if (carCollider.CompareTag(PLAYER_TAG))
        {
            OnCheckpointEnter?.Invoke(gameObject, carCollider);
        }
    }
}
