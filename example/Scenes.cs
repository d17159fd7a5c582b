// The host's part: builds each scene's objects in code, as the engine would load them from the
// scene files, and fills their serialized fields.
using System;
using System.Collections.Generic;
using System.Reflection;
using GameEye2D.Behaviour;
using GameEye2D.Focus;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// The last build index is the credits and index 0 is the title. Build treats every index in
    /// between as a level.
    /// </summary>
    public const int CREDITS = SaveLoad.TOTAL_SCENES - 1;
    /// <summary>
    /// Layer numbers given to the player and to the platforms' attach triggers.
    /// </summary>
    public const int PLAYER_LAYER = 8, ATTACH_LAYER = 10;
    /// <summary>
    /// A Rect is x, y, width, height, so the camera limits span x from -20 to 100 and y from -10 to
    /// 30.
    /// </summary>
    public static readonly Rect LIMITS = new Rect(-20f, -10f, 120f, 40f);
    /// <summary>
    /// Three platforms, all at height PLATFORM_Y.
    /// </summary>
    public static readonly float[] PLATFORM_X = { 10f, 20f, 30f };
    public const float PLATFORM_Y = 6f;

    public static void Build(int buildIndex)
    {
        // Every scene builds its own SoundPlayer and SaveLoad. SoundPlayer's Awake keeps only the
        // first one and destroys later copies. The three AudioSources go onto one object in the
        // order music, effects, move, and Program.State depends on that order. The effects source
        // gets no clip, since it plays one-shots.
        GameObject sound = new GameObject("SoundPlayer");
        Add<SoundPlayer>(sound, "m_Music", Source(sound, "music", true), "m_Effects", Source(sound, null, false),
            "m_MoveSource", Source(sound, "move", true), "m_Jump", new AudioClip("jump"), "m_Lose", new AudioClip("lose"),
            "m_Highlight", new AudioClip("highlight"), "m_Select", new AudioClip("select"));
        Add<SaveLoad>(new GameObject("SaveLoad"));
        SceneData data = Add<SceneData>(new GameObject("SceneData"));
        if (buildIndex == 0)
        {
            BuildTitle();
        }
        else if (buildIndex == CREDITS)
        {
            BuildCredits();
        }
        else
        {
            BuildLevel(buildIndex, data);
        }
    }

    private static void BuildTitle()
    {
        PlayerInput input = Add<PlayerInput>(new GameObject("Input"), "splash", true);
        Menu(new GameObject("Menu"), input, true, false);
        Stars(true);
        // Each title letter gets its "Glow" child first, because MobileLetterGlow takes child 0 as
        // the glow.
        foreach (char c in "GAME")
        {
            GameObject letter = new GameObject("Letter " + c);
            Child(letter, "Glow");
            Add<MobileLetterGlow>(letter);
        }
    }

    private static void BuildCredits()
    {
        // The credits player is a body moving right at 2 units a second, with no collider or
        // sprite.
        GameObject player = new GameObject("Player") { tag = Phys.PLAYER_STRING };
        Rigidbody2D body = Add<Rigidbody2D>(player, "velocity", new Vector2(2f, 0f));
        PlayerInput input = Add<PlayerInput>(player);
        GameObject credits = new GameObject("Credits");
        Menu(credits, input, false, true);
        Add<Credits>(credits, "m_Input", input, "m_Player", body, "m_Secrets", Text(credits, "Secrets"),
            "m_AllBest", Text(credits, "AllBest"), "m_SessionText", Text(credits, "Session"), "m_SessionSecrets", Text(credits, "SessionSecrets"));
    }

    private static void BuildLevel(int level, SceneData data)
    {
        GameObject ground = new GameObject("Ground");
        // Centred at x 40 and 110 wide, the ground spans x -15 to 95, and its 2-unit height puts
        // its top at y 1.
        ground.transform.position = new Vector2(40f, 0f);
        Add<BoxCollider2D>(ground, "size", new Vector2(110f, 2f));

        GameObject player = new GameObject("Player") { tag = Phys.PLAYER_STRING, layer = PLAYER_LAYER };
        Add<SpriteRenderer>(player);
        // A 1×1 box centred at y 1.5 has its bottom at y 1.0, so the player starts resting on the
        // ground's top.
        Rigidbody2D body = Box(player, new Vector2(0f, 1.5f), Vector2.one, RigidbodyType2D.Dynamic);
        body.inertia = 10f;
        body.angularDrag = 5f;
        PlayerInput input = Add<PlayerInput>(player);
        // Built as alternating name/value pairs for Add. Each particle system's child object
        // carries the same name as the field it fills.
        List<object> jets = new List<object>();
        foreach (string jet in new[] { "m_JumpJet", "m_LeftJet", "m_RightJet", "m_DownJet", "m_JumpParticles", "m_LeftParticles", "m_RightParticles", "m_DownParticles", "m_Collision" })
        {
            jets.Add(jet);
            jets.Add(Add<ParticleSystem>(Child(player, jet)));
        }
        Add<PlayerEffects>(player, jets.ToArray());
        // A LayerMask of 1 selects layer 0 only.
        PlayerMovement movement = Add<PlayerMovement>(player, "body2D", body, "velocityToOffset", new Vector2(.3f, .3f), "m_Mask", (LayerMask)1);

        GameObject rig = new GameObject("Camera");
        rig.transform.position = new Vector3(0f, 0f, -10f);
        Add<Camera>(rig, "orthographicSize", 10f);
        Camera2D camera = Add<Camera2D>(rig, "cameraLimits", LIMITS);
        // The focus list starts with the player; the loop below appends one Focus2D per platform.
        camera.focusArray.Add(movement);
        Add<Shake>(rig);
        Add<Respawn>(player, "m_SceneCamera", camera, "m_DeathParticles", Add<ParticleSystem>(new GameObject("DeathParticles")));

        for (int i = 0; i < PLATFORM_X.Length; i++)
        {
            GameObject platform = new GameObject("Platform " + (i + 1));
            Add<SpriteRenderer>(platform);
            camera.focusArray.Add(Add<Focus2D>(platform));
            Add<PlatformBehavior>(platform);
            // Platforms are 3×0.5 kinematic boxes at y 6. The 5×3 attach trigger reaches 1 unit
            // past each end ((5-3)/2) and 1.25 above and below ((3-0.5)/2).
            Box(platform, new Vector2(PLATFORM_X[i], PLATFORM_Y), new Vector2(3f, .5f), RigidbodyType2D.Kinematic);
            GameObject attach = Child(platform, "Attach");
            attach.layer = ATTACH_LAYER;
            Add<BoxCollider2D>(attach, "size", new Vector2(5f, 3f), "isTrigger", true);
        }

        GameObject menuObject = new GameObject("Menu");
        GameMenu menu = Menu(menuObject, input, false, false);
        GameObject secret = new GameObject("Secret");
        // The secret sits left of the player's start, at the player's height.
        secret.transform.position = new Vector3(-8f, 1.5f, 0f);
        Add<SpriteRenderer>(secret);
        Add<BoxCollider2D>(secret, "isTrigger", true);
        // Level n uses level button n-1, so level 1 colours the first button.
        Add<Secret>(secret, "m_Glow", new Material("glow"), "m_Plain", new Material("plain"),
            "m_LevelButton", ((Button[])Get(menu, "m_LevelButtons"))[level - 1], "m_SecretColor", SecretColor());

        // Two follow and two zoom behaviours are created, all switched off: a minimum zoom of 8
        // for play and of 10 for the paused view.
        CamState cam = Add<CamState>(rig, "m_Menu", menu, "m_Follow", Off(Add<SmoothFollow>(rig)), "m_PausedFollow", Off(Add<SmoothFollow>(rig)),
            "m_Zoom", Off(Add<ZoomToFit>(rig, "minimumZoom", 8f)), "m_PausedZoom", Off(Add<ZoomToFit>(rig, "minimumZoom", 10f)), "m_Input", input);
        // The menu and CamState refer to each other, so the menu's link is set once CamState
        // exists. SceneData gets its links the same way.
        Set(menu, "m_Cam", cam);
        Set(data, "m_Menu", menu);
        Set(data, "m_Camera", cam);
        Set(data, "m_Player", body);

        Stars(false);
        GameObject background = new GameObject("Background");
        Add<SpriteRenderer>(background);
        Add<FadeIn>(background, "m_Glow", new Material("glow"), "m_Plain", new Material("plain"));
        GameObject lamp = new GameObject("Lamp");
        Add<MobileGlowToggle>(lamp, "m_Glow", Child(lamp, "Glow"));
        GameObject outline = new GameObject("Outline");
        Add<SpriteRenderer>(outline);
        Add<StaticOutlineSize>(outline, "m_Outline", new Material("outline"), "m_Plain", new Material("plain"));
        Add<RemoveOnMobile>(new GameObject("Mobile only"));
        // Only level 1 gets the attached-jump hint: its text sits under the menu object, and a
        // ButtonFade on it serves as the tutorial's fade.
        if (level == 1)
        {
            GameObject hint = Child(menuObject, "Hint");
            Add<Text>(hint, "text", "Hold jump near a platform");
            Add<AttachedJumpTutorial>(new GameObject("Tutorial"), "m_AttachedJump", Add<ButtonFade>(hint), "m_Input", input, "m_Player", movement);
        }
    }

    /// <summary>
    /// The menu canvas with its pages, level buttons, settings and, in a level, the HUD and pie.
    /// </summary>
    private static GameMenu Menu(GameObject go, PlayerInput input, bool splash, bool credits)
    {
        // The canvas starts disabled, which State reports as "closed".
        Add<Canvas>(go).enabled = false;
        GameObject paused = Child(go, "Paused"), settings = Child(go, "Settings"), levelSelect = Child(go, "LevelSelect");
        // Of the pages, only the pause page starts active.
        settings.SetActive(false);
        levelSelect.SetActive(false);
        // Button i is level i+1; Secret looks up its level's button by this index.
        Button[] levels = new Button[SaveLoad.TOTAL_LEVELS];
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i] = Add<Button>(Child(levelSelect, "Level " + (i + 1)));
        }
        GameObject complete = Child(go, "Complete");
        complete.SetActive(false);
        // Alternating name/value pairs that Add writes into the GameMenu's fields.
        object[] fields =
        {
            "m_Canvas", go.GetComponent<Canvas>(), "m_EventSystem", Add<EventSystem>(go), "m_InputModule", Add<StandaloneInputModule>(go),
            "m_ResumeButton", Child(paused, "Resume"), "m_Paused", paused, "m_SettingsMenu", settings, "m_LevelSelectMenu", levelSelect,
            "m_LevelButtons", levels, "m_Stars", Add<Toggle>(Child(settings, "Stars")),
            "m_EffectsVolume", Add<Slider>(Child(settings, "Effects")), "m_MusicVolume", Add<Slider>(Child(settings, "Music")),
            "m_SecretColor", SecretColor(), "splash", splash, "credits", credits, "m_Input", input,
            "m_CompleteText", complete, "m_MobileInput", new GameObject[0],
        };
        GameMenu menu = Add<GameMenu>(go, fields);
        // Only levels get the pie and the time and count texts; the title and credits menus leave
        // those fields unset.
        if (!splash && !credits)
        {
            GameObject pie = Child(go, "Pie");
            Add<Image>(pie, "material", new Material("pie"));
            Add<Image>(Child(pie, "Glow"), "material", new Material("pie glow"));
            Set(menu, "m_Pie", pie);
            foreach (string text in new[] { "m_TimeText", "m_BestText", "m_SessionText", "m_TotalText", "m_Remaining" })
            {
                Set(menu, text, Text(go, text));
            }
        }
        return menu;
    }

    private static void Stars(bool splash)
    {
        GameObject stars = new GameObject("FallingStars");
        // Four star particle systems, each with an emitter shape 200 units wide.
        for (int i = 0; i < 4; i++)
        {
            ParticleSystem.ShapeModule shape = Add<ParticleSystem>(Child(stars, "Stars " + i)).shape;
            shape.scale = new Vector3(200f, 1f, 1f);
        }
        Add<FallingStars>(stars, "splash", splash);
    }

    private static ColorBlock SecretColor()
    {
        return new ColorBlock { normalColor = new Color(1f, .8f, .2f), highlightedColor = new Color(1f, .9f, .5f) };
    }

    private static Rigidbody2D Box(GameObject go, Vector2 position, Vector2 size, RigidbodyType2D type)
    {
        go.transform.position = position;
        Add<BoxCollider2D>(go, "size", size);
        // Sets the position, adds a collider of the given size, then adds the body and returns it.
        return Add<Rigidbody2D>(go, "bodyType", type);
    }

    private static AudioSource Source(GameObject go, string clip, bool loop)
    {
        // Every source starts at volume 0.4. A null clip name gives a source without a clip.
        return Add<AudioSource>(go, "clip", clip == null ? null : new AudioClip(clip), "loop", loop, "volume", .4f);
    }

    private static Text Text(GameObject parent, string name)
    {
        return Add<Text>(Child(parent, name));
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        // Placed at its parent's position.
        child.transform.localPosition = Vector3.zero;
        return child;
    }

    private static T Off<T>(T behaviour) where T : Behaviour
    {
        behaviour.enabled = false;
        return behaviour;
    }

    /// <summary>
    /// Adds a component and fills its fields from name, value pairs, as the engine fills serialized fields.
    /// </summary>
    public static T Add<T>(GameObject go, params object[] fields) where T : Component, new()
    {
        T component = go.AddComponent<T>();
        // Reads pairs, so an odd count of arguments makes fields[i + 1] throw
        // IndexOutOfRangeException. A wrongly typed value fails inside Set.
        for (int i = 0; i < fields.Length; i += 2)
        {
            Set(component, (string)fields[i], fields[i + 1]);
        }
        return component;
    }

    public static void Set(object target, string name, object value)
    {
        // Member throws when neither a field nor a property exists, so property is never null in
        // the else branch.
        Member(target.GetType(), name, out FieldInfo field, out PropertyInfo property);
        if (field != null)
        {
            field.SetValue(target, value);
        }
        else
        {
            property.SetValue(target, value);
        }
    }

    public static object Get(object target, string name)
    {
        Member(target.GetType(), name, out FieldInfo field, out PropertyInfo property);
        return field != null ? field.GetValue(target) : property.GetValue(target);
    }

    private static void Member(Type type, string name, out FieldInfo field, out PropertyInfo property)
    {
        const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        // Walks from the object's own type up through its base types. DeclaredOnly checks each
        // level separately, which lets private fields declared on base classes be found. The
        // nearest type wins, and at one level a field wins over a property.
        for (; type != null; type = type.BaseType)
        {
            field = type.GetField(name, FLAGS);
            property = type.GetProperty(name, FLAGS);
            if (field != null || property != null)
            {
                return;
            }
        }
        throw new MissingMemberException(name);
    }
}
