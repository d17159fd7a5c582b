// Stand-in for the Unity engine: rendering, particles, audio, application and JSON keep state only,
// so that the host can print it.
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public Material(string name) { this.name = name; }

        public void SetColor(string property, Color color) { m_Colors[property] = color; }
        public Color GetColor(string property) { return m_Colors.TryGetValue(property, out Color c) ? c : Color.white; }
        public void SetFloat(string property, float value) { m_Floats[property] = value; }
        public float GetFloat(string property) { return m_Floats.TryGetValue(property, out float f) ? f : 0f; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        /// <summary>
        /// Aspect is a fixed 16:9 field here, whereas Unity derives a camera's aspect from its
        /// screen or target size.
        /// </summary>
        public float aspect = 16f / 9f;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        private bool m_Playing;
        internal MinMaxCurve m_Rate;
        internal Vector3 m_Scale = new Vector3(1f, 1f, 1f);

        public bool isPlaying { get { return m_Playing && gameObject.activeInHierarchy; } }
        public bool isEmitting { get { return isPlaying; } }
        public EmissionModule emission { get { return new EmissionModule { m_System = this }; } }
        public ShapeModule shape { get { return new ShapeModule { m_System = this }; } }

        // An inactive system does not start.
        public void Play() { m_Playing = gameObject.activeInHierarchy; }
        /// <summary>
        /// Play and Stop affect only this system, while Unity's versions reach child systems too by
        /// default.
        /// </summary>
        public void Stop() { m_Playing = false; }

        public struct MinMaxCurve
        {
            public float constant;
        }

        public struct EmissionModule
        {
            internal ParticleSystem m_System;
            public MinMaxCurve rateOverTime { get { return m_System.m_Rate; } set { m_System.m_Rate = value; } }
        }

        public struct ShapeModule
        {
            internal ParticleSystem m_System;
            public Vector3 scale { get { return m_System.m_Scale; } set { m_System.m_Scale = value; } }
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        private bool m_Playing;
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public readonly List<string> played = new List<string>();      // Names of the clips played, oldest first.

        public bool isPlaying { get { return m_Playing; } }

        public void Play()
        {
            m_Playing = true;
            played.Add(clip.name);
        }

        public void Stop() { m_Playing = false; }
        public void PlayOneShot(AudioClip oneShot) { played.Add(oneShot.name); }
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class Application
    {
        public static string persistentDataPath = ".";
        public static bool quitRequested;
        public static string openedURL;

        /// <summary>
        /// Quit and OpenURL only record the request here; Unity quits the player and opens the
        /// link.
        /// </summary>
        public static void Quit() { quitRequested = true; }
        public static void OpenURL(string url) { openedURL = url; }

        internal static void Reset()
        {
            quitRequested = false;
            openedURL = null;
        }
    }

    /// <summary>
    /// Hands on to System.Text.Json with public fields.
    /// </summary>
    public static class JsonUtility
    {
        /// <summary>
        /// IncludeFields writes public fields as Unity's JsonUtility does, but public properties
        /// are written too, which Unity skips.
        /// </summary>
        private static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), s_Options); }
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, s_Options); }
    }
}
