/*
 * Holds the player car's body colour and ride height and persists them through SaveSystem. Awake
 * gives the renderer its own body material and applies any saved colour. When the player car
 * spawns, the saved ride height is applied to the active vehicle's front and rear suspensions.
 */
using UnityEngine;

public class Car : MonoBehaviour
{
    public float rideHeight;
    public MeshRenderer carMeshRenderer;

    private Material tempBodyMaterial;
    private Material[] materials;

    private void Awake()
    {
        materials = carMeshRenderer.materials;
        // Material index 1 is used as the body. The copied array is assigned back so the renderer
        // uses the new material.
        tempBodyMaterial = new Material(materials[1]);
        materials[1] = tempBodyMaterial;
        carMeshRenderer.materials = materials;

        if (SaveSystem.Instance.GetCarColor() != null)
        {
            tempBodyMaterial.color = SaveSystem.Instance.GetCarColor().Value;
        }

        RCC_CarControllerV3.OnRCCPlayerSpawned += CarSpawned;
    }

    private void OnDestroy()
    {
        RCC_CarControllerV3.OnRCCPlayerSpawned -= CarSpawned;
    }

    private void CarSpawned(RCC_CarControllerV3 car)
    {
        rideHeight = SaveSystem.Instance.GetRideHeight();
        // A height under 0.05 falls back to 0.16. This includes the 0 of a save that has no
        // height.
        if (rideHeight < 0.05f)
        {
            rideHeight = 0.16f;
        }
        SetRideHeight(rideHeight);
    }

    public void SetRideHeight(float height)
    {
        rideHeight = height;
        RCC_Customization.SetFrontSuspensionsDistances(RCC_SceneManager.Instance.activePlayerVehicle, height);
        RCC_Customization.SetRearSuspensionsDistances(RCC_SceneManager.Instance.activePlayerVehicle, height);
    }

    public void SaveCarData()
    {
        SaveSystem.Instance.SaveCarSettings(this);
    }

    public void SetBodyColor(Color color)
    {
        tempBodyMaterial.color = color;
    }

    public Color GetBodyColor()
    {
        return tempBodyMaterial.color;
    }
}
