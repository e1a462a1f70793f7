/*
 * Chooses the mobile steering mode, saves it in PlayerPrefs and highlights its button. Awake reads
 * the saved code and calls the same setter the buttons use. Each setter changes the stored code,
 * all three image colours and the RCC controller type together.
 */
using UnityEngine;
using UnityEngine.UI;
using static Constants;

public class ControlSettings : MonoBehaviour
{
    public Image wheelImage;
    public Image tiltImage;
    public Image buttonsImage;
    public PauseMenuColors colors;

    void Awake()
    {
        // Buttons steering is used when no code is stored. An unknown value, such as 5, also falls
        // to buttons, and the setter then overwrites it with 0.
        int steeringType = PlayerPrefs.GetInt(STEERING_SETTINGS, BUTTONS_STEERING);
        switch (steeringType)
        {
            case BUTTONS_STEERING: SetButtonsSteering(); break;
            case WHEEL_STEERING: SetWheelSteering(); break;
            case TILT_STEERING: SetTiltSteering(); break;
            default: SetButtonsSteering(); break;
        }
    }

    public void SetTiltSteering()
    {
        PlayerPrefs.SetInt(STEERING_SETTINGS, TILT_STEERING);
        buttonsImage.color = colors.InactiveColor;
        tiltImage.color = colors.ActiveColor;
        wheelImage.color = colors.InactiveColor;
        RCC_Settings.Instance.mobileController = RCC_Settings.MobileController.Gyro;
    }

    public void SetButtonsSteering()
    {
        PlayerPrefs.SetInt(STEERING_SETTINGS, BUTTONS_STEERING);
        buttonsImage.color = colors.ActiveColor;
        tiltImage.color = colors.InactiveColor;
        wheelImage.color = colors.InactiveColor;
        RCC_Settings.Instance.mobileController = RCC_Settings.MobileController.TouchScreen;
    }

    public void SetWheelSteering()
    {
        PlayerPrefs.SetInt(STEERING_SETTINGS, WHEEL_STEERING);
        buttonsImage.color = colors.InactiveColor;
        tiltImage.color = colors.InactiveColor;
        wheelImage.color = colors.ActiveColor;
        RCC_Settings.Instance.mobileController = RCC_Settings.MobileController.SteeringWheel;
    }
}
