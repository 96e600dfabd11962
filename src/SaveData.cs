/*
 * Serializable data classes for a save test: a float, a string and an optional highscore that
 * holds a name.
 */
using UnityEngine;

[System.Serializable]
public class Highscore
{
    public string name;
}

[System.Serializable]
public class SaveData
{
    public float myFloat;
    public string myString;
    public Highscore highscore;
}
