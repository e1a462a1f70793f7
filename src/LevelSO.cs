/*
 * Asset for one level: its id, display name and build scene index.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "level_", menuName = "Custom/Level")]
public class LevelSO : ScriptableObject
{
    public int levelId;
    public string levelName;
    public int sceneIndex;
}
