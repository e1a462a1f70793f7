/*
 * Persistent singleton that matches the active scene to its LevelSO, records completions through
 * SaveSystem and loads levels by build index. After each scene load, it looks up the level whose
 * sceneIndex equals the active build index. When a level completes, it updates the best time or
 * adds a completed entry, sends an analytics event and writes the save file. Star ratings come
 * from the saved best time in seconds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

public class LevelsController : MonoBehaviour
{
    public static LevelsController Instance { get; private set; }
    public string CurrentLevelName => currentLevel.levelName;
    public LevelSO[] Levels => levels;
    /// <summary>
    /// Compares the scene index with the level count, so it matches when levels sit at build
    /// indexes 1..N. For example, with 5 levels, the one at index 5 is last.
    /// </summary>
    public bool IsLastLevel => currentLevel.sceneIndex == levels.Length;

    public LevelSO[] levels;
    LevelSO currentLevel;

    void Awake()
    {
        if (Instance == null)
        {
            DontDestroyOnLoad(this);
            Instance = this;
            SceneManager.sceneLoaded += SceneLoaded;
            Level.OnCompleted += LevelCompleted;
        }
        else
        {
            Destroy(this);
        }
    }

    private void OnDestroy()
    {
        Level.OnCompleted -= LevelCompleted;
        SceneManager.sceneLoaded -= SceneLoaded;
    }

    void SceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // SingleOrDefault leaves currentLevel null for a scene without a matching asset and throws
        // if two assets share an index.
        currentLevel = levels.Where(l => l.sceneIndex == SceneManager.GetActiveScene().buildIndex).SingleOrDefault();
    }

    void LevelCompleted()
    {
        // A level already in the save can only get a faster time. A first completion is added with
        // this run's time.
        if (SaveSystem.Instance.GetCompletedLevelIds().Contains(currentLevel.levelId))
        {
            SaveSystem.Instance.UpdateBestTimeForLevel(currentLevel.levelId, Timer.elapsedSeconds);
            Analytics.CustomEvent("replayed_level_completed", new Dictionary<string, object>
            {
                {"level_id", currentLevel.levelId }
            });
        }
        else
        {
            SaveSystem.Instance.AddCompletedLevel(currentLevel.levelId, Timer.elapsedSeconds);
            Analytics.CustomEvent("level_completed", new Dictionary<string, object>
            {
                {"level_id", currentLevel.levelId }
            });
        }

        SaveSystem.Instance.SaveSettings();
    }

    public void LoadNextLevel()
    {
        // The next level is the next build index.
        SceneManager.LoadSceneAsync(currentLevel.sceneIndex + 1);
    }

    public void LoadLevel(LevelSO level)
    {
        SceneManager.LoadSceneAsync(level.sceneIndex);
    }

    public int GetStarsForLevel(int levelId)
    {
        var time = SaveSystem.Instance.GetTimeForLevel(levelId);
        return GetStarsForTime(time);
    }

    /// <summary>
    /// 0 means no saved time and gives no stars. Otherwise, up to 120 gives 3, 121 to 150 gives 2,
    /// 151 to 180 gives 1, and more gives 0.
    /// </summary>
    public int GetStarsForTime(int time)
    {      
        if (time == 0)
            return 0;
        
        if (time <= 120)
            return 3;

        if (time > 120 && time <= 150)
            return 2;

        if (time > 150 && time <= 180)
            return 1;

        return 0;
    }
}
