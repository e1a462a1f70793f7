// Stand-in for the car-controller asset (the RCC_* names): the player car's state, the active
// vehicle, the settings and the spawn; no physics, driving or wheels.
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
    public delegate void PlayerSpawned(RCC_CarControllerV3 car);
    public static event PlayerSpawned OnRCCPlayerSpawned;

    public bool canControl = true;
    public float gasInput;
    public float brakeInput;
    public float frontSuspensionDistance;
    public float rearSuspensionDistance;
    public Rigidbody rigid => GetComponent<Rigidbody>();

    internal void Spawned() => OnRCCPlayerSpawned?.Invoke(this);
}

public class RCC_SceneManager
{
    public static RCC_SceneManager Instance { get; } = new RCC_SceneManager();
    public RCC_CarControllerV3 activePlayerVehicle;
}

public class RCC_Settings
{
    public enum ControllerType
    {
        Keyboard,
        Mobile,
    }

    public enum MobileController
    {
        TouchScreen,
        Gyro,
        SteeringWheel,
    }

    public static RCC_Settings Instance { get; } = new RCC_Settings();
    public ControllerType controllerType;
    public MobileController mobileController;
}

public static class RCC_Customization
{
    public static void SetFrontSuspensionsDistances(RCC_CarControllerV3 car, float distance) => car.frontSuspensionDistance = distance;

    public static void SetRearSuspensionsDistances(RCC_CarControllerV3 car, float distance) => car.rearSuspensionDistance = distance;
}

public static class RCC
{
    /// <summary>
    /// The asset's spawn instantiates a copy of the prefab, while this stub moves and returns the
    /// given car itself and ignores isEngineRunning.
    /// </summary>
    public static RCC_CarControllerV3 SpawnRCC(RCC_CarControllerV3 car, Vector3 position, Quaternion rotation, bool registerAsPlayer, bool isControllable, bool isEngineRunning)
    {
        car.transform.position = position;
        car.transform.rotation = rotation;
        if (registerAsPlayer)
            RCC_SceneManager.Instance.activePlayerVehicle = car;
        car.canControl = isControllable;
        car.Spawned();
        return car;
    }
}
