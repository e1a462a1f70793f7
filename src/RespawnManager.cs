/*
 * Allows three respawns per stock. Each request from a death area or the pause menu spends one,
 * updates the counter text and raises OnRespawn. When none remain, it freezes the car and shows
 * the out-of-respawns panel. From the panel, the player can restart, or watch a rewarded ad that
 * refills the stock to three and respawns at once. Both paths unfreeze the car and hide the panel,
 * and OnUIActive and OnUIInactive mark the panel opening and closing.
 */
using TMPro;
using UnityEngine;

public class RespawnManager : MonoBehaviour
{
    public delegate void Restart();
    public static event Restart OnRestart;

    public delegate void Respawn();
    public static event Respawn OnRespawn;

    public delegate void UIActive();
    public static event UIActive OnUIActive;

    public delegate void UIInactive();
    public static event UIInactive OnUIInactive;

    public TextMeshProUGUI countTMP;
    public GameObject outOfRespawnsUI;

    private int respawnsLeft = 3;

    private void Awake()
    {
        DeathArea.OnRespawn += RespawnCar;
        PauseMenu.OnRespawn += RespawnCar;
    }

    private void OnDestroy()
    {
        DeathArea.OnRespawn -= RespawnCar;
        PauseMenu.OnRespawn -= RespawnCar;
    }

    public void RespawnCar()
    {
        if (respawnsLeft > 0)
        {
            respawnsLeft--;
            countTMP.text = respawnsLeft.ToString();
            OnRespawn?.Invoke();
        }
        else
        {
            RCC_SceneManager.Instance.activePlayerVehicle.rigid.isKinematic = true;
            outOfRespawnsUI.SetActive(true);
            OnUIActive?.Invoke();
        }
    }

    public void Restart_Click()
    {
        OnRestart?.Invoke();
        CloseUI();
    }

    public void MoreRespawns_Click()
    {
        // The refill runs only when the ad finishes. A skipped or unready ad leaves the panel
        // open.
        Ads.Instance.ShowVoluntaryRewardVideo(() =>
        {
            respawnsLeft = 3;
            countTMP.text = respawnsLeft.ToString();
            OnRespawn?.Invoke();
            CloseUI();
        });
    }

    private void CloseUI()
    {
        RCC_SceneManager.Instance.activePlayerVehicle.rigid.isKinematic = false;
        outOfRespawnsUI.SetActive(false);
        OnUIInactive?.Invoke();
    }
}
