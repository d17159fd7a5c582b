using GameEye2D.Focus;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// One per scene: platform counts, level and session times, and winning the level. Must wake
/// before CamState and GameMenu.
/// </summary>
public class SceneData : MonoBehaviour
{
    public static SceneData instance;

    [SerializeField] private GameMenu m_Menu;
    [SerializeField] private CamState m_Camera;
    [SerializeField] private Rigidbody2D m_Player;

    public int remainingPlatforms;
    public int maxPlatforms;
    public float levelTime;                                             //Time.time when this scene loaded.

    // Session values outlive the scene, so they are kept statically.
    private static int m_LastScene = -1;
    private static int m_SessionSecrets;
    private static float m_SessionStartTime = -1f;
    private bool m_CurrentLevel;

    private const float NEXT_LEVEL_TIMER = 3f;
    private float m_NextLevelTime = -1f;

    public int sessionSecrets { get { return m_SessionSecrets; } set { m_SessionSecrets = value; } }
    public float sessionStartTime { get { return m_SessionStartTime; } }

    private void Awake()
    {
        instance = this;
        int buildIndex = SceneManager.GetActiveScene().buildIndex;
        m_CurrentLevel = buildIndex == m_LastScene;
        m_LastScene = buildIndex;
        if (m_SessionStartTime < 0)
        {
            m_SessionStartTime = Time.time;
        }
        levelTime = Time.time;
        maxPlatforms = FindObjectsOfType<PlatformBehavior>().Length;
        remainingPlatforms = maxPlatforms;
    }

    private void Update()
    {
        // After a win the next scene loads on unscaled time; after level 55 that is the credits.
        if (m_NextLevelTime > 0 && Time.unscaledTime > m_NextLevelTime)
        {
            m_NextLevelTime = -1f;
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        }
    }

    /// <summary>
    /// True on a restart or respawn: the same scene as the one loaded before.
    /// </summary>
    public bool IsCurrentLevel()
    {
        return m_CurrentLevel;
    }

    /// <summary>
    /// A static body stops moving, and PlayerMovement stops the jets.
    /// </summary>
    public void DisablePlayer()
    {
        m_Player.bodyType = RigidbodyType2D.Static;
    }

    public void PlatformActivated(Focus2D platform)
    {
        remainingPlatforms--;
        m_Menu.UpdateCollected(maxPlatforms - remainingPlatforms, maxPlatforms);
        m_Camera.RemoveFromViewCheck(platform);
        if (remainingPlatforms == 0)
        {
            Win();
        }
    }

    public void SecretCollected()
    {
        sessionSecrets++;
        m_Menu.SecretActivated();
        // GameData is a struct, so the copy is assigned back before saving.
        SaveLoad.GameData gameData = SaveLoad.instance.gameData;
        gameData.Secrets[SceneManager.GetActiveScene().buildIndex - 1] = true;
        SaveLoad.instance.gameData = gameData;
        SaveLoad.SaveData();
    }

    private void Win()
    {
        m_Menu.Win();
        int level = SceneManager.GetActiveScene().buildIndex;
        SaveLoad.GameData gameData = SaveLoad.instance.gameData;
        gameData.BestTimes[level - 1] = Mathf.Min(gameData.BestTimes[level - 1], Time.time - levelTime);
        gameData.Level = Mathf.Max(gameData.Level, level + 1);
        if (level == SaveLoad.TOTAL_LEVELS)
        {
            gameData.Credits = true;
        }
        SaveLoad.instance.gameData = gameData;
        SaveLoad.SaveData();
        m_NextLevelTime = Time.unscaledTime + NEXT_LEVEL_TIMER;
    }
}
