// Stand-in for the PlayerPrefsX helper: bools and int, float and bool arrays stored through
// PlayerPrefs (arrays as comma-separated text). Own code, written from its callers.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class PlayerPrefsX
{
    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public static bool GetBool(string key, bool defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
    }

    public static void SetIntArray(string key, int[] values)
    {
        PlayerPrefs.SetString(key, string.Join(",", values));
    }

    public static void SetFloatArray(string key, float[] values)
    {
        PlayerPrefs.SetString(key, string.Join(",", values.Select(v => v.ToString("R", CultureInfo.InvariantCulture))));
    }

    public static void SetBoolArray(string key, bool[] values)
    {
        SetIntArray(key, values.Select(v => v ? 1 : 0).ToArray());
    }

    /// <summary>The saved array, or size copies of defaultValue for a key never saved.</summary>
    public static int[] GetIntArray(string key, int defaultValue, int size)
    {
        return GetArray(key, defaultValue, size, int.Parse);
    }

    public static float[] GetFloatArray(string key, float defaultValue, int size)
    {
        return GetArray(key, defaultValue, size, s => float.Parse(s, CultureInfo.InvariantCulture));
    }

    public static bool[] GetBoolArray(string key, bool defaultValue, int size)
    {
        return GetIntArray(key, defaultValue ? 1 : 0, size).Select(v => v == 1).ToArray();
    }

    static T[] GetArray<T>(string key, T defaultValue, int size, Func<string, T> parse)
    {
        return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key).Split(',').Select(parse).ToArray() : Enumerable.Repeat(defaultValue, size).ToArray();
    }
}
