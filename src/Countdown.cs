/*
 * Shows a 3, 2, 1, GO countdown after a half-second delay at start and after each level restart.
 * OnComplete is raised after 1 ends and before GO is displayed.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class Countdown : MonoBehaviour
{
    public delegate void Complete();
    public static event Complete OnComplete;

    public TextMeshProUGUI countdownTMP;
    public AudioSource countdownSound;

    private void Awake()
    {
        Level.OnRestart += LevelRestart;
    }

    void Start()
    {
        StartCoroutine(StartCountdown());
    }

    private void OnDestroy()
    {
        Level.OnRestart -= LevelRestart;
    }


    IEnumerator StartCountdown()
    {
        yield return new WaitForSeconds(.5f);
        countdownTMP.gameObject.SetActive(true);
        countdownSound.Play();
        yield return StartCoroutine(CountdownCoroutine("3"));
        yield return StartCoroutine(CountdownCoroutine("2"));
        yield return StartCoroutine(CountdownCoroutine("1"));
        OnComplete?.Invoke();
        yield return StartCoroutine(CountdownCoroutine("GO"));
        countdownTMP.gameObject.SetActive(false);
    }

    IEnumerator CountdownCoroutine(string text)
    {
        // Each label shrinks and fades in fixed-timestep steps. With fixedDeltaTime 0.02, about 50
        // steps pass before timer drops below 0. In that time alpha falls to about 0 and font size
        // falls from 300 to about 200.
        float timer = 1f;
        countdownTMP.text = text;
        countdownTMP.fontSize = 300f;
        countdownTMP.alpha = 1;
        while (timer >= 0f)
        {
            timer -= Time.fixedDeltaTime;
            countdownTMP.alpha -= Time.fixedDeltaTime;
            countdownTMP.fontSize -= Time.fixedDeltaTime * 100;
            yield return new WaitForFixedUpdate();
        }
    }

    void LevelRestart()
    {
        StartCoroutine(StartCountdown());
    }
}
