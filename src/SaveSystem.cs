/*
 * Persists player progress and car settings in a binary file under the persistent data path. A
 * single persistent instance loads the file on Awake. It accepts the SaveFileV2 layout or migrates
 * the older SaveFile layout, then makes sure the completed-level list exists. Callers query and
 * change the in-memory SaveFileV2 and call SaveSettings, directly or through SaveCarSettings, to
 * write it back. A level counts as unlocked once it is in the completed list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

[System.Serializable]
public class SaveFileV2
{
    /// <summary>
    /// Null on a fresh SaveFileV2 or when the stored value was null; SetDefaults replaces null with
    /// an empty list.
    /// </summary>
    public IList<LevelData> CompletedLevels { get; set; }
    public float RideHeight { get; set; }
    public SerializableColor BodyColor { get; set; }
}

[System.Serializable]
public class SaveFile
{
    /// <summary>
    /// Older layout, read only during migration; it holds level ids without times.
    /// </summary>
    public List<int> CompletedLevels { get; set; } = new List<int>();
    public float RideHeight { get; set; }
    public SerializableColor BodyColor { get; set; }
}

[System.Serializable]
public class LevelData
{
    /// <summary>
    /// A value of 0 means no recorded time to both the star rating and UpdateBestTimeForLevel.
    /// </summary>
    public int BestTimeInSeconds { get; set; }
    public int LevelId { get; set; }
}

[System.Serializable]
public class SerializableColor
{
    /// <summary>
    /// The colour is stored as four plain floats so the saved object holds only simple fields.
    /// </summary>
    public float R;
    public float G;
    public float B;
    public float A;

    public SerializableColor(Color color)
    {
        R = color.r;
        G = color.g;
        B = color.b;
        A = color.a;
    }

    public Color GetColor()
    {
        return new Color(R, G, B, A);
    }
}

public class SaveSystem : MonoBehaviour
{
    const string SAVE_FILE_NAME = "NetworkStatus.dat";
    /// <summary>
    /// Holds a null level list until LoadSettings runs SetDefaults, so Awake must load before other
    /// members are used.
    /// </summary>
    SaveFileV2 SaveFileData { get; set; } = new SaveFileV2();
    public static SaveSystem Instance { get; private set; }

    private void Awake()
    {
        if (Instance == null)
        {
            DontDestroyOnLoad(this);
            Instance = this;
            LoadSettings();
        }
        else
        {
            Destroy(this);
        }
    }

    public void AddCompletedLevel(int levelId, int time)
    {
        // Does nothing when the level is already present, so an existing time is kept.
        // SingleOrDefault throws if an id appears twice.
        var level = SaveFileData.CompletedLevels.SingleOrDefault(l => l.LevelId == levelId);
        if (level == null)
        {
            SaveFileData.CompletedLevels.Add(new LevelData
            {
                LevelId = levelId,
                BestTimeInSeconds = time,
            });
        }
    }

    public void UpdateBestTimeForLevel(int levelId, int newTime)
    {
        var level = SaveFileData.CompletedLevels.SingleOrDefault(l => l.LevelId == levelId);
        if (level != null)
        {
            // Replaces the entry when the new time is faster or the stored time is 0, as for
            // migrated levels. For example, a stored 140 with a new 130 saves 130, while a new 150
            // keeps 140. The re-added entry moves to the end of the list.
            if (newTime < level.BestTimeInSeconds || level.BestTimeInSeconds == 0)
            {
                SaveFileData.CompletedLevels.Remove(level);
                AddCompletedLevel(levelId, newTime);
            }
        }
    }

    public IList<int> GetCompletedLevelIds()
    {
        if (SaveFileData.CompletedLevels != null)
            return SaveFileData.CompletedLevels.Select(l => l.LevelId).ToList();
        return new List<int>();
    }

    private void LoadSettings()
    {
        if (File.Exists(Application.persistentDataPath + "/" + SAVE_FILE_NAME))
        {
            var bf = new BinaryFormatter();
            using (var file = File.Open(Application.persistentDataPath + "/" + SAVE_FILE_NAME, FileMode.Open))
            {
                try
                {
                    // A file in the old layout deserializes to SaveFile, so this cast fails. The
                    // stream is then rewound and read again as the old type.
                    SaveFileData = (SaveFileV2)bf.Deserialize(file);
                }
                catch (System.InvalidCastException)
                {
                    file.Seek(0, SeekOrigin.Begin);
                    SaveFile oldSaveFile = (SaveFile)bf.Deserialize(file);
                    if (oldSaveFile != null)
                    {
                        MigrateSaveFileV1ToV2(oldSaveFile);
                    }
                }
                catch (System.Runtime.Serialization.SerializationException)
                {
                    // an unreadable save file: the game starts from the defaults
                }
            }
        }
        // Reached whether the file was missing, read, migrated or rejected as unreadable, so later
        // lookups find at least an empty list.
        SetDefaults();
    }

    public float GetRideHeight()
    {
        return SaveFileData.RideHeight;
    }

    public Color? GetCarColor()
    {
        if (SaveFileData.BodyColor != null)
        {
            return SaveFileData.BodyColor.GetColor();
        }

        return null;
    }

    void SetDefaults()
    {
        if (SaveFileData.CompletedLevels == null)
        {
            SaveFileData.CompletedLevels = new List<LevelData>();
        }
    }

    public int GetTimeForLevel(int levelId)
    {
        var level = SaveFileData.CompletedLevels.SingleOrDefault(l => l.LevelId == levelId);

        if (level != null)
        {
            return level.BestTimeInSeconds;
        }
        return 0;
    }

    void MigrateSaveFileV1ToV2(SaveFile oldSaveFile)
    {
        IList<LevelData> completedLevels = new List<LevelData>();

        if (oldSaveFile.CompletedLevels != null)
        {
            // Old entries carry no time, so BestTimeInSeconds stays 0 until that level is
            // completed again.
            completedLevels = oldSaveFile.CompletedLevels.Select(id => new LevelData { LevelId = id }).ToList();
        }

        SaveFileData = new SaveFileV2
        {
            BodyColor = oldSaveFile.BodyColor,
            CompletedLevels = completedLevels,
            RideHeight = oldSaveFile.RideHeight,
        };
    }

    /// <summary>
    /// Unlocked here means the level is in the completed list.
    /// </summary>
    public bool IsLevelUnlocked(int levelId)
    {
        var completedLevel = SaveFileData.CompletedLevels.SingleOrDefault(l => l.LevelId == levelId);
        return completedLevel != null;
    }

    #region Save
    public void SaveSettings()
    {
        BinaryFormatter bf = new BinaryFormatter();
        // Writes the whole in-memory SaveFileV2, so all changes since loading are saved together.
        using (FileStream file = File.Open(Application.persistentDataPath + "/" + SAVE_FILE_NAME, FileMode.OpenOrCreate))
        {
            bf.Serialize(file, SaveFileData);
        }
    }

    public void SaveCarSettings(Car carData)
    {
        // Copies the car's ride height and body colour, then writes the file straight away.
        SaveFileData.RideHeight = carData.rideHeight;
        SaveFileData.BodyColor = new SerializableColor(carData.GetBodyColor());
        SaveSettings();
    }
    #endregion
}
