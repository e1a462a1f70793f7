/*
 * Keeps one persistent ad manager across scene loads. The first instance initializes the Unity Ads
 * service and starts a per-second counter, while a later copy destroys its own component.
 * Voluntary calls show an ad whenever the placement is ready. Involuntary calls show one only
 * while canShowAd is set, then clear it and zero the counter, so the coroutine allows the next one
 * after adFrequencyInSeconds. ShowAd runs an optional callback only for a finished ad, and pauses
 * game time while the ad shows.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

public class Ads : MonoBehaviour
{
    const string VIDEO_AD_ID = "video";
    const string REWARDED_VIDEO_AD_ID = "rewardedVideo";
    const string ANDROID_STORE_ID = "YOUR_UNITY_ADS_GAME_ID";
    /// <summary>
    /// Minimum gap between involuntary ads; with 60, an ad shown when the counter is zeroed allows
    /// the next once the counter reaches 60.
    /// </summary>
    int adFrequencyInSeconds = 60;
    bool canShowAd = true;
    int secondsPassed;

    public static Ads Instance { get; private set; }

    void Awake()
    {
        if (Instance == null)
        {
            DontDestroyOnLoad(this);
            Instance = this;
            Advertisement.Initialize(ANDROID_STORE_ID);
            StartCoroutine(CountTime());
        }
        else
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Waits in real time, so the gap keeps counting while timeScale is 0 during an ad.
    /// </summary>
    IEnumerator CountTime()
    {
        while (true)
        {
            if (secondsPassed >= adFrequencyInSeconds && !canShowAd)
            {
                canShowAd = true;
            }
            secondsPassed++;

            yield return new WaitForSecondsRealtime(1f);
        }
    }

    public void ShowVoluntaryRewardVideo(Action callback)
    {
        ShowAd(REWARDED_VIDEO_AD_ID, callback);
    }

    public void ShowVoluntaryVideo()
    {
        ShowAd(VIDEO_AD_ID);
    }

    public void ShowInvoluntaryVideo()
    {
        if (canShowAd)
        {
            ShowAd(VIDEO_AD_ID);
            // The gate is closed and the counter zeroed whether or not ShowAd found the placement
            // ready.
            ResetCounter();
        }
    }

    public void ShowInvoluntatyRewardVideo(Action callback)
    {
        if (canShowAd)
        {
            ShowAd(REWARDED_VIDEO_AD_ID, callback);
            ResetCounter();
        }
    }

    private void ResetCounter()
    {
        canShowAd = false;
        secondsPassed = 0;
    }

    private void ShowAd(string adId, Action callback = null)
    {
        var options = new ShowOptions();
        if (callback != null)
        {
            options.resultCallback = res =>
            {
                if (res == ShowResult.Finished)
                {
                    Debug.Log("Ad watched. Rewarding player");
                    callback.Invoke();
                }
            };
        }

        // When the placement is not ready, nothing is shown and the callback never runs.
        if (Advertisement.IsReady(adId))
        {
            StartCoroutine(WaitForAd());
            Advertisement.Show(adId, options);
        }
    }

    IEnumerator WaitForAd()
    {
        // Restores the scale that was in effect before the ad, not a fixed 1. The coroutine starts
        // before Show, so the one-frame yield puts the first isShowing check after Show has been
        // called.
        float currentTimeScale = Time.timeScale;
        Time.timeScale = 0f;
        yield return null;

        while (Advertisement.isShowing)
            yield return null;

        Time.timeScale = currentTimeScale;
    }
}
