// Stand-in for the Unity engine: the host-facing members of the stand-in's own (not Unity's) that the
// example and the tests use to register and start scenes, run frames, give input and read what the
// GUI drew, which sounds played and which particles were emitted.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Host
    {
        public class GuiItem
        {
            public string kind, text;
            public Rect rect;
        }

        public static readonly List<string> Sounds = new List<string>(), Particles = new List<string>();
        public static readonly List<string> Errors = new List<string>(), Loaded = new List<string>();
        /// <summary>What the GUI drew in the last frame.</summary>
        public static readonly List<GuiItem> Gui = new List<GuiItem>();

        public static void Register(string scene, Action build) { Engine.scenes[scene] = build; }

        public static void Start(string scene)
        {
            Engine.pendingLevel = scene;
            Engine.Load();
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++) Engine.Frame();
        }

        /// <summary>The keys and mouse buttons held from the next frame on.</summary>
        public static void Hold(params KeyCode[] keys)
        {
            Input.held.Clear();
            Input.held.UnionWith(keys);
        }

        /// <summary>The mouse position in GUI pixels, from the top-left corner.</summary>
        public static void Mouse(float x, float y) { Input.mouse = new Vector3(x, Screen.height - y, 0); }

        /// <summary>Scroll for the next frame only.</summary>
        public static void Scroll(float value) { Input.scroll = value; }

        /// <summary>Characters typed one a frame; '\b' is backspace.</summary>
        public static void Type(string text)
        {
            foreach (char c in text) GUI.typed.Enqueue(c);
        }

        /// <summary>An object held outside the scene, to be cloned with Instantiate.</summary>
        public static GameObject Prefab(string name) { return new GameObject(name) { isPrefab = true }; }

        public static void Reset()
        {
            Engine.Clear();
            Engine.now = 0;
            Engine.frame = 0;
            Engine.pendingLevel = null;
            Time.timeScale = 1;
            Input.Reset();
            GUI.typed.Clear();
            GUI.focus = null;
            PlayerPrefs.values.Clear();
            Resources.editorAssets.Clear();
            Physics.touching.Clear();
            Random.rng = new System.Random(1);
            foreach (List<string> list in new[] { Sounds, Particles, Errors, Loaded }) list.Clear();
            Gui.Clear();
        }
    }
}
