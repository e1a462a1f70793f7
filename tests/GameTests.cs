/*
 * Exercises the game through the stub engine as xunit facts. The static constructor registers the
 * scenes once. StartGame destroys the kept singletons, clears their Instance properties, resets
 * timeScale and loads the menu with a new or given save folder; PlayLevel1 then adds one frame so
 * that the queued level 1 is built. The facts advance time with Time.Run, fire triggers with
 * Scenes.Enter and call click handlers directly, then assert on what the game's objects show,
 * print or save. Printed swaps the console writer so that Debug.Log, analytics and ad lines can be
 * checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;
using static Constants;
using Object = UnityEngine.Object;

// The game's singletons and static events live for the whole process, as in a game's run:
// the tests of this one class run one at a time, each game with a save folder of its own.
public class GameTests
{
    /// <summary>
    /// Matches the start point that BuildLevel gives each level; farAway is far from both the start
    /// and the checkpoint, so a respawn visibly moves the car.
    /// </summary>
    static readonly Vector3 levelStart = new Vector3(0, 1, 0);
    static readonly Vector3 farAway = new Vector3(0, -20, 500);

    /// <summary>
    /// Runs once per process; registering again would append the scenes a second time, under build
    /// indices 3 and 4.
    /// </summary>
    static GameTests()
    {
        Scenes.Register();
    }

    static RCC_CarControllerV3 PlayerCar => RCC_SceneManager.Instance.activePlayerVehicle;
    static LevelsController Levels => LevelsController.Instance;
    static SaveSystem Save => SaveSystem.Instance;
    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    // A new start of the game: the kept singletons cleared, the menu loaded with the given save folder.
    static string StartGame(string folder = null)
    {
        // Kept objects outlive the stub's scene loads, so each singleton's object is destroyed,
        // with its OnDestroy running at once, and its static Instance is set back to null;
        // SetValue throws if the property has no setter.
        foreach (var type in new[] { typeof(SaveSystem), typeof(LevelsController), typeof(Ads) })
        {
            var instance = type.GetProperty("Instance");
            if (instance.GetValue(null) is MonoBehaviour kept)
                Object.Destroy(kept.gameObject);
            instance.SetValue(null, null);
        }
        // A fact may end paused or in slow motion, such as the death-area one at 0.2.
        Time.timeScale = 1f;
        // A new temp folder is made only when none is given; the folder is returned so that a
        // later StartGame can reopen the same save.
        Application.persistentDataPath = folder ??= Directory.CreateTempSubdirectory().FullName;
        SceneManager.LoadScene("Menu");
        return folder;
    }

    static string PlayLevel1(string folder = null)
    {
        folder = StartGame(folder);
        Levels.LoadLevel(Levels.Levels[0]);
        // One frame, so the level scene queued with LoadSceneAsync is built and its objects get
        // Start.
        Time.Run(Time.fixedDeltaTime);
        return folder;
    }

    static void RunCountdown()
    {
        // 250 frames; the countdown's 3, 2, 1 and GO all fit in this span, as
        // RaceStartsAfterTheCountdown shows.
        Time.Run(5f);
    }

    static string Printed(Action action)
    {
        var printed = new StringWriter();
        var console = Console.Out;
        Console.SetOut(printed);
        try
        {
            action();
        }
        finally
        {
            // Restored in finally, so an action that throws does not leave the capture in place
            // for later facts.
            Console.SetOut(console);
        }
        return printed.ToString();
    }

    static RespawnManager RunOutOfRespawns()
    {
        var respawns = Find<RespawnManager>();
        // Respawns start at three: three clicks leave "0" with the panel still hidden, and only
        // the fourth shows it and freezes the car.
        for (int respawn = 0; respawn < 3; respawn++)
            Find<PauseMenu>().Respawn_Click();
        Assert.Equal("0", respawns.countTMP.text);
        Assert.False(respawns.outOfRespawnsUI.activeSelf);
        Find<PauseMenu>().Respawn_Click();
        Assert.True(respawns.outOfRespawnsUI.activeSelf);
        Assert.True(PlayerCar.rigid.isKinematic);
        return respawns;
    }

    [Fact]
    public void SaveAndLoad()
    {
        var folder = StartGame();
        Save.AddCompletedLevel(2, 140);
        Save.SaveSettings();
        StartGame(folder);
        Assert.Equal(new[] { 2 }, Save.GetCompletedLevelIds());
        Assert.Equal(140, Save.GetTimeForLevel(2));

        var path = Path.Combine(folder, "NetworkStatus.dat");
        // Keeps only the first 60 bytes of the save; the game is expected to start anyway, with
        // level 2 locked.
        File.WriteAllBytes(path, File.ReadAllBytes(path)[..60]);
        StartGame(folder);
        Assert.False(Save.IsLevelUnlocked(2));
    }

    [Fact]
    public void OlderSaveIsMigratedAndReplaysKeepTheBetterTime()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        using (var file = File.Create(Path.Combine(folder, "NetworkStatus.dat")))
            new BinaryFormatter().Serialize(file, new SaveFile { CompletedLevels = { 1 }, RideHeight = 0.2f });
        StartGame(folder);
        Assert.True(Save.IsLevelUnlocked(1));
        Assert.Equal(0, Save.GetTimeForLevel(1));
        Assert.Equal(0.2f, Save.GetRideHeight());

        var kept = new List<int>();
        // Each time is one more than the seconds run, since the timer starts inside RunCountdown.
        // So 6 s records 7; 9 s gives 10, which is worse than 7, so 7 stays; and 3 s gives 4,
        // which replaces it.
        foreach (var seconds in new[] { 6f, 9f, 3f })
        {
            PlayLevel1(folder);
            RunCountdown();
            Time.Run(seconds);
            // Level 1 is already completed in the migrated save, so the replay event is the one
            // expected.
            Assert.Contains("replayed_level_completed level_id=1", Printed(() => Scenes.Enter<Level>(PlayerCar)));
            kept.Add(Save.GetTimeForLevel(1));
        }
        Assert.Equal(new[] { 7, 7, 4 }, kept);
    }

    [Fact]
    public void CompletingALevelRecordsItsTimeAndSaves()
    {
        var folder = PlayLevel1();
        RunCountdown();
        Time.Run(10f);
        Assert.Contains("Analytics: level_completed level_id=1", Printed(() => Scenes.Enter<Level>(PlayerCar)));
        Assert.Equal(11, Timer.elapsedSeconds);
        // Starting again from the same folder proves that the time was written to disk, not only
        // kept in memory.
        StartGame(folder);
        Assert.Equal(11, Save.GetTimeForLevel(1));
    }

    [Fact]
    public void LevelsLoadTheirScenes()
    {
        PlayLevel1();
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal("Level 1", Levels.CurrentLevelName);
        Assert.False(Levels.IsLastLevel);
        Levels.LoadNextLevel();
        Time.Run(Time.fixedDeltaTime);
        Assert.Equal("Level2", SceneManager.GetActiveScene().name);
        Assert.Equal("Level 2", Levels.CurrentLevelName);
        Assert.True(Levels.IsLastLevel);
    }

    [Fact]
    public void ProgressComesFromTheSave()
    {
        StartGame();
        Save.AddCompletedLevel(1, 130);
        Assert.Equal(new[] { 1 }, Save.GetCompletedLevelIds());
        Assert.True(Save.IsLevelUnlocked(1));
        Assert.False(Save.IsLevelUnlocked(2));
        Assert.Equal(0, Save.GetTimeForLevel(2));
        // 130 s falls in the 121 to 150 band, which gives two stars.
        Assert.Equal(2, Levels.GetStarsForLevel(1));
        Assert.Equal(0, Levels.GetStarsForLevel(2));
    }

    [Fact]
    public void StarsHaveTheirEdges()
    {
        StartGame();
        // The boundaries checked: 0 gives none, 1 to 120 give three, 121 to 150 give two, 151 to
        // 180 give one, and from 181 there are none.
        var stars = new[] { 0, 1, 120, 121, 150, 151, 180, 181 }.Select(Levels.GetStarsForTime);
        Assert.Equal(new[] { 0, 3, 3, 2, 2, 1, 1, 0 }, stars);
    }

    [Fact]
    public void RaceStartsAfterTheCountdown()
    {
        PlayLevel1();
        Assert.Equal(levelStart, PlayerCar.transform.position);
        Assert.False(PlayerCar.canControl);
        var countdown = Find<Countdown>();
        var texts = new List<string>();
        // 250 frames of 0.02 s make 5 s; each text is recorded when it first differs from the last
        // one.
        for (int frame = 0; frame < 250; frame++)
        {
            Time.Run(Time.fixedDeltaTime);
            if (texts.LastOrDefault() != countdown.countdownTMP.text)
                texts.Add(countdown.countdownTMP.text);
        }
        Assert.Equal(new[] { "3", "2", "1", "GO" }, texts);
        Assert.True(countdown.countdownSound.isPlaying);
        Assert.True(PlayerCar.canControl);
        Time.Run(2f);
        // 2 s of racing give 3 because the timer started before the 250 frames ended.
        Assert.Equal(3, Timer.elapsedSeconds);
    }

    [Fact]
    public void DeathAreaRespawnsTheCarAtTheLastCheckpoint()
    {
        PlayLevel1();
        RunCountdown();
        Scenes.Enter<Checkpoint>(PlayerCar);
        PlayerCar.transform.position = farAway;
        // A nonzero velocity, so that the respawn's reset to zero can be seen.
        PlayerCar.rigid.velocity = new Vector3(0, -9, 20);
        Scenes.Enter<DeathArea>(PlayerCar);
        Assert.Equal(0.2f, Time.timeScale);
        // Time.Run counts real seconds: this is 50 frames, and while timeScale is 0.2 each frame
        // adds only 0.004 s of game time.
        Time.Run(1f);
        Assert.Equal(1f, Time.timeScale);
        var respawns = Find<RespawnManager>();
        Assert.Equal("2", respawns.countTMP.text);
        Assert.Equal(Find<Checkpoint>().transform.position, PlayerCar.transform.position);
        Assert.Equal(Vector3.zero, PlayerCar.rigid.velocity);
        Assert.Equal(1f, PlayerCar.brakeInput);
        Assert.True(PlayerCar.rigid.isKinematic);
        // The car stays kinematic for a moment after the respawn and is released 0.3 s later.
        Time.Run(0.3f);
        Assert.False(PlayerCar.rigid.isKinematic);
        Find<PauseMenu>().Respawn_Click();
        Assert.Equal("1", respawns.countTMP.text);
    }

    [Fact]
    public void RestartAfterRunningOutOfRespawns()
    {
        PlayLevel1();
        RunCountdown();
        // Two seconds of racing, so that Restart's reset of the timer to 0 can be seen.
        Time.Run(2f);
        Scenes.Enter<Checkpoint>(PlayerCar);
        var respawns = RunOutOfRespawns();
        respawns.Restart_Click();
        Assert.False(respawns.outOfRespawnsUI.activeSelf);
        Assert.Equal(levelStart, PlayerCar.transform.position);
        Assert.False(PlayerCar.canControl);
        Assert.Equal(0, Timer.elapsedSeconds);
        RunCountdown();
        Assert.True(PlayerCar.canControl);
    }

    [Fact]
    public void MoreRespawnsOnlyForAWatchedAd()
    {
        PlayLevel1();
        RunCountdown();
        Scenes.Enter<Checkpoint>(PlayerCar);
        var respawns = RunOutOfRespawns();
        PlayerCar.transform.position = farAway;
        // A skipped ad must grant nothing; result is static, so it is put back to Finished right
        // away for the clicks and facts that follow.
        Advertisement.result = ShowResult.Skipped;
        respawns.MoreRespawns_Click();
        Advertisement.result = ShowResult.Finished;
        Assert.True(respawns.outOfRespawnsUI.activeSelf);
        respawns.MoreRespawns_Click();
        Assert.False(respawns.outOfRespawnsUI.activeSelf);
        Assert.Equal("3", respawns.countTMP.text);
        Assert.Equal(Find<Checkpoint>().transform.position, PlayerCar.transform.position);
    }

    [Fact]
    public void CarSettingsAreSavedAndAppliedAtTheNextStart()
    {
        var folder = PlayLevel1();
        Assert.Equal(0.16f, PlayerCar.frontSuspensionDistance);
        var car = Find<Car>();
        car.SetBodyColor(new Color(1, 0, 0));
        car.SetRideHeight(0.3f);
        car.SaveCarData();
        PlayLevel1(folder);
        // materials[1] is the Body material that BuildLevel gives the car.
        Assert.Equal(new Color(1, 0, 0), Find<Car>().carMeshRenderer.materials[1].color);
        Assert.Equal(0.3f, PlayerCar.frontSuspensionDistance);
        Assert.Equal(0.3f, PlayerCar.rearSuspensionDistance);
    }

    [Fact]
    public void SteeringChoiceIsStoredAndApplied()
    {
        // PlayerPrefs live in memory for the whole process, so the choice is set before the level
        // is built.
        PlayerPrefs.SetInt(STEERING_SETTINGS, WHEEL_STEERING);
        PlayLevel1();
        var controls = Find<ControlSettings>();
        Color on = controls.colors.ActiveColor, off = controls.colors.InactiveColor;
        Color[] Shown() => new[] { controls.buttonsImage.color, controls.wheelImage.color, controls.tiltImage.color };
        Assert.Equal(RCC_Settings.MobileController.SteeringWheel, RCC_Settings.Instance.mobileController);
        Assert.Equal(new[] { off, on, off }, Shown());
        controls.SetTiltSteering();
        Assert.Equal(TILT_STEERING, PlayerPrefs.GetInt(STEERING_SETTINGS, -1));
        Assert.Equal(RCC_Settings.MobileController.Gyro, RCC_Settings.Instance.mobileController);
        Assert.Equal(new[] { off, off, on }, Shown());

        // 7 names no steering mode; the game is expected to fall back to buttons and store that
        // choice.
        PlayerPrefs.SetInt(STEERING_SETTINGS, 7);
        PlayLevel1();
        controls = Find<ControlSettings>();
        Assert.Equal(BUTTONS_STEERING, PlayerPrefs.GetInt(STEERING_SETTINGS, -1));
        Assert.Equal(RCC_Settings.MobileController.TouchScreen, RCC_Settings.Instance.mobileController);
        Assert.Equal(new[] { on, off, off }, Shown());
    }

    [Fact]
    public void VoluntaryAdsShowAtOnceAndPauseTheGame()
    {
        StartGame();
        Assert.Contains("Ad shown: video", Printed(Ads.Instance.ShowVoluntaryVideo));
        // The game is paused while the ad shows and runs again after one frame.
        Assert.Equal(0f, Time.timeScale);
        Time.Run(Time.fixedDeltaTime);
        Assert.Equal(1f, Time.timeScale);
        var rewards = 0;
        Assert.Contains("Ad shown: rewardedVideo", Printed(() => Ads.Instance.ShowVoluntaryRewardVideo(() => rewards++)));
        Assert.Equal(1, rewards);
    }

    [Fact]
    public void InvoluntaryAdsWaitSixtySeconds()
    {
        StartGame();
        string Show() => Printed(Ads.Instance.ShowInvoluntaryVideo);
        Assert.Contains("Ad shown", Show());
        // 59 s after the first ad, another one is held back; at 61 s it shows.
        Time.Run(59f);
        Assert.DoesNotContain("Ad shown", Show());
        Time.Run(2f);
        Assert.Contains("Ad shown", Show());
    }

    // The button's rect spans 0..2 by 0..1 on the screen, whatever its pivot.
    static AlphaButtonClickMask ClickMask(Texture2D texture, float pivot = 1f)
    {
        // The Image goes on first, because outside a scene build AddComponent wakes the mask at
        // once.
        var image = new GameObject("Button").AddComponent<Image>();
        image.sprite = Sprite.Create(texture, new Rect(0, 0, 2, 1), new Vector2(0.5f, 0.5f));
        // With pivot 1 the rect spans -2..0 by -1..0 and the position is (2,1); with pivot 0.5 it
        // spans -1..1 by -0.5..0.5 and the position is (1,0.5). Either way, screen points x 0..2
        // and y 0..1 land inside it once the position is subtracted.
        image.rectTransform.rect = new Rect(-2 * pivot, -pivot, 2, 1);
        image.rectTransform.position = new Vector3(2 * pivot, pivot, 0);
        return image.gameObject.AddComponent<AlphaButtonClickMask>();
    }

    [Fact]
    public void ClickCountsOnlyOnOpaquePixels()
    {
        var texture = new Texture2D(2, 1);
        // Only the left pixel is opaque; the right one keeps the array's default color with alpha
        // 0, so x 0.5 hits and x 1.5 misses.
        texture.SetPixel(0, 0, new Color(1, 1, 1, 1));
        foreach (var pivot in new[] { 1f, 0.5f })
        {
            var mask = ClickMask(texture, pivot);
            Assert.DoesNotContain("Error", Printed(() => Time.Run(Time.fixedDeltaTime)));
            Assert.True(mask.IsRaycastLocationValid(new Vector2(0.5f, 0.5f), null));
            Assert.False(mask.IsRaycastLocationValid(new Vector2(1.5f, 0.5f), null));
        }
    }

    [Fact]
    public void UnreadableOrMissingTexturesAreReportedAtStart()
    {
        var texture = new Texture2D(2, 1);
        texture.Apply(false, true);
        ClickMask(texture);
        ClickMask(null);
        var errors = Printed(() => Time.Run(Time.fixedDeltaTime)).Split('\n');
        Assert.Single(errors, line => line.Contains("not readable"));
        Assert.Equal(2, errors.Count(line => line.Contains("This script need")));
    }

    [Fact]
    public void EventSystemIsCreatedOnlyWhenMissing()
    {
        PlayLevel1();
        // An EventSystem already exists when this checker wakes, so no input module is expected.
        new GameObject("EventSystem").AddComponent<EventSystem>();
        new GameObject("EventSystemChecker").AddComponent<EventSystemChecker>();
        Assert.Null(Find<StandaloneInputModule>());
        // The menu load destroys that EventSystem, so the menu's checker must create one together
        // with its module.
        StartGame();
        Assert.True(Find<StandaloneInputModule>().forceModuleActive);
    }

    [Fact]
    public void ResetButtonReloadsTheScene()
    {
        PlayLevel1();
        RunCountdown();
        var countdown = Find<Countdown>();
        // The stub presses the button for the next frame, which the Time.Run below runs.
        CrossPlatformInputManager.SetButtonDown("ResetObject");
        Time.Run(Time.fixedDeltaTime);
        // Reads false because the reload destroyed it, and the bool test sees destroyed objects.
        Assert.False(countdown);
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
        Assert.False(PlayerCar.canControl);
    }
}
