/*
 * Runs the menu and HUD for three kinds of scene, picked by the splash and credits flags: the
 * title splash, the credits, and ordinary levels. Awake reads the saved settings and progress to
 * set up level buttons, sliders, the star toggle, best-time texts and the pie-chart materials.
 * Update polls PlayerInput flags to pause, back out of menus, restart or zoom the camera. Setting
 * changes go into a local copy, m_MenuSettings, which Save writes back. Pause and ExitMenu form a
 * pair: one freezes time, lowers the volume and shows the canvas and HUD, and the other undoes
 * each of these steps.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GameMenu : MonoBehaviour
{
    [SerializeField] private Canvas m_Canvas;
    [SerializeField] private EventSystem m_EventSystem;
    /// <summary>
    /// Sub-panels of the menu canvas. ExitMenu always returns them to the state where only m_Paused
    /// is shown.
    /// </summary>
    [SerializeField] private GameObject m_ResumeButton, m_Paused, m_SettingsMenu, m_LevelSelectMenu, m_RotationSensitivityObject;
    [SerializeField] private Button m_BackButton;
    [SerializeField] private Button[] m_LevelButtons;
    [SerializeField] private Toggle m_FullScreen, m_Stars, m_SpeedRun;
    [SerializeField] private Slider m_EffectsVolume, m_MusicVolume;
    [SerializeField] private Toggle m_ManualRotation;
    [SerializeField] private Slider m_RotationSensitivity;
    /// <summary>
    /// Settings is a struct, so this holds a copy. Edits made through the Set/Toggle methods reach
    /// SaveLoad only when Save assigns the copy back.
    /// </summary>
    private SaveLoad.Settings m_MenuSettings;
    [SerializeField] private StandaloneInputModule m_InputModule;

    [SerializeField] private GameObject m_Pie;
    private Material m_PieChart, m_PieGlow;
    private readonly Color m_PieSecretColor = new Color(1, -1, -1, 1);
    private readonly Color m_PieColor = new Color(.35f, .35f, .35f, 1);
    private const string BLOCKS_STRING = "_Blocks", COLOR_STRING = "_Color", GLOW_STRING = "_GlowAlpha";
    private const float PIE_GLOW_ALPHA = .45f, MENU_VOLUME = .4f;
    /// <summary>
    /// Throttles the time texts to at most one refresh every 0.05 s of game time.
    /// </summary>
    private const float TIME_TO_UPDATE = .05f;
    /// <summary>
    /// Starting below zero makes the first UpdateTime call always refresh the texts.
    /// </summary>
    private float m_NextTimeUpdate = -1;

    [SerializeField] private Text m_TimeText, m_BestText, m_SessionText, m_TotalText, m_Remaining;
    [SerializeField] private Dropdown m_ResDropDown;
    [SerializeField] private ColorBlock m_SecretColor;
    private List<Resolution> m_Resolutions;
    #region time string
    private const int SECONDS_PER_MINUTE = 60, TEN_SECONDS = 10, HUNDRED_SECOND = 100;
    private const char CHAR_COLON = ':', CHAR_ZERO = '0';
    private const string STRING_S = "s", STRING_X = " x ", STRING_DIVIDE = " / ";
    private const string LEVEL_TIME_TEXT = "Time ", BEST_TIME_TEXT = "Best ", COMBINED_BEST = "Best Total ";
    public const string SESSION_TIME_TEXT = "Session ";
    #endregion
    /// <summary>
    /// When both flags are false the component acts as an in-level pause menu.
    /// </summary>
    public bool splash;
    [SerializeField] private PlayerInput m_Input;
    [SerializeField] private CamState m_Cam;
    public bool credits;
    [SerializeField] private GameObject m_CompleteText;
    /// <summary>
    /// On-screen controls. They are hidden whenever the menu canvas or the win screen is shown, and
    /// restored by ExitMenu.
    /// </summary>
    [SerializeField] private GameObject[] m_MobileInput;
    
    private void Awake()
    {
        // Outside the splash the component starts disabled, so Update does not poll input until it
        // is enabled again. Credits.Start is one place that does this.
        if (!splash)
        {
            enabled = false;
        }
        m_MenuSettings = SaveLoad.instance.settings;
        SaveLoad.GameData gameData = SaveLoad.instance.gameData;

        if (!credits)
        {
            if (m_LevelButtons.Length > 1)
            {
                // The unlocked level is capped at the last build index. Buttons from index Level
                // upward are hidden. For example, Level 3 leaves buttons 0 to 2 visible.
                int level = Mathf.Min(gameData.Level, SceneManager.sceneCountInBuildSettings - 1);
                for (int i = m_LevelButtons.Length - 1; i > level - 1; i--)
                {
                    m_LevelButtons[i].gameObject.SetActive(false);
                }

                // Secrets is indexed per button, so it must have at least as many entries as there
                // are level buttons.
                for (int i = 0; i < m_LevelButtons.Length; i++)
                {
                    if (gameData.Secrets[i])
                    {
                        m_LevelButtons[i].colors = m_SecretColor;
                    }
                }

                if (!splash)
                {
                    float[] bestTimes = gameData.BestTimes;
                    float combinedBestTime = 0;
                    for (int i = 0; i < SceneManager.sceneCountInBuildSettings - SaveLoad.ADDED_SCENES; i++)
                    {
                        combinedBestTime += bestTimes[i];
                    }
                    // Build index 1 maps to bestTimes[0], so this text assumes the active scene is
                    // a level scene, not build index 0.
                    m_BestText.text = BEST_TIME_TEXT + TimeToString(bestTimes[SceneManager.GetActiveScene().buildIndex - 1]);
                    m_TotalText.text = COMBINED_BEST + TimeToString(combinedBestTime);
                }
            }


            m_EffectsVolume.value = m_MenuSettings.EffectsVolume;
            m_MusicVolume.value = m_MenuSettings.MusicVolume;
           
            m_Stars.isOn = m_MenuSettings.Stars;
        }

        if (m_Pie != null)
        {
            m_PieChart = m_Pie.GetComponent<Image>().material;
            m_PieGlow = m_Pie.transform.GetChild(0).GetComponent<Image>().material;
            m_PieGlow.SetColor(COLOR_STRING, m_PieColor);
            m_PieChart.SetColor(COLOR_STRING, m_PieColor);
            // Starts the chart empty. Start fills in the real ratio once SceneData is available.
            SetPieChart(0);
        }
        

        Cursor.visible = false;
        if (!splash && !credits)
        {
            HideUI();
            HideMenuOnlyHUD();
        }
        // Sound effects play only in levels and are muted on the splash and credits screens.
        if (!splash && !credits)
        {
            SoundPlayer.instance.soundEffectsEnabled = true;
        }
        else
        {
            SoundPlayer.instance.soundEffectsEnabled = false;
        }
    }

    private void Start()
    {
        if (m_Pie != null)
        {
            // This runs after every Awake, so SceneData.instance.maxPlatforms can be read here.
            // The HUD starts at 0 of that maximum.
            UpdateCollected(0, SceneData.instance.maxPlatforms);
        }

        if (splash)
        {
            EnterMenu();
        }
    }

    private void Update()
    {
        if (m_Input.pause)
        {
            // The flag is cleared first, so one press acts once. On the splash a press only saves,
            // on the credits it loads scene 0, and in a level it toggles between paused and
            // playing.
            m_Input.pause = false;
            if (splash)
            {
                Save();
            } else if (credits)
            {
                LoadLevel(0);
            }
            else if (!m_Canvas.enabled)
            {
                Pause();
            }
            else
            {
                ExitMenu();
            }

        }
        else if (m_Input.restart)
        {
            ResetLevel();
        }
        else if (!m_Canvas.enabled && !splash && !credits)
        {
            if (m_Input.zoomout)
            {
                m_Cam.Pause();
            }
            else
            {
                m_Cam.UnPause();
            }
        }

        if (m_TimeText != null && m_TimeText.enabled)
        {
            UpdateTime();
        }
    }

    public void ResetLevel ()
    {
        m_Input.restart = false;
        // While a level's menu is open, restart acts as a back button. On the credits screen it
        // always reloads the scene.
        if (m_Canvas.enabled && !credits)
        {
            LastMenu();
        }
        else
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
    }

    private void UpdateTime()
    {
        // Time.time stops when timeScale is 0, so these texts freeze while paused. This is why
        // Pause refreshes them before it stops time.
        if (Time.time > m_NextTimeUpdate)
        {
            m_NextTimeUpdate = Time.time + TIME_TO_UPDATE;
            float time = Time.time - SceneData.instance.levelTime;
            m_TimeText.text = LEVEL_TIME_TEXT + TimeToString(time);

            m_SessionText.text = SESSION_TIME_TEXT + TimeToString(Time.time - SceneData.instance.sessionStartTime);
        }
    }

    /// <summary>
    /// Under a minute, the time is rounded to hundredths and always shown with two decimals and an
    /// "s" suffix. From a minute upward it is shown as whole minutes and zero-padded seconds, with
    /// no suffix.
    /// </summary>
    public string TimeToString (float time)
    {
        string strTime;
        if (time < SECONDS_PER_MINUTE)
        {
            // The branch is picked before rounding, so 59.996 becomes 6000 hundredths and prints
            // "60.00s".
            time = Mathf.RoundToInt(time * HUNDRED_SECOND);

            int zero = 0;
            // Works out how many trailing zeros float ToString drops. For example, 12.5 becomes
            // 1250, which ends in one zero, giving "12.50s", and 12 becomes 1200, giving "12.00s".
            if (time % HUNDRED_SECOND == 0)
            {
                zero = 2;
            }
            else if (time % TEN_SECONDS == 0)
            {
                zero = 1;
            }

            float seconds = time / HUNDRED_SECOND;
            strTime = seconds.ToString();
            if (zero == 1)
            {
                strTime += CHAR_ZERO;
            }
            else if (zero == 2)
            {
                // The string concatenation runs left to right, so this appends ".00".
                strTime += "." + CHAR_ZERO + CHAR_ZERO;
            }
            return strTime + STRING_S;
        }
        else
        {
            // Both parts use the same rounded total. For example, 125.6 rounds to 126, giving 2
            // minutes and 6 seconds, shown as "2:06".
            int minutes = Mathf.RoundToInt(time) / SECONDS_PER_MINUTE;
            strTime = minutes.ToString() + CHAR_COLON;

            int seconds = Mathf.RoundToInt(time) % SECONDS_PER_MINUTE;
            if (seconds < TEN_SECONDS)
            {
                // A char plus a string gives a string, so a 6 becomes "06".
                strTime += CHAR_ZERO + seconds.ToString();
            }
            else
            {
                strTime += seconds;
            }
            return strTime;
        }
    }

    /// <summary>
    /// Shows all five HUD texts. HideUI and HideMenuOnlyHUD together hide the same five.
    /// </summary>
    public void ShowUI ()
    {
        UpdateTime();
        m_TimeText.enabled = true;
        m_BestText.enabled = true;
        m_TotalText.enabled = true;
        m_SessionText.enabled = true;
        m_Remaining.enabled = true;
    }

    /// <summary>
    /// Total best time and the collected count are the part of the HUD that is shown only while the
    /// menu is open.
    /// </summary>
    public void ShowMenuOnlyHUD ()
    {
        m_TotalText.enabled = true;
        m_Remaining.enabled = true;
    }

    public void HideUI()
    {
        m_TimeText.enabled = false;
        m_BestText.enabled = false;
        m_SessionText.enabled = false;
    }

    public void HideMenuOnlyHUD()
    {
        m_TotalText.enabled = false;
        m_Remaining.enabled = false;
    }

    public void PlayHighSound()
    {
        SoundPlayer.instance.Highlight();
    }

    public void PlaySelectSound()
    {
        SoundPlayer.instance.Select();
    }

    public void UpdateCollected(int activated, int max)
    {
        m_Remaining.text = activated.ToString() + STRING_DIVIDE + max.ToString();
        // For example, 3 of 10 shows "3 / 10" and fills the chart to 0.3.
        SetPieChart((float)activated / max);
    }

    private void SetPieChart(float percent)
    {
        // The _Blocks value runs from 0 to 2, and the glow alpha from 0 to 0.45, as percent goes
        // from 0 to 1.
        m_PieChart.SetFloat(BLOCKS_STRING, 2 * percent);
        m_PieGlow.SetFloat(GLOW_STRING, PIE_GLOW_ALPHA * percent);
    }

    public void SecretActivated()
    {
        // Recolors both chart materials. No method shown here switches them back.
        m_PieChart.SetColor(COLOR_STRING, m_PieSecretColor);
        m_PieGlow.SetColor(COLOR_STRING, m_PieSecretColor);
    }

    /// <summary>
    /// Only shows the canvas and hides the mobile controls. Freezing time and input is left to
    /// Pause.
    /// </summary>
    public void EnterMenu()
    {
        m_Canvas.enabled = true;
        foreach (GameObject go in m_MobileInput)
        {
            go.SetActive(false);
        }
    }

    public void Pause()
    {
        // The guard makes a second call while the menu is open do nothing.
        if (!m_Canvas.enabled)
        {
            UpdateTime();
            m_Cam.Pause();
            Time.timeScale = 0;
            m_Input.disableInput = true;

            // While the menu is open, the volume is cut to 40 percent of the saved value. For
            // example, music at 0.5 plays at 0.2.
            SoundPlayer.instance.SetMusicVolume(m_MenuSettings.MusicVolume * MENU_VOLUME);
            SoundPlayer.instance.SetEffectsVolume(m_MenuSettings.EffectsVolume * MENU_VOLUME);
            EnterMenu();
            ShowMenuOnlyHUD();
            ShowUI();
        }
    }

    public void ExitMenu()
    {
        // Saving on every exit keeps slider and toggle changes made in the menu.
        Save();
        Time.timeScale = 1;

        // Clears the selection so a menu button is not left highlighted during play.
        m_EventSystem.SetSelectedGameObject(null);

        // Resets the panels so that the next Pause opens on the main paused page.
        m_Paused.SetActive(true);
        m_SettingsMenu.SetActive(false);
        m_LevelSelectMenu.SetActive(false);

        SoundPlayer.instance.SetMusicVolume(m_MenuSettings.MusicVolume);
        SoundPlayer.instance.SetEffectsVolume(m_MenuSettings.EffectsVolume);
        m_Cam.UnPause();
        m_Canvas.enabled = false;

        HideMenuOnlyHUD();
        HideUI();
        foreach (GameObject go in m_MobileInput)
        {
            go.SetActive(true);
        }
    }

    public void LastMenu()
    {
        // Steps back one level, from level select or settings to the paused page, and selects
        // Resume for controller and keyboard navigation. On the paused page itself it does
        // nothing.
        if (m_LevelSelectMenu.activeSelf)
        {
            m_LevelSelectMenu.SetActive(false);
            m_Paused.SetActive(true);
            m_EventSystem.SetSelectedGameObject(m_ResumeButton);
        }
        else if (m_SettingsMenu.activeSelf)
        {
            m_SettingsMenu.SetActive(false);
            m_Paused.SetActive(true);
            m_EventSystem.SetSelectedGameObject(m_ResumeButton);
        }
    }

    public void Win()
    {
        // Replaces the HUD and pie chart with the completion text and hides the mobile controls.
        // It does not open the canvas.
        m_Cam.Win();
        m_CompleteText.SetActive(true);
        m_Pie.SetActive(false);
        HideUI();
        HideMenuOnlyHUD();
        foreach (GameObject go in m_MobileInput)
        {
            go.SetActive(false);
        }
    }

    public void Save()
    {
        // Writes the local struct copy back into SaveLoad before saving, because SaveLoad
        // serializes its own copy.
        SaveLoad.instance.settings = m_MenuSettings;
        SaveLoad.SaveSettings();
    }

    /// <summary>
    /// Reloads the active scene without saving, unlike LoadLevel.
    /// </summary>
    public void Restart()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void LoadLevel (int level)
    {
        Save();

        // A level loads only if unlocked (level 1 always is) and in the build; otherwise nothing
        // happens beyond the save.
        if (level <= Mathf.Max(SaveLoad.instance.gameData.Level, 1) && level < SceneManager.sceneCountInBuildSettings)
        {
            Time.timeScale = 1;
            SceneManager.LoadScene(level);
        }
    }

    public void LoadLatestLevel()
    {
        Save();
        SaveLoad.GameData gameData = SaveLoad.instance.gameData;
        // Level 0, or a Level at or past the last build index, falls back to level 1. For example,
        // with 57 scenes, Level 56 loads 1 and Level 5 loads 5.
        if (gameData.Level >= (SceneManager.sceneCountInBuildSettings - 1) || gameData.Level == 0)
        {
            LoadLevel(1);
        }
        else
        {
            LoadLevel(SaveLoad.instance.gameData.Level);
        }
    }

    public void SetResolution(int index)
    {
    }

    public void SetMusicVolume(float volume)
    {
        // Only a changed value is applied. In levels this slider is used while the menu is open,
        // so the preview uses the same reduced menu volume that Pause set.
        if (m_MenuSettings.MusicVolume != volume)
        {
            if (splash)
            {
                SoundPlayer.instance.SetMusicVolume(volume);
            }
            else
            {
                SoundPlayer.instance.SetMusicVolume(volume * MENU_VOLUME);
            }
            m_MenuSettings.MusicVolume = volume;
        }
    }

    public void SetEffectsVolume(float volume)
    {
        if (m_MenuSettings.EffectsVolume != volume)
        {
            if (splash)
            {
                SoundPlayer.instance.SetEffectsVolume(volume);
            }
            else
            {
                SoundPlayer.instance.SetEffectsVolume(volume * MENU_VOLUME);
            }
            m_MenuSettings.EffectsVolume = volume;
        }
    }

    public void SetRotationSensitivity(float sensitivity)
    {
    }

    public void ToggleFullScreen(bool fullScreen)
    {
    }

    /// <summary>
    /// Turns the falling-stars component on or off, then walks every root object to switch the glow
    /// and shader variants. The splash switches letter glows, and levels switch the level visuals.
    /// </summary>
    public void ToggleStars(bool stars)
    {
        if (m_MenuSettings.Stars != stars)
        {
            PlaySelectSound();
            m_MenuSettings.Stars = stars;
            // Only the first FallingStars that is found gets toggled.
            FallingStars fs = FindObjectOfType<FallingStars>();
            fs.enabled = stars;
            Scene currentScene = SceneManager.GetActiveScene();
            GameObject[] rootGOs = currentScene.GetRootGameObjects();
            if (splash)
            {
                MobileLetterGlow[] mlg;
                for (int i = 0; i < rootGOs.Length; i++)
                {
                    mlg = rootGOs[i].GetComponentsInChildren<MobileLetterGlow>();
                    if (mlg != null)
                    {
                        foreach (MobileLetterGlow glow in mlg)
                        {
                            glow.SetUpGlow(glow.transform, stars);
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < rootGOs.Length; i++)
                {
                    FadeIn[] fi = rootGOs[i].GetComponentsInChildren<FadeIn>();
                    // For each root, only the first Secret and the first PlayerEffects underneath
                    // it are switched. Every FadeIn, MobileGlowToggle and StaticOutlineSize found
                    // is switched.
                    Secret secret = rootGOs[i].GetComponentInChildren<Secret>();
                    PlayerEffects pe = rootGOs[i].GetComponentInChildren<PlayerEffects>();
                    MobileGlowToggle[] mgt = rootGOs[i].GetComponentsInChildren<MobileGlowToggle>();
                    StaticOutlineSize[] sos = rootGOs[i].GetComponentsInChildren<StaticOutlineSize>();
                    if (fi != null)
                    {
                        foreach (FadeIn f in fi)
                        {
                            f.SwitchShaders(stars);
                        }
                    }
                    if (secret != null)
                    {
                        secret.ToggleShaders(stars);
                    }
                    if (pe != null)
                    {
                        pe.SetJets(stars);
                    }
                    if (mgt != null)
                    {
                        foreach (MobileGlowToggle mg in mgt)
                        {
                            mg.Toggle(stars);
                        }
                    }
                    if (sos != null)
                    {
                        foreach (StaticOutlineSize s in sos)
                        {
                            s.SwitchShaders(s.transform, stars);
                        }
                    }
                }
            }
        }
    }

    public void ToggleSpeedRun(bool speedRun)
    {
    }

    public void ToggleRotation(bool manualRotation)
    {
    }

    private void EnableRotationMenu(bool manualRotation)
    {
        // Shows or hides the sensitivity slider, then rewires the explicit navigation so that up
        // and down skip a hidden slider.
        m_RotationSensitivityObject.SetActive(manualRotation);
        if (manualRotation)
        {
            // Navigation is a struct, so the edited copy must be assigned back for the change to
            // take effect.
            Navigation nav = m_ManualRotation.navigation;
            nav.selectOnDown = m_RotationSensitivity;
            m_ManualRotation.navigation = nav;

            nav = m_BackButton.navigation;
            nav.selectOnUp = m_RotationSensitivity;
            m_BackButton.navigation = nav;
        }
        else
        {
            Navigation nav = m_ManualRotation.navigation;
            nav.selectOnDown = m_BackButton;
            m_ManualRotation.navigation = nav;

            nav = m_BackButton.navigation;
            nav.selectOnUp = m_ManualRotation;
            m_BackButton.navigation = nav;
        }
    }

    public void Link(string url)
    {
        // Opens the given string through the platform's URL handler.
        Application.OpenURL(url);
    }

    public void SelectLevel ()
    {
        // Uses the same buildIndex - 1 mapping as the best times, so it selects the current
        // level's button.
        m_EventSystem.SetSelectedGameObject(m_LevelButtons[SceneManager.GetActiveScene().buildIndex - 1].gameObject);
    }
}
