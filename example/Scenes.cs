// The object layouts that Unity's scene files would hold, built in code with the project's classes
// and the blank art. Objects are built inactive and woken together once their fields are set.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The objects whose positions the example prints for the running scene.</summary>
    public static string[] Watched = new string[0];
    static readonly List<GameObject> roots = new List<GameObject>();

    public static void Register()
    {
        Host.Register("Splash", Splash);
        Host.Register("Title", Title);
        Host.Register("Level1", Level1);
        Host.Register("Level1Auto", Level1Auto);
        Host.Register("Editor", Editor);
        Host.Register("Platform", Platform);
        Host.Register("Yard", PlayerYard);
    }

    /// <summary>A new object under the parent, or a new inactive root woken by Wake.</summary>
    static GameObject Obj(string name, Transform parent, Vector3 position, Vector3 scale)
    {
        GameObject go = new GameObject(name);
        if (parent)
            go.transform.parent = parent;
        else
        {
            go.active = false;
            roots.Add(go);
        }
        go.transform.localPosition = position;
        go.transform.localScale = scale;
        return go;
    }

    static GameObject Obj(string name, Transform parent) { return Obj(name, parent, Vector3.zero, new Vector3(1, 1, 1)); }

    static void Wake(params string[] watched)
    {
        Watched = watched;
        foreach (GameObject go in roots) go.active = true;
        roots.Clear();
    }

    /// <summary>The main camera with a SoundLibrary whose children are the sounds the scripts play.</summary>
    static GameObject MainCamera()
    {
        GameObject cam = Obj("Main Camera", null, new Vector3(0, 0, -500), new Vector3(1, 1, 1));
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<AudioSource>();
        cam.AddComponent<SoundLibrary>();
        foreach (string sound in new[] { "Laser", "Death", "Explode", "Coin", "Hit", "WallHit", "Jump", "HighJump", "Throw" })
            Obj(sound, cam.transform).AddComponent<AudioSource>();
        return cam;
    }

    /// <summary>A full splash image that fades out after a second, then the title.</summary>
    public static void Splash()
    {
        GameObject splash = Obj("Splash", null);
        splash.AddComponent<GUITexture>().color = Color.white;
        FadeOut fade = splash.AddComponent<FadeOut>();
        fade.delay = 1;
        fade.duration = 1;
        LoadLevelAfter after = splash.AddComponent<LoadLevelAfter>();
        after.levelname = "Title";
        after.time = 3;
        Wake("Splash");
    }

    public static void Title()
    {
        MainCamera();
        GameObject title = Obj("Title", null);
        Title script = title.AddComponent<Title>();
        script.HowToPlay = Obj("HowToPlay", title.transform);
        script.Credits = Obj("Credits", title.transform);
        script.Credits.active = false;
        for (int i = 0; i < 4; i++)
            Obj("Bullet" + i, title.transform, new Vector3(i * 20 - 30, 0, 0), new Vector3(4, 4, 4)).AddComponent<Bullet>();
        Wake("HowToPlay", "Credits", "Bullet0");
    }
}
