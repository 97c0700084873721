/*
 * Guards Unity PlayerPrefs calls against null or empty keys. For such a key, setters and getters
 * log an error through DebugBehaviour.LogError and return false, 0, null or false without touching
 * PlayerPrefs. HasKey returns false and DeleteKey does nothing, neither logging.
 */
using UnityEngine;

public static class FENVIBEXPlayerPrefs 
{
    private const string kErrorNullKey = "Key cannot be null/empty";
    private const string EDITOR_KEY_PREFIX = "EDITOR_";

    public static bool SetInt(string key, int data)
    {
        if(string.IsNullOrEmpty(key))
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

        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static bool SetString(string key, string data)
    {
        if(string.IsNullOrEmpty(key))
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

        // With no stored value, PlayerPrefs returns defaultValue, which is null unless the caller
        // passes one.
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static bool SetBool(string key, bool data)
    {
		if(string.IsNullOrEmpty(key))
		{
			DebugBehaviour.LogError(kErrorNullKey);
			return false;
		}

		// Bools are stored as ints, true as 1 and false as 0.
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

        // Only a stored 1 reads as true; any other int under the key, such as 2 or -1, reads as
        // false.
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
    }

    public static bool HasKey(string key)
    {
        if( string.IsNullOrEmpty( key ) )
        {
            return false;
        }

        return PlayerPrefs.HasKey(key);
    }

    public static void DeleteKey(string key)
    {
        if(string.IsNullOrEmpty(key))
        {
            return;
        }
        
        PlayerPrefs.DeleteKey(key);
    }
}
