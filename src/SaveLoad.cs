/*
 * Keeps one persistent instance that loads player settings and progress from JSON files in the
 * persistent data path, repairs or replaces them with defaults, and writes them back through
 * static save methods. The first instance loads both files in Awake and survives scene loads. Any
 * later copy destroys itself. Settings and GameData are structs, so callers receive copies from
 * the properties and must assign the copy back before calling SaveSettings or SaveData.
 */
using UnityEngine;
using System;
using System.IO;
using UnityEngine.SceneManagement;

public class SaveLoad : MonoBehaviour
{
    public const int TOTAL_LEVELS = 55;
    public const int ADDED_SCENES = 2;
    /// <summary>
    /// 55 levels plus 2 non-level scenes gives 57. Other code sums best times over the build's
    /// scene count minus ADDED_SCENES.
    /// </summary>
    public const int TOTAL_SCENES = TOTAL_LEVELS + ADDED_SCENES;
    /// <summary>
    /// An unplayed level counts as 300 s in the combined best time, which GameMenu.TimeToString
    /// shows as "5:00".
    /// </summary>
    private const float DEFAULT_BEST_TIME = 300f;
    private const string LOCAL_DATA_PATH = "/GameData.json"; //Path for saved game data
    private const string SETTINGS_PATH = "/Settings.json"; //Path for saved settings data
    [HideInInspector] public static SaveLoad instance;
    private Settings m_Settings;
    private GameData m_Data;
    private const int TIME_TO_SPEEDRUN = 25, TIME_TO_BEATDEV = 12;
    public Settings settings { get { return m_Settings; } set { m_Settings = value; } }
    public GameData gameData { get { return m_Data; } set { m_Data = value; } }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            // Both Initialize methods return true when nothing usable was loaded, and that result
            // triggers a reset to defaults that is also saved.
            if (InitializeSettings())
            {
                ResetSettings();
            }
            if (InitializeData())
            {
                ResetData();
            }
        }
        else if (instance != this)
        {
            enabled = false;
            Destroy(gameObject);
            return;
        }

        // Reached only by the kept instance, so progress and settings carry across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    private bool InitializeSettings()
    {
        string settingsPath = Application.persistentDataPath + SETTINGS_PATH;
        if (File.Exists(settingsPath))
        {
            string data = File.ReadAllText(settingsPath);
            // Only text that starts with '{' and ends with '}' is parsed. Anything else counts as
            // no saved settings.
            if ((data != null) && data.StartsWith("{") && data.EndsWith("}"))
            {
                Settings settings = JsonUtility.FromJson<Settings>(data);
                bool resave = false;

                // Requires SoundPlayer.instance to exist already when this Awake runs.
                SoundPlayer.instance.SetMusicVolume(settings.MusicVolume);
                SoundPlayer.instance.SetEffectsVolume(settings.EffectsVolume);
                this.settings = settings;
                if (resave)
                {
                    SaveSettings();
                }
                return false;
            }
        }
        return true;
    }

    private bool InitializeData()
    {
        GameData data = ValidateLocalData(Application.persistentDataPath + LOCAL_DATA_PATH);
        // Level 0 can only come from the empty default that ValidateLocalData returns, because
        // loaded data has its Level forced into the range 1 to 58.
        if (data.Level == 0)
        {
            return true;
        }
        else
        {
            this.gameData = data;
            // Saving straight away writes any repaired arrays back to the file.
            SaveData();
            return false;
        }
    }

    private GameData ValidateLocalData(string path)
    {
        if (File.Exists(path))
        {
            string data = File.ReadAllText(path);
            if ((data != null) && data.StartsWith("{") && data.EndsWith("}"))
            {
                GameData gameData = JsonUtility.FromJson<GameData>(data);
                // Any Level outside 1 to TOTAL_SCENES + 1 is reset to 1.
                if (gameData.Level < 1 || gameData.Level > TOTAL_SCENES + 1)
                {
                    gameData.Level = 1;
                }
                if (gameData.Secrets == null)
                {
                    gameData.Secrets = new bool[TOTAL_LEVELS];
                    for (int i = 0; i < TOTAL_LEVELS; i++)
                    {
                        gameData.Secrets[i] = false;
                    }
                }
                else if (gameData.Secrets.Length < TOTAL_LEVELS)
                {
                    bool[] newSecrets = new bool[TOTAL_LEVELS];
                    for (int i = 0; i < gameData.Secrets.Length; i++)
                    {
                        newSecrets[i] = gameData.Secrets[i];
                    }
                    for (int i = gameData.Secrets.Length; i < TOTAL_LEVELS; i++)
                    {
                        newSecrets[i] = false;
                    }
                    gameData.Secrets = newSecrets;
                }
                else if (gameData.Secrets.Length > TOTAL_LEVELS)
                {
                    bool[] newSecrets = new bool[TOTAL_LEVELS];
                    for (int i = 0; i < TOTAL_LEVELS; i++)
                    {
                        newSecrets[i] = gameData.Secrets[i];
                    }
                    gameData.Secrets = newSecrets;
                }

                if (gameData.BestTimes == null)
                {
                    gameData.BestTimes = new float[TOTAL_LEVELS];
                    for (int i = 0; i < TOTAL_LEVELS; i++)
                    {
                        gameData.BestTimes[i] = DEFAULT_BEST_TIME;
                    }
                }
                else if (gameData.BestTimes.Length < TOTAL_LEVELS)
                {
                    float[] newArray = new float[TOTAL_LEVELS];
                    for (int i = 0; i < gameData.BestTimes.Length; i++)
                    {
                        newArray[i] = gameData.BestTimes[i];
                    }
                    for (int i = gameData.BestTimes.Length; i < TOTAL_LEVELS; i++)
                    {
                        newArray[i] = DEFAULT_BEST_TIME;
                    }
                    gameData.BestTimes = newArray;
                }
                else if (gameData.BestTimes.Length > TOTAL_LEVELS)
                {
                    float[] newArray = new float[TOTAL_LEVELS];
                    for (int i = 0; i < TOTAL_LEVELS; i++)
                    {
                        newArray[i] = gameData.BestTimes[i];
                    }
                    gameData.BestTimes = newArray;
                }
                return gameData;
            }
        }
        return new GameData();
    }

    private void ResetData()
    {
        // Fresh progress: level 1 unlocked, no secrets, every best time at 300 s, and the credits
        // flag false.
        GameData gameData = new GameData();
        gameData.Level = 1;
        gameData.Secrets = new bool[TOTAL_LEVELS];
        for (int i = 0; i < TOTAL_LEVELS; i++)
        {
            gameData.Secrets[i] = false;
        }
        gameData.BestTimes = new float[TOTAL_LEVELS];
        for (int i = 0; i < TOTAL_LEVELS; i++)
        {
            gameData.BestTimes[i] = DEFAULT_BEST_TIME;
        }
        gameData.Credits = false;

        this.gameData = gameData;
        SaveData();
    }

    private void ResetSettings()
    {
        // The default settings are 0.4 volume for both channels, with stars on.
        Settings settings = new Settings();
        settings.EffectsVolume = 0.4f;
        settings.MusicVolume = 0.4f;
        settings.Stars = true;
        this.settings = settings;
        SaveSettings();
    }

    public static void SaveSettings()
    {
        // Serializes whatever instance.settings holds at the moment of the call, overwriting the
        // whole file. The instance must already be set.
        File.WriteAllText(Application.persistentDataPath + SETTINGS_PATH, JsonUtility.ToJson(instance.settings));
    }

    public static void SaveData()
    {
        File.WriteAllText(Application.persistentDataPath + LOCAL_DATA_PATH, JsonUtility.ToJson(instance.gameData));
    }

    [Serializable]
    public struct GameData
    {
        /// <summary>
        /// GameMenu.LoadLevel opens any level up to this value, and level 1 always.
        /// </summary>
        public int Level;
        public bool[] Secrets;
        /// <summary>
        /// Indexed by build index minus 1 and measured in seconds.
        /// </summary>
        public float[] BestTimes;
        public bool Credits;
    }

    [Serializable]
    public struct Settings
    {
        public float EffectsVolume, MusicVolume;
        public bool Stars;
    }
}
