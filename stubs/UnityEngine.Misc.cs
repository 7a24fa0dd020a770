// Stand-in for the rest of the UnityEngine API the game calls: Input (pressed by the host), Time, Debug
// (standard output and error), PlayerPrefs (in memory), Application, SystemInfo, and components that only
// hold state here because nothing is drawn or heard: renderers, audio, animator, canvas, UI and video.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        static HashSet<string> pressed = new HashSet<string>(), next = new HashSet<string>();
        /// <summary>The pointer, given in table coordinates: the host has no screen or camera.</summary>
        public static Vector3 mousePosition { get; set; }
        public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key.ToString()); }
        public static bool GetButtonDown(string buttonName) { return pressed.Contains(buttonName); }
        /// <summary>Presses a key or a button for the next frame.</summary>
        public static void Press(string keyOrButton) { next.Add(keyOrButton); }
        internal static void BeginFrame() { pressed = next; next = new HashSet<string>(); }
        internal static void EndFrame() { pressed.Clear(); }
    }

    public static class Time
    {
        public static float deltaTime, time;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
    }

    public static class Debug
    {
        static string last;
        static int repeats;
        /// <summary>
        /// isDebugBuild is always false in this stub, while Unity gives true in the Editor and in
        /// development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        /// <summary>Prints to standard output; a line repeated at once is counted, not printed again.</summary>
        public static void Log(object message)
        {
            string line = message == null ? "Null" : message.ToString();
            if (line == last) { repeats++; return; }
            Flush();
            last = line;
            Console.WriteLine(line);
        }
        public static void LogError(object message)
        {
            Flush();
            last = null;
            Console.Error.WriteLine(message);
        }
        public static void Flush()
        {
            if (repeats > 0) Console.WriteLine("  (the line above " + repeats + " more times)");
            repeats = 0;
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static void SetString(string key, string value) { values[key] = value; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) ? (string)v : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) ? (int)v : defaultValue; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteAll() { values.Clear(); }
    }

    public static class Application
    {
        /// <summary>
        /// The version is fixed here, whereas Unity reports the version set for the project.
        /// </summary>
        public static string version { get { return "1.0"; } }
        /// <summary>
        /// Quit only logs and raises the engine's quit flag here, while Unity closes the
        /// application.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); Engine.quitRequested = true; }
        /// <summary>
        /// OpenURL only logs the address here, while Unity opens it in a browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant(); }
        }
    }

    public class Texture : Object { }
    public class Sprite : Object { }

    public class Material
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public void SetTexture(string name, Texture value) { textures[name] = value; }
    }

    public class Renderer : Behaviour { public Material material = new Material(); }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Sprite sprite; }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Play sets isPlaying until Stop is called, so it never turns false on its own as Unity's
        /// does when a clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) ? (int)v : 0; }
    }

    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public class GraphicRaycaster : Behaviour { }
    public class VerticalLayoutGroup : Behaviour { }
    public class Text : Behaviour { public string text = ""; }
    public class InputField : Behaviour { public string text = ""; }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public bool interactable = true;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        public bool IsActive() { return enabled && gameObject.activeInHierarchy; }
    }
}

namespace UnityEngine.Video
{
    /// <summary>Nothing is decoded: Prepare completes on the next frame.</summary>
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler prepareCompleted;
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public void Prepare() { Engine.Post(() => { isPrepared = true; prepareCompleted?.Invoke(this); }); }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
