/*
 * Each Set and Get method checks the key first. On a null or empty key it logs an error and does
 * not touch PlayerPrefs: setters return false, and getters return 0, null or false. HasKey and
 * DeleteKey also skip such keys but log nothing.
 */
using UnityEngine;

/// <summary>
/// A wrapper for player prefs that rejects null or empty keys.
/// </summary>
public static class FENVIBEXPlayerPrefs
{
    private const string kErrorNullKey = "Key cannot be null/empty";
    private const string EDITOR_KEY_PREFIX = "EDITOR_";

    public static bool SetInt(string key, int data)
    {
        if (string.IsNullOrEmpty(key))
        {
            DebugBehaviour.LogError(kErrorNullKey);
            return false;
        }
        PlayerPrefs.SetInt(key, data);
        return true;
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        if (string.IsNullOrEmpty(key))
        {
            DebugBehaviour.LogError(kErrorNullKey);
            return 0;
        }
        // PlayerPrefs returns defaultValue when the key is missing.
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static bool SetString(string key, string data)
    {
        if (string.IsNullOrEmpty(key))
        {
            DebugBehaviour.LogError(kErrorNullKey);
            return false;
        }
        PlayerPrefs.SetString(key, data);
        return true;
    }

    public static string GetString(string key, string defaultValue = null)
    {
        if (string.IsNullOrEmpty(key))
        {
            DebugBehaviour.LogError(kErrorNullKey);
            return null;
        }
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static bool SetBool(string key, bool data)
    {
        if (string.IsNullOrEmpty(key))
        {
            
            DebugBehaviour.LogError(kErrorNullKey);
            return false;
        }
        // Booleans are stored as ints, true as 1 and false as 0, so they share keys with SetInt.
        PlayerPrefs.SetInt(key, data ? 1 : 0);
        return true;
    }

    public static bool GetBool(string key, bool defaultValue = false)
    {
        if (string.IsNullOrEmpty(key))
        {
            DebugBehaviour.LogError(kErrorNullKey);
            return false;
        }
        // Only a stored 1 reads as true, so an int key that SetInt set to 2 reads as false.
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
    }

    public static bool HasKey(string key)
    {
        // A bad key simply reports as absent, and no error is logged.
        if (string.IsNullOrEmpty(key))
            return false;
		return PlayerPrefs.HasKey(key);
    }

    public static void DeleteKey(string key)
    {
        if (string.IsNullOrEmpty(key))
            return;
        PlayerPrefs.DeleteKey(key);
    }
}
