/*
 * Holds the colors for the active option and for the inactive ones.
 */
using UnityEngine;

[System.Serializable]
public class PauseMenuColors
{
    public Color ActiveColor;
    public Color InactiveColor;
}
