/*
 * Shared values: the player tag checked by triggers, the steering mode codes stored in PlayerPrefs
 * under the steering key, and two store page links.
 */
using UnityEngine;

public class Constants : MonoBehaviour
{
    public const string PLAYER_TAG = "Player";

    public const int BUTTONS_STEERING = 0;
    public const int WHEEL_STEERING = 1;
    public const int TILT_STEERING = 2;

    public const string STEERING_SETTINGS = "STEERING";

    public const string GAME_AD_LINK_1 = "https://play.google.com/store/apps/details?id=com.example.supercarcitydrivingsimulator";

    public const string ANDROID_LINK = "https://play.google.com/store/apps/details?id=com.example.madairstunts";
}
