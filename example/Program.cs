// The host's part: loads the title scene in the engine stand-in, then reads typed commands, one a
// line, and prints what `state` shows.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Seconds handed to Host.Frame for each simulated frame, so fifty frames make one second. For
    /// example, "frames 150" advances three seconds.
    /// </summary>
    public const float FRAME = 0.02f;
    /// <summary>
    /// Held input. Frames copies it into the scene's PlayerInput on every frame until another
    /// command changes it.
    /// </summary>
    private static Vector2 s_Move;
    private static float s_Rotate;
    /// <summary>
    /// s_JumpHeld and s_ZoomOut are held states. s_Jump, s_Pause, s_Restart and s_Skip are single
    /// presses that Frames clears once it has delivered them.
    /// </summary>
    private static bool s_JumpHeld, s_ZoomOut, s_Jump, s_Pause, s_Restart, s_Skip;

    public static void Main(string[] args)
    {
        // With no argument the save folder sits under the system temp path, so every run started
        // without an argument shares the same saved data.
        Start(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "platformer-save"));
        Console.WriteLine("Scene 0 loaded. Commands: frames N, move X Y, rotate R, jump, release, pause, restart, skip, zoomout 0|1, open Settings|LevelSelect, click Method [arg], state");
        string line;
        // Stops at the end of input or as soon as the game has asked to quit.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            // A failing command only prints its exception, and the loop goes on. For example,
            // "frames" with no count throws IndexOutOfRangeException on words[1].
            try
            {
                Console.Write(Run(line));
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e);
            }
        }
    }

    /// <summary>
    /// A new run with its save folder: loads scene 0.
    /// </summary>
    public static void Start(string saveFolder)
    {
        // Succeeds whether or not the folder already exists, so a restart can reuse an old save.
        Directory.CreateDirectory(saveFolder);
        Host.Reset();
        // The save files are read from and written under persistentDataPath, so it must point at
        // the folder before any scene loads.
        Application.persistentDataPath = saveFolder;
        SceneManager.sceneCountInBuildSettings = SaveLoad.TOTAL_SCENES;
        // Scenes.Build creates a scene's objects from its build index; the host is given it before
        // the first load.
        Host.buildScene = Scenes.Build;
        s_Move = Vector2.zero;
        s_Rotate = 0f;
        // Cleared so that a second Start in the same process does not carry held input or pending
        // presses into the new run.
        s_JumpHeld = s_ZoomOut = s_Jump = s_Pause = s_Restart = s_Skip = false;
        Host.LoadScene(0);
    }

    /// <summary>
    /// Runs one typed command and returns what it prints.
    /// </summary>
    public static string Run(string line)
    {
        // Runs of spaces give no empty words, so "move  1 0" works. Only spaces separate words.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return "";
        }
        // Commands are case-sensitive; any word not listed falls through to the unknown-command
        // message.
        switch (words[0])
        {
            case "frames":
                Frames(int.Parse(words[1]));
                return "";
            case "move":
                // Both axes use the invariant culture, so "move 0.5 -1" gives (0.5, -1) whatever
                // the machine's locale.
                s_Move = new Vector2(Number(words[1]), Number(words[2]));
                return "";
            case "rotate":
                s_Rotate = Number(words[1]);
                return "";
            case "jump":
                // A press also sets the held state. "release" clears only the held state, because
                // the press itself lasts one frame.
                s_Jump = s_JumpHeld = true;
                return "";
            case "release":
                s_JumpHeld = false;
                return "";
            case "zoomout":
                // Any word other than "1" turns zoom-out off.
                s_ZoomOut = words[1] == "1";
                return "";
            case "pause":
                s_Pause = true;
                return "";
            case "restart":
                s_Restart = true;
                return "";
            case "skip":
                s_Skip = true;
                return "";
            case "open":
                // Hides the pause page and shows the page built from the word: "open Settings"
                // shows m_SettingsMenu. Any other word makes Scenes.Get throw
                // MissingMemberException, which Main prints. The canvas itself is not switched on
                // here.
                GameMenu menu = Object.FindObjectOfType<GameMenu>();
                ((GameObject)Scenes.Get(menu, "m_Paused")).SetActive(false);
                ((GameObject)Scenes.Get(menu, "m_" + words[1] + "Menu")).SetActive(true);
                return "";
            case "click":
                return Click(words[1], words.Length > 2 ? words[2] : null);
            case "state":
                return State();
        }
        return "unknown command: " + words[0] + "\n";
    }

    /// <summary>
    /// Frames of 0.02 s; the held input reaches the scene's PlayerInput each frame, and a jump,
    /// pause, restart or skip press is given once.
    /// </summary>
    public static void Frames(int count)
    {
        // Also stops early when a frame makes the game quit.
        for (int i = 0; i < count && !Application.quitRequested; i++)
        {
            // Looked up afresh each frame, because a frame can load a new scene with a new
            // PlayerInput.
            PlayerInput input = Object.FindObjectOfType<PlayerInput>();
            if (input != null)
            {
                input.input = s_Move;
                input.rotate = s_Rotate;
                input.jumpHeld = s_JumpHeld;
                input.zoomout = s_ZoomOut;
                // The presses are OR-ed in, so a press already set on the input is not cleared
                // here. Pause, restart and skip are dropped once handed over. With no PlayerInput
                // in the scene they stay pending for a later frame.
                input.jump |= s_Jump;
                input.pause |= s_Pause;
                input.restart |= s_Restart;
                input.skip |= s_Skip;
                s_Pause = s_Restart = s_Skip = false;
            }
            Host.Frame(FRAME);
            // The jump press is cleared after the frame that used it, so it lasts exactly one
            // frame. If no PlayerInput existed, it stays queued.
            if (s_Jump && input != null)
            {
                input.jump = s_Jump = false;
            }
        }
    }

    /// <summary>
    /// Calls a GameMenu method as its button, slider or toggle would.
    /// </summary>
    private static string Click(string method, string argument)
    {
        GameMenu menu = Object.FindObjectOfType<GameMenu>();
        // Looks up a public method by name alone.
        var info = typeof(GameMenu).GetMethod(method);
        if (info == null)
        {
            return "no GameMenu method " + method + "\n";
        }
        // Every parameter receives the same argument, converted with the invariant culture. For
        // example, "click SetMusicVolume 0.5" passes the float 0.5. A method with no parameters
        // ignores the argument.
        object[] args = info.GetParameters().Select(p => Convert.ChangeType(argument, p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        object result = info.Invoke(menu, args);
        // A void method or a null result prints nothing.
        return result == null ? "" : result + "\n";
    }

    private static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    public static string State()
    {
        StringBuilder s = new StringBuilder();
        // Time is shown with two decimals, so 1.234 prints as 1.23.
        s.AppendLine("scene " + SceneManager.GetActiveScene().buildIndex + ", timeScale " + Time.timeScale + ", time " + Time.time.ToString("F2"));
        PlayerMovement player = Object.FindObjectOfType<PlayerMovement>();
        if (player != null)
        {
            // The position is cast to Vector2 so z is left out. Flags are listed only when true,
            // and "disabled" means a static body, as set by SceneData.DisablePlayer.
            s.AppendLine("player " + (Vector2)player.transform.position + " velocity " + player.body2D.velocity + " angle " + player.transform.angle.ToString("F0")
                + (player.grounded ? " grounded" : "") + (player.standing ? " standing" : "") + (player.attachedJump ? " attached" : "")
                + (player.body2D.bodyType == RigidbodyType2D.Static ? " disabled" : "") + (player.GetComponent<SpriteRenderer>().enabled ? "" : " hidden"));
            // Names the player's particle systems that are playing, in the order
            // GetComponentsInChildren returns them.
            string jets = string.Join(" ", player.GetComponentsInChildren<ParticleSystem>().Where(p => p.isPlaying).Select(p => p.name));
            s.AppendLine("jets: " + (jets == "" ? "none" : jets));
        }
        GameMenu menu = Object.FindObjectOfType<GameMenu>();
        if (menu != null)
        {
            // Active pages are named without their "m_" prefix, so m_SettingsMenu prints as
            // "SettingsMenu". "none" is shown when nothing is selected.
            s.AppendLine("menu " + (((Canvas)Scenes.Get(menu, "m_Canvas")).enabled ? "open" : "closed")
                + string.Join("", new[] { "m_Paused", "m_SettingsMenu", "m_LevelSelectMenu", "m_CompleteText" }.Select(p => (Scenes.Get(menu, p) as GameObject).activeSelf ? " " + p.Substring(2) : ""))
                + ", selected " + (((EventSystem)Scenes.Get(menu, "m_EventSystem")).currentSelectedGameObject?.name ?? "none"));
            // Only a level's menu has a pie. On the title and credits m_Pie stays unset, and this
            // line is skipped.
            GameObject pie = Scenes.Get(menu, "m_Pie") as GameObject;
            if (pie != null)
            {
                Material chart = pie.GetComponent<Image>().material;
                s.AppendLine("pie " + chart.GetFloat("_Blocks").ToString("F2") + " " + chart.GetColor("_Color") + (pie.activeSelf ? "" : " hidden"));
            }
        }
        // Inactive children are included, so the count reads active over total. The title and each
        // level build one FallingStars with four systems, for example "falling 4/4".
        ParticleSystem[] falling = Object.FindObjectsOfType<FallingStars>().SelectMany(f => f.GetComponentsInChildren<ParticleSystem>(true)).ToArray();
        if (falling.Length > 0)
        {
            // Title letters contribute their first child, and lamps their m_Glow object.
            GameObject[] glows = Object.FindObjectsOfType<MobileLetterGlow>().Select(g => g.transform.GetChild(0).gameObject)
                .Concat(Object.FindObjectsOfType<MobileGlowToggle>().Select(g => (GameObject)Scenes.Get(g, "m_Glow"))).ToArray();
            s.AppendLine("stars: falling " + falling.Count(p => p.gameObject.activeInHierarchy) + "/" + falling.Length + ", glows shown " + glows.Count(g => g.activeSelf) + "/" + glows.Length);
        }
        foreach (Text text in Object.FindObjectsOfType<Text>().Where(t => t.text != ""))
        {
            s.AppendLine("text " + text.name + ": " + text.text + (text.enabled ? "" : " (hidden)"));
        }
        Camera2D camera = Object.FindObjectOfType<Camera2D>();
        if (camera != null)
        {
            s.AppendLine("camera " + camera.position2D + " zoom " + camera.zoom.ToString("F2") + " focuses " + camera.focusArray.Count);
        }
        // Relies on the order in which Scenes.Build adds the sources to the SoundPlayer object:
        // [0] music, [1] effects, [2] the looping move sound. The sound list shows the last six
        // clip names played across all sources.
        AudioSource[] sources = SoundPlayer.instance.gameObject.GetComponentsInChildren<AudioSource>();
        s.AppendLine("music " + sources[0].volume.ToString("F2") + ", effects " + sources[1].volume.ToString("F2") + ", sounds: "
            + string.Join(" ", sources.SelectMany(a => a.played).TakeLast(6)) + (sources[2].isPlaying ? ", moving" : ""));
        // Reads the saved files straight from disk. If they do not exist yet, File.ReadAllText
        // throws, and Main prints the error.
        SaveLoad.GameData data = JsonUtility.FromJson<SaveLoad.GameData>(File.ReadAllText(Application.persistentDataPath + "/GameData.json"));
        // Clamped to 1..TOTAL_LEVELS, so the title (index 0) reports level 1 and any higher index
        // reports the last level's best time.
        int level = Mathf.Min(Mathf.Max(SceneManager.GetActiveScene().buildIndex, 1), SaveLoad.TOTAL_LEVELS);
        s.AppendLine("saved: level " + data.Level + ", best " + level + " " + data.BestTimes[level - 1].ToString("F2")
            + ", secrets " + data.Secrets.Count(x => x) + ", credits " + data.Credits);
        s.AppendLine("settings: " + File.ReadAllText(Application.persistentDataPath + "/Settings.json"));
        if (Application.openedURL != null)
        {
            s.AppendLine("opened " + Application.openedURL);
        }
        return s.ToString();
    }
}
