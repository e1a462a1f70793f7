/*
 * Counts race time. Countdown.OnComplete starts it, Level.OnCompleted stops it and Level.OnRestart
 * resets it to zero. While running, each Update adds deltaTime and publishes the whole seconds in
 * the static elapsedSeconds, which Awake also clears.
 */
using UnityEngine;

public class Timer : MonoBehaviour
{
    public static int elapsedSeconds;

    float elapsedTime;
    bool running;

    private void Awake()
    {
        elapsedSeconds = 0;
        Countdown.OnComplete += CountdownCompleted;
        Level.OnCompleted += LevelCompleted;
        Level.OnRestart += LevelRestart;
    }

    private void OnDestroy()
    {
        Countdown.OnComplete -= CountdownCompleted;
        Level.OnCompleted -= LevelCompleted;
        Level.OnRestart -= LevelRestart;
    }

    void Update()
    {
        if (running)
        {
            elapsedTime += Time.deltaTime;
            // The cast truncates, so 10.98 s gives 10.
            elapsedSeconds = (int)elapsedTime;
        }
    }

    void CountdownCompleted()
    {
        running = true;
    }

    void LevelCompleted()
    {
        running = false;
    }

    void LevelRestart()
    {
        running = false;
        elapsedTime = 0;
        elapsedSeconds = 0;
    }
}
