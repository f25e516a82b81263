/*
 * Persists progress and settings. Per-level best time and coin state live as metadata on the
 * PlayerRecordManager group named after the level. The last selected world and level, and the
 * options values, go to PlayerPrefs. The coin helpers return defaults when no record manager
 * exists.
 */
using UnityEngine;
using PlayerRecorder;

public static class Save
{
    /// <summary>
    /// Lower times win, and a level with no stored time reads as positive infinity, so the first
    /// finite time is always kept. Returns true only when the record was replaced: old 42.0 and new
    /// 40.5 stores 40.5, while an equal time is not stored.
    /// </summary>
    public static bool SaveLevelTime(string levelName, float time)
    {
        Group levelGroup = PlayerRecordManager.Instance.GetOrCreateGroup(levelName);
        float oldtime = GetLevelTime(levelName);

        if ( time < oldtime )
        {
            levelGroup.SetMetadata("best-time", time);
            return true;
        }

        return false;
    }

    public static float GetLevelTime(string levelName)
    {
        Group levelGroup = PlayerRecordManager.Instance.GetOrCreateGroup(levelName);
        return levelGroup.GetMetadataFloat("best-time", float.PositiveInfinity);
    }

    public static void SaveLevelCoinCount(string levelName, int count)
    {
        if ( PlayerRecordManager.Instance == null ) return;

        Group levelGroup = PlayerRecordManager.Instance.GetOrCreateGroup(levelName);
        levelGroup.SetMetadata("coin-count", count);
    }

    public static int GetLevelCoinCount(string levelName)
    {
        if ( PlayerRecordManager.Instance == null ) return 0;

        Group levelGroup = PlayerRecordManager.Instance.GetOrCreateGroup(levelName);
        return levelGroup.GetMetadataInteger("coin-count", 0);
    }

    /// <summary>
    /// Each coin is a separate key holding 1, so id 3 writes "coin-3".
    /// </summary>
    public static void SaveLevelCoin(string levelName, int coinID)
    {
        if ( PlayerRecordManager.Instance == null ) return;

        string key = string.Format("coin-{0}", coinID);
        Group levelGroup = PlayerRecordManager.Instance.GetOrCreateGroup(levelName);
        levelGroup.SetMetadata(key, 1);
    }

    public static bool GetLevelCoin(string levelName, int coinID)
    {
        if ( PlayerRecordManager.Instance == null ) return false;

        string key = string.Format("coin-{0}", coinID);
        Group levelGroup = PlayerRecordManager.Instance.GetOrCreateGroup(levelName);
        return levelGroup.GetMetadataInteger(key, 0) == 1;
    }

    /// <summary>
    /// Checks ids 0 to count minus 1, so ids must run contiguously from zero. A count of 0,
    /// including when no record manager exists, gives true.
    /// </summary>
    public static bool HasAllLevelCoin(string levelName)
    {
        int count = GetLevelCoinCount(levelName);

        bool has = true;
        for ( int i = 0; i < count; i++ )
        {
            if ( !GetLevelCoin(levelName, i) ) has = false;
        }
        return has;
    }

    /// <summary>
    /// With a count of 3 and coins 0 and 2 saved, returns 2.
    /// </summary>
    public static int GetLevelCollectedCoinCount(string levelName)
    {
        int count = GetLevelCoinCount(levelName);

        int collected = 0;
        for ( int i = 0; i < count; i++ )
        {
            if ( GetLevelCoin(levelName, i) ) collected += 1;
        }
        return collected;
    }

    public static void SaveLastSelectedLevel(int worldIndex, int levelIndex)
    {
        PlayerPrefs.SetInt("last-selected-world", worldIndex);
        PlayerPrefs.SetInt("last-selected-level", levelIndex);
    }

    /// <summary>
    /// PlayerPrefs.GetInt gives 0 when nothing was saved.
    /// </summary>
    public static int GetLastSelectedWorld()
    {
        return PlayerPrefs.GetInt("last-selected-world");
    }

    public static int GetLastSelectedLevel()
    {
        return PlayerPrefs.GetInt("last-selected-level");
    }

    public static void SaveOptions()
    {
        PlayerPrefs.SetInt("options-resolution-width", Screen.width);
        PlayerPrefs.SetInt("options-resolution-height", Screen.height);
        PlayerPrefs.SetInt("options-quality", QualitySettings.GetQualityLevel());

        PlayerPrefs.SetFloat("options-soundvolume", AudioListener.volume);
        PlayerPrefs.SetFloat("options-musicvolume", Singleton<Music>.Instance.GetComponent<AudioSource>().volume);

        PlayerPrefs.SetInt("options-ai-mode", (int)Singleton<Game>.Instance.CurrentAIMode);
        // Writes the preferences to disk now instead of waiting for the application to quit.
        PlayerPrefs.Save();
    }

    public static void LoadOptions()
    {
        // Only the width key is tested. Its presence stands for the rest, which SaveOptions writes
        // alongside it.
        if ( PlayerPrefs.HasKey("options-resolution-width") )
        {
            int width = PlayerPrefs.GetInt("options-resolution-width");
            int height = PlayerPrefs.GetInt("options-resolution-height");
            Screen.SetResolution(width, height, Screen.fullScreen);

            QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("options-quality"));

            Singleton<Music>.Instance.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("options-musicvolume");
            AudioListener.volume = PlayerPrefs.GetFloat("options-soundvolume");
        }

        if ( PlayerPrefs.HasKey("options-ai-mode") && Singleton<Game>.Instance != null )
        {
            Singleton<Game>.Instance.CurrentAIMode = (Game.AIMode)PlayerPrefs.GetInt("options-ai-mode");
        }
    }

    /// <summary>
    /// Deletes every PlayerPrefs key, options and last selection included, and flushes.
    /// </summary>
    public static void Clear()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
    }
}
