/*
 * Spawns the player car at the level start and moves it back to a stored point on respawn or
 * restart. It records the latest checkpoint entered and enables control when the countdown
 * completes. On restart it disables control, rewinds the stored point to the start and respawns.
 * All car access goes through the scene manager's active player vehicle.
 */
using System.Collections;
using UnityEngine;

public class CarTransformer : MonoBehaviour
{
    public RCC_CarControllerV3 carPrefab;
    public bool dontSpawnCar;
    public Transform levelStartPosition;

    Transform lastCheckpoint;

    void Awake()
    {
        dontSpawnCar = false;
        RCC_Settings.Instance.controllerType = RCC_Settings.ControllerType.Mobile;

        if (dontSpawnCar)
            return;

        // Handlers are subscribed only after spawning. Respawn reads lastCheckpoint, so it is
        // seeded with the start marker here.
        RCC.SpawnRCC(carPrefab, levelStartPosition.localPosition, levelStartPosition.localRotation, true, false, true);
        lastCheckpoint = levelStartPosition;
        Checkpoint.OnCheckpointEnter += CheckpointEntered;
        Countdown.OnComplete += CountdownCompleted;
        RespawnManager.OnRespawn += Respawn;
        Level.OnRestart += LevelRestart;
    }

    private void OnDestroy()
    {
        Checkpoint.OnCheckpointEnter -= CheckpointEntered;
        Countdown.OnComplete -= CountdownCompleted;
        RespawnManager.OnRespawn -= Respawn;
        Level.OnRestart -= LevelRestart;
    }

    private void CountdownCompleted()
    {
        Car.canControl = true;
    }

    private void LevelRestart()
    {
        Car.canControl = false;
        lastCheckpoint = levelStartPosition;
        Respawn();
    }

    void CheckpointEntered(GameObject checkpoint, Collider carCollider)
    {
        lastCheckpoint = checkpoint.transform;
    }

    void Respawn()
    {
        Car.transform.position = lastCheckpoint.position;
        Car.transform.rotation = lastCheckpoint.rotation;
        StartCoroutine(Reset());
    }

    /// <summary>
    /// Making the body kinematic and zeroing velocities discards momentum from before the teleport.
    /// The brake is held for 0.3 s of real time, which timeScale does not affect, and then physics
    /// takes over again.
    /// </summary>
    IEnumerator Reset()
    {
        Car.rigid.isKinematic = true;
        Car.rigid.velocity = Vector3.zero;
        Car.rigid.angularVelocity = Vector3.zero;
        Car.gasInput = 0;
        Car.brakeInput = 1;
        yield return new WaitForSecondsRealtime(0.3f);
        Car.rigid.isKinematic = false;
    }

    /// <summary>
    /// Looked up on each use, so it follows whichever vehicle is currently the active player.
    /// </summary>
    private RCC_CarControllerV3 Car => RCC_SceneManager.Instance.activePlayerVehicle;
}
