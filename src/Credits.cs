/*
 * Fills the credits screen with the saved secret count, the session's secret count, the session
 * time and the sum of all best times, then runs a timed end sequence on unscaled time. Update
 * first freezes time, then resumes play for the camera, then locks the player, and finally opens
 * the GameMenu on the same object and disables itself. The three timers chain by adding each delay
 * onto m_Timer, so each stage starts at a fixed offset from the first frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Credits : MonoBehaviour
{
    [SerializeField] private PlayerInput m_Input;
    [SerializeField] private Rigidbody2D m_Player;
    private GameMenu m_Menu;
    private const float TIMER = 3.0f, CAMERA_TIMER = 7.0f;
    private bool m_Started, m_DisablePlayer;
    /// <summary>
    /// Starts as a plain delay and becomes an absolute unscaled-time deadline once the first frame
    /// adds the current time.
    /// </summary>
    private float m_Timer = TIMER;

    [SerializeField] private Text m_Secrets;
    [SerializeField] private Text m_AllBest;
    [SerializeField] private Text m_SessionText;
    [SerializeField] private Text m_SessionSecrets;
    private const string SECRETS = "Secrets Collected: ";
    private const string SESSION_SECRETS = "Secrets Collected This Session: ";
    private const string SESSION = "Session Time: ";
    private const string COMBINED_BEST = "Combined Best Times: ";
    private const string DIVIDE = " / ";
    private bool m_FirstFrame = true;

	private void Start ()
    {
        // Gives access to the shared time formatting and to EnterMenu, which the last stage of
        // Update calls.
        m_Menu = GetComponent<GameMenu>();
        SaveLoad.GameData gameData = SaveLoad.instance.gameData;
        int totalSecrets = 0;
        for (int i = 0; i < gameData.Secrets.Length; i++)
        {
            if (gameData.Secrets[i])
            {
                totalSecrets++;
            }
        }

        // The denominator is the array length. With 55 entries and 12 set, this reads "Secrets
        // Collected: 12 / 55".
        m_Secrets.text = SECRETS + totalSecrets + DIVIDE + gameData.Secrets.Length;

        m_SessionSecrets.text = SESSION_SECRETS + SceneData.instance.sessionSecrets + DIVIDE + gameData.Secrets.Length;

        m_SessionText.text = SESSION + m_Menu.TimeToString(Time.time - SceneData.instance.sessionStartTime);

        float[] bestTimes = gameData.BestTimes;
        float combinedBestTime = 0;
        // Skips the two non-level scenes; bestTimes must have at least sceneCountInBuildSettings -
        // ADDED_SCENES entries or this throws.
        for (int i = 0; i < SceneManager.sceneCountInBuildSettings - SaveLoad.ADDED_SCENES; i++)
        {
            combinedBestTime += bestTimes[i];
        }

        m_AllBest.text = COMBINED_BEST + m_Menu.TimeToString(combinedBestTime);

        // Both session lines are filled in but start hidden.
        m_SessionSecrets.enabled = false;
        m_SessionText.enabled = false;
        m_Menu.enabled = true;
	}
	
	private void Update ()
    {
        if (m_FirstFrame)
        {
            Time.timeScale = 0;
            // Unscaled time keeps advancing while timeScale is 0. Worked example: the first frame
            // at 10 s sets the deadline to 13 s, the camera stage moves it to 20 s, the player
            // lock moves it to 23 s, and the menu opens after that.
            m_Timer += Time.unscaledTime;
            m_FirstFrame = false;
        }
        else if (Time.unscaledTime > m_Timer)
        {
            if (!m_Started)
            {
                m_Timer += CAMERA_TIMER;
                m_Started = true;
                Time.timeScale = 1;
            }
            else if (!m_DisablePlayer)
            {
                m_Timer += TIMER;
                m_DisablePlayer = true;
                m_Input.splash = false;
                m_Input.disableInput = true;
                // A static body stops all physics motion while time keeps running.
                m_Player.bodyType = RigidbodyType2D.Static;
            }
            else
            {
                m_Menu.EnterMenu();
                // Disabling stops the sequence so that EnterMenu runs only once.
                enabled = false;
            }
        }
	}
}
