// The host's part: builds the named scene and runs it. Each line of standard input is an optional
// count of frames, then what is held (KeyCode names), "@x,y" for the mouse in GUI pixels,
// "scroll=V" for the wheel, and a '"' after which the rest of the line is typed ("\b" is backspace).
// After each line it prints what changed on the "screen".
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        Scenes.Register();
        string scene = args.Length > 0 ? args[0] : "Title";
        Host.Start(scene);
        if (Host.Loaded.Count == 0)
        {
            Console.WriteLine("no scene " + scene);
            return 1;
        }
        Display screen = new Display();
        screen.Show();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Run(line);
            screen.Show();
        }
        return 0;
    }

    static void Run(string line)
    {
        int quote = line.IndexOf('"');
        if (quote >= 0)
        {
            Host.Type(line.Substring(quote + 1).TrimEnd('"').Replace("\\b", "\b"));
            line = line.Substring(0, quote);
        }
        int frames = 1;
        List<KeyCode> keys = new List<KeyCode>();
        foreach (string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            KeyCode key;
            int count;
            if (int.TryParse(word, out count))
            {
                frames = count;
                continue;
            }
            if (word.StartsWith("@"))
            {
                string[] xy = word.Substring(1).Split(',');
                Host.Mouse(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
            }
            else if (word.StartsWith("scroll=")) Host.Scroll(float.Parse(word.Substring(7), CultureInfo.InvariantCulture));
            else if (Enum.TryParse(word, true, out key)) keys.Add(key);
            else Console.WriteLine("? " + word);
        }
        Host.Hold(keys.ToArray());
        Host.Run(Math.Max(frames, 1));
    }

    /// <summary>Prints what changed since the last look: scene, sounds, particles, GUI text, watched objects
    /// (position, GUITexture alpha, texture).</summary>
    class Display
    {
        int loaded, sounds, particles, errors;
        string gui, positions;
        List<string> shown = new List<string>();

        public void Show()
        {
            for (; loaded < Host.Loaded.Count; loaded++) Console.WriteLine("scene: " + Host.Loaded[loaded]);
            Print("sounds", Host.Sounds, ref sounds);
            Print("particles", Host.Particles, ref particles);
            Print("errors", Host.Errors, ref errors);
            List<string> texts = new List<string>();
            foreach (Host.GuiItem item in Host.Gui)
                if (item.kind != "texture" && item.text.Length > 0) texts.Add(item.text.Replace("\n", " "));
            string line = string.Join(" | ", texts);
            if (line != gui && line.Length > 0) Console.WriteLine("gui: " + (line.Length > 200 ? Changes(shown, texts) : line));
            gui = line;
            shown = texts;
            List<string> where = new List<string>();
            foreach (string name in Scenes.Watched)
            {
                GameObject go = GameObject.Find(name);
                where.Add(name + " " + (go ? go.transform.position + Looks(go) : "hidden"));
            }
            Changed("", string.Join("  ", where), ref positions);
        }

        /// <summary>The GUITexture's alpha and the texture on the renderer's material, where the object has them.</summary>
        static string Looks(GameObject go)
        {
            string looks = go.guiTexture ? " alpha " + Math.Round(go.guiTexture.color.a, 2).ToString(CultureInfo.InvariantCulture) : "";
            return go.renderer && go.renderer.material.mainTexture ? looks + " " + go.renderer.material.mainTexture.name : looks;
        }

        /// <summary>The new entries, a run of the same one shown once with its count ("Laser x12").</summary>
        static void Print(string what, List<string> list, ref int seen)
        {
            List<string> items = new List<string>();
            for (int i = seen; i < list.Count; i++)
            {
                int n = 1;
                for (; i + 1 < list.Count && list[i + 1] == list[i]; i++) n++;
                items.Add(n > 1 ? list[i] + " x" + n : list[i]);
            }
            if (items.Count > 0) Console.WriteLine(what + ": " + string.Join(", ", items));
            seen = list.Count;
        }

        /// <summary>A long GUI line shows only the texts that changed, "…" standing for those kept before and after.</summary>
        static string Changes(List<string> last, List<string> now)
        {
            int head = 0, tail = 0;
            while (head < last.Count && head < now.Count && last[head] == now[head]) head++;
            while (tail < last.Count - head && tail < now.Count - head && last[last.Count - 1 - tail] == now[now.Count - 1 - tail]) tail++;
            List<string> mid = now.GetRange(head, now.Count - head - tail);
            if (mid.Count == 0) mid.Add("gone: " + string.Join(" | ", last.GetRange(head, last.Count - head - tail)));
            return (head > 0 ? "… | " : "") + string.Join(" | ", mid) + (tail > 0 ? " | …" : "");
        }

        static void Changed(string what, string now, ref string last)
        {
            if (now != last && now.Length > 0) Console.WriteLine(what + now);
            last = now;
        }
    }
}
