/*
 * Drives whole play sessions through the program's typed commands and checks what the stub engine
 * kept: scenes, time scale, save files, sounds, particles and menu text. The GameTest constructor
 * gives each test a fresh temporary save folder and a freshly started program, and Dispose resets
 * the host and deletes the folder. Time moves through "frames n" commands, so the frame counts in
 * each test set by when an effect must have happened. The program and the stub's Application hold
 * static state, which is why the assembly attribute turns off parallel test runs.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A new run in a new save folder per test, driven by the example's typed commands.
/// </summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Field initializers run before the constructor body, so the folder already exists when
    /// Program.Start writes its save files into it.
    /// </summary>
    protected readonly string m_Folder = Directory.CreateTempSubdirectory().FullName;

    protected GameTest()
    {
        Program.Start(m_Folder);
    }

    public void Dispose()
    {
        // The host is reset before the folder goes, and the recursive delete removes every save
        // file the test wrote.
        Host.Reset();
        Directory.Delete(m_Folder, true);
    }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Run(command);
        }
    }

    protected static T Find<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }

    protected static int Scene { get { return SceneManager.GetActiveScene().buildIndex; } }

    protected string Saved(string file)
    {
        return File.ReadAllText(Path.Combine(m_Folder, file));
    }

    /// <summary>
    /// Parses GameData.json from disk on each read, so it shows what was last written rather than
    /// SaveLoad.instance.gameData in memory.
    /// </summary>
    protected static SaveLoad.GameData Data { get { return JsonUtility.FromJson<SaveLoad.GameData>(File.ReadAllText(Application.persistentDataPath + "/GameData.json")); } }

    protected static PlayerMovement Player { get { return Find<PlayerMovement>(); } }

    protected static GameMenu Menu { get { return Find<GameMenu>(); } }

    protected static Camera2D Camera { get { return Find<Camera2D>(); } }

    protected static object Get(object target, string field)
    {
        return Scenes.Get(target, field);
    }

    protected static string Text(string field)
    {
        return ((UnityEngine.UI.Text)Get(Menu, field)).text;
    }

    protected static AudioSource Sound(string field)
    {
        return (AudioSource)Get(SoundPlayer.instance, field);
    }

    /// <summary>
    /// The stub reports a system on an inactive object as not playing, so a deactivated jet reads
    /// false here.
    /// </summary>
    protected static bool Jet(string field)
    {
        return ((ParticleSystem)Get(Player.GetComponent<PlayerEffects>(), field)).isPlaying;
    }

    /// <summary>
    /// Loads the latest level from the title and skips its intro.
    /// </summary>
    protected static void Level()
    {
        Run("click LoadLatestLevel", "frames 1", "skip", "frames 30");
    }

    protected static void Teleport(float x, float y, float angle = 0f)
    {
        // Zeroing both velocities keeps the player's earlier motion from carrying it off the new
        // spot.
        PlayerMovement player = Player;
        player.transform.position = new Vector3(x, y, 0f);
        player.transform.angle = angle;
        player.body2D.velocity = Vector2.zero;
        player.body2D.angularVelocity = 0f;
    }

    /// <summary>
    /// An attached jump from beside platform i, inside its trigger.
    /// </summary>
    protected static void ActivatePlatform(int i)
    {
        // Ten frames let an earlier jump play out before the player is placed 2.2 units left of
        // platform i at the shared platform height.
        Run("frames 10");
        Teleport(Scenes.PLATFORM_X[i] - 2.2f, Scenes.PLATFORM_Y);
        Run("frames 1", "jump", "frames 1", "release");
    }
}

public class Jobs : GameTest
{
    [Fact]
    public void TitleScreen()
    {
        // A fresh save unlocks only level 1, so LoadLevel 5 leaves the title (scene 0) in place,
        // and the music change reaches Settings.json at once.
        Run("frames 1", "click SetMusicVolume 0.8", "click LoadLevel 5", "pause", "frames 2");
        Assert.Contains("open", Program.State());
        Assert.Contains("music 0.80", Program.State());
        Assert.Contains("\"MusicVolume\":0.8", Saved("Settings.json"));
        Assert.Equal(0, Scene);
        // With stars off at the title, none of the four falling systems or glows is active, and
        // the link lands in the stub's openedURL.
        Run("click ToggleStars False", "click Link https://example.org");
        Assert.Contains("stars: falling 0/4, glows shown 0/4", Program.State());
        Assert.Equal("https://example.org", Application.openedURL);
        Run("click LoadLatestLevel", "frames 1");
        Assert.Equal(1, Scene);
        Run("click Quit");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void SaveFilesWrittenThenLoaded()
    {
        Assert.Equal(1, Data.Level);
        Assert.Equal(55, Data.Secrets.Length);
        Assert.All(Data.BestTimes, t => Assert.Equal(300f, t));
        Assert.Equal("{\"EffectsVolume\":0.4,\"MusicVolume\":0.4,\"Stars\":true}", Saved("Settings.json"));
        // Editing both files and starting again makes the load path read level 4 and the new
        // settings from disk.
        File.WriteAllText(Path.Combine(m_Folder, "GameData.json"), Saved("GameData.json").Replace("\"Level\":1", "\"Level\":4"));
        File.WriteAllText(Path.Combine(m_Folder, "Settings.json"), "{\"EffectsVolume\":0.7,\"MusicVolume\":0.2,\"Stars\":false}");
        Program.Start(m_Folder);
        Assert.Equal(4, SaveLoad.instance.gameData.Level);
        Assert.False(SaveLoad.instance.settings.Stars);
        Assert.Contains("music 0.20, effects 0.70", Program.State());
    }

    [Fact]
    public void IntroFreezesThenZoomsAndIsSkippedOnRestart()
    {
        // The intro freezes time and zooms past 12; time is still frozen at frame 172 and running
        // by frame 212.
        Run("click LoadLatestLevel", "frames 2");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Camera.zoom > 12f);
        Run("frames 170");
        Assert.Equal(0f, Time.timeScale);
        Run("frames 40");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Menu.enabled);
        // Normal speed within 21 frames of a restart shows the intro is not replayed for the same
        // level.
        Run("restart", "frames 1", "frames 20");
        Assert.True(SceneData.instance.IsCurrentLevel());
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void PlayerRunsJumpsAndFiresJets()
    {
        Level();
        // Rotation input 1 fires the left jet and turns to a positive angle; moving right also
        // uses the left jet and reaches over 5 units a second.
        Run("rotate 1", "frames 2");
        Assert.True(Jet("m_LeftJet") && Player.transform.angle > 0f);
        Run("rotate 0", "move 1 0", "frames 20");
        Assert.True(Player.body2D.velocity.x > 5f && Player.transform.position.x > 1f);
        Assert.True(Jet("m_LeftJet") && Sound("m_MoveSource").isPlaying);
        Run("jump", "frames 3");
        Assert.True(Player.body2D.velocity.y > 5f && Jet("m_JumpJet") && !Jet("m_LeftJet"));
        Assert.Contains("jump", Sound("m_Effects").played);
    }

    [Fact]
    public void PlatformsCountUpAndTheLastWinsTheLevel()
    {
        Level();
        // After the first of three platforms the pie's _Blocks is 2/3, the share not yet
        // activated.
        ActivatePlatform(0);
        Assert.Equal("1 / 3", Text("m_Remaining"));
        Material pie = ((GameObject)Get(Menu, "m_Pie")).GetComponent<UnityEngine.UI.Image>().material;
        Assert.Equal(2f / 3f, pie.GetFloat("_Blocks"), 3);
        Run("frames 30");
        Assert.Null(Find<ButtonFade>());
        // Activating platform 1 twice counts it once.
        ActivatePlatform(1);
        ActivatePlatform(1);
        Assert.Equal("2 / 3", Text("m_Remaining"));
        // The third platform completes the level: the save unlocks level 2, level 1's best time is
        // under 5 seconds, and scene 2 loads 160 frames later.
        ActivatePlatform(2);
        Assert.Equal("3 / 3", Text("m_Remaining"));
        Assert.True(((GameObject)Get(Menu, "m_CompleteText")).activeSelf);
        Assert.Equal(2, Data.Level);
        Assert.True(Data.BestTimes[0] < 5f);
        Run("frames 160");
        Assert.Equal(2, Scene);
    }

    [Fact]
    public void SecretIsCollectedOnce()
    {
        Level();
        int session = SceneData.instance.sessionSecrets;
        // The secret at (-8, 1.5) is counted once for the session, saved as Secrets[0] and
        // removed; the pie and level button then hold the exact colours the menu sets.
        Teleport(-8f, 1.5f);
        Run("frames 5");
        Assert.Equal(session + 1, SceneData.instance.sessionSecrets);
        Assert.True(Data.Secrets[0]);
        Assert.Equal(-1f, ((GameObject)Get(Menu, "m_Pie")).GetComponent<UnityEngine.UI.Image>().material.GetColor("_Color").g);
        Assert.Equal(1f, ((UnityEngine.UI.Button[])Get(Menu, "m_LevelButtons"))[0].colors.normalColor.r);
        Assert.Null(Find<Secret>());
    }

    [Fact]
    public void LeavingTheLimitsKillsAndReloadsWithoutIntro()
    {
        Level();
        // At x -25 the player is past the limits, so one frame kills: sprite hidden, body static,
        // lose clip played, with the death particles at x -20.
        Teleport(-25f, 5f);
        Run("frames 1");
        Assert.False(Player.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(RigidbodyType2D.Static, Player.body2D.bodyType);
        Assert.Contains("lose", Sound("m_Effects").played);
        ParticleSystem death = (ParticleSystem)Get(Player.GetComponent<Respawn>(), "m_DeathParticles");
        Assert.True(death.isPlaying);
        Assert.Equal(-20f, death.transform.position.x);
        // After 55 frames the player is back at x 0 with time at 1, so the reload skips the intro.
        Run("frames 30", "frames 25");
        Assert.True(Player.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(0f, Player.transform.position.x);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void PauseShowsTheHudAndResumeRestores()
    {
        Level();
        Run("pause", "frames 50");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(4, Camera.focusArray.Count);
        Assert.True(Camera.zoom > 13f);
        // Pause ducks music to 40% of its setting, 0.4 × 0.4 = 0.16, and frames the player plus
        // three platforms; pausing again restores 0.4.
        Assert.Equal(0.16f, Sound("m_Music").volume, 3);
        Assert.StartsWith("Time ", Text("m_TimeText"));
        Assert.True(((UnityEngine.UI.Text)Get(Menu, "m_Remaining")).enabled);
        Run("pause", "frames 2");
        Assert.Equal(1f, Time.timeScale);
        Assert.Single(Camera.focusArray);
        Assert.Equal(0.4f, Sound("m_Music").volume, 3);
        Assert.False(((UnityEngine.UI.Text)Get(Menu, "m_Remaining")).enabled);
    }

    [Fact]
    public void SettingsReachSoundAndEffects()
    {
        Level();
        // Stars off disables the falling stars, the jump jet and the mobile glow, and gives the
        // secret, outline and fade-in sprites the material named plain.
        Run("pause", "frames 1", "click ToggleStars False", "click SetMusicVolume 0.8");
        Assert.False(Find<FallingStars>().enabled);
        Assert.False(((ParticleSystem)Get(Player.GetComponent<PlayerEffects>(), "m_JumpJet")).gameObject.activeSelf);
        Assert.False(((GameObject)Get(Find<MobileGlowToggle>(), "m_Glow")).activeSelf);
        Assert.Equal("plain", Find<Secret>().GetComponent<SpriteRenderer>().material.name);
        Assert.Equal("plain", Find<StaticOutlineSize>().GetComponent<SpriteRenderer>().material.name);
        Assert.Equal("plain", Find<FadeIn>().GetComponent<SpriteRenderer>().material.name);
        // Music 0.8 plays at 0.8 × 0.4 = 0.32 while paused and 0.8 after resuming, and is saved to
        // Settings.json.
        Assert.Equal(0.32f, Sound("m_Music").volume, 3);
        Run("pause", "frames 1");
        Assert.Equal(0.8f, Sound("m_Music").volume, 3);
        Assert.Equal("{\"EffectsVolume\":0.4,\"MusicVolume\":0.8,\"Stars\":false}", Saved("Settings.json"));
    }

    [Fact]
    public void CameraFollowsAndFramesPlatformsOutOfView()
    {
        Level();
        // Far right at x 80, the camera follows past 60 and frames the three platforms, each with
        // 0.35 / 3 influence in x; back at x 0 only the player is framed until zoomout.
        Teleport(80f, 1.5f);
        Run("frames 150");
        Assert.True(Camera.position2D.x > 60f);
        Assert.Equal(4, Camera.focusArray.Count);
        Assert.Equal(0.35f / 3f, Camera.focusArray[1].influence.x, 4);
        Teleport(0f, 1.5f);
        Run("frames 150");
        Assert.Single(Camera.focusArray);
        float zoom = Camera.zoom;
        Run("zoomout 1", "frames 30");
        Assert.Equal(4, Camera.focusArray.Count);
        Assert.True(Camera.zoom > zoom);
    }

    [Fact]
    public void CreditsShowTotalsThenOpenTheMenu()
    {
        SaveLoad.GameData data = Data;
        // Level 56 opens the credits; secrets 3 and 9 give 2 / 55, and 55 best times of 10 s give
        // 550 s, shown as 9:10.
        data.Level = 56;
        data.Secrets[3] = data.Secrets[9] = true;
        data.BestTimes = new float[55];
        Array.Fill(data.BestTimes, 10f);
        File.WriteAllText(Path.Combine(m_Folder, "GameData.json"), JsonUtility.ToJson(data));
        Program.Start(m_Folder);
        Run("click LoadLevel 56", "frames 1", "frames 100");
        Assert.Equal("Secrets Collected: 2 / 55", ((UnityEngine.UI.Text)Get(Find<Credits>(), "m_Secrets")).text);
        Assert.Equal("Combined Best Times: 9:10", ((UnityEngine.UI.Text)Get(Find<Credits>(), "m_AllBest")).text);
        // Time is frozen at frame 101 and runs by frame 161; at frame 511 the body found is static
        // and the menu canvas hidden, shown again by frame 661.
        Assert.Equal(0f, Time.timeScale);
        Run("frames 60");
        Assert.Equal(1f, Time.timeScale);
        Run("frames 350");
        Assert.Equal(RigidbodyType2D.Static, Find<Rigidbody2D>().bodyType);
        Assert.False(((Canvas)Get(Menu, "m_Canvas")).enabled);
        Run("frames 150");
        Assert.True(((Canvas)Get(Menu, "m_Canvas")).enabled);
        Run("pause", "frames 1");
        Assert.Equal(0, Scene);
    }

    [Fact]
    public void FallingStarsSplitTheirRateAndMobileObjectsHide()
    {
        Assert.Equal(0f, Find<ParticleSystem>().emission.rateOverTime.constant);
        Level();
        // In a level each falling-stars child has a constant rate of 0.5, and some root object
        // marked RemoveOnMobile is inactive.
        Assert.All(Find<FallingStars>().GetComponentsInChildren<ParticleSystem>(), p => Assert.Equal(0.5f, p.emission.rateOverTime.constant, 4));
        Assert.Contains(SceneManager.GetActiveScene().GetRootGameObjects(), go => go.GetComponent<RemoveOnMobile>() != null && !go.activeSelf);
    }
}
