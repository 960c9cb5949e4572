// Test helpers: a fresh host for each test, scenes started through the example's builders, and
// input given as a user would.
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play
{
    protected Play()
    {
        Host.Reset();
        Scenes.Register();
    }

    protected static void Start(string scene) { Host.Start(scene); }

    /// <summary>Holds the keys for the frames, then releases them for one frame.</summary>
    protected static void Press(int frames, params KeyCode[] keys)
    {
        Host.Hold(keys);
        Host.Run(frames);
        Host.Hold();
        Host.Run(1);
    }

    protected static void Frames(int n) { Host.Run(n); }

    protected static T Script<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

    protected static Host.GuiItem Drawn(string text) { return Host.Gui.FirstOrDefault(g => g.text == text); }

    /// <summary>Clicks at a GUI point: the button goes down for a frame, then comes up.</summary>
    protected static void Click(float x, float y, params KeyCode[] held)
    {
        Host.Mouse(x, y);
        Press(1, held.Append(KeyCode.Mouse0).ToArray());
    }

    protected static void Click(string text)
    {
        Rect r = Drawn(text).rect;
        Click(r.x + r.width / 2, r.y + r.height / 2);
    }
}
