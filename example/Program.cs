// The console host: Unity's part here. It builds scene 0 on the stand-in engine, then reads commands from
// standard input (wait, click, hover, leave, drag, look) and runs frames of 1/30 s after each.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Main points the engine at the Resources and Scenes folders beside the executable, queues scene 0
/// and runs one frame so that the scene exists. It then treats each input line as a command: it
/// echoes the line, resolves the second word to an active object, drives EventSystem, and runs one
/// more frame. Look walks the live hierarchy and prints what each active object shows.
/// </summary>
static class Program
{
    /// <summary>
    /// Every frame has this fixed length, so Time.time moves in steps of 1/30 s and timed waits end
    /// on the first frame at or past their time.
    /// </summary>
    const float FrameTime = 1f / 30;

    static void Main()
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Engine.ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
        Engine.ScenesFolder = Path.Combine(AppContext.BaseDirectory, "Scenes");
        // LoadScene only queues the index; the RunFrame below builds the scene, then sends Start.
        SceneManager.LoadScene(0);
        Engine.RunFrame(FrameTime);

        string line;
        // Quit is checked before each read, so a script quitting during a frame ends the loop with
        // the rest of the input unread.
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            Console.WriteLine("> " + line);
            var target = words.Length > 1 ? GameObject.Find(words[1]) : null;
            // For wait the second word is a number, so only other commands need a resolved object;
            // a bad path prints a note and runs no frame.
            if (words.Length > 1 && words[0] != "wait" && target == null)
            {
                Console.WriteLine("no active object " + words[1]);
                continue;
            }
            switch (words[0])
            {
                case "wait":
                    // Counts frames by summed time: wait 1 runs about 30 frames, stopping early
                    // once Quit is requested; continue skips the shared frame at the end.
                    for (float t = 0; t < float.Parse(words[1], CultureInfo.InvariantCulture) && !Application.QuitRequested; t += FrameTime)
                        Engine.RunFrame(FrameTime);
                    continue;
                case "click": EventSystem.Press(target); EventSystem.Release(target); break;
                case "hover": EventSystem.Hover(target); break;
                case "leave": EventSystem.Leave(target); break;
                case "drag":
                    EventSystem.Press(target);
                    // One frame passes between press and release, so a non-UI source gets
                    // OnMouseDrag; if the destination is missing, the press stays held.
                    Engine.RunFrame(FrameTime);
                    var over = GameObject.Find(words[2]);
                    if (over != null) EventSystem.Release(over);
                    else Console.WriteLine("no active object " + words[2]);
                    break;
                case "look": Look(); continue;
                default: Console.WriteLine("commands: wait SECONDS, click PATH, hover PATH, leave PATH, drag FROM TO, look"); continue;
            }
            // Click, hover, leave and drag end with one frame, so queued destruction and new Start
            // calls happen before the next command; look and unknown commands skip it.
            Engine.RunFrame(FrameTime);
        }
    }

    static void Look()
    {
        foreach (var go in Engine.SceneObjects.Where(o => o.activeInHierarchy))
        {
            var path = go.name;
            // Prefixes each ancestor's name, so an object C under B under A prints as A/B/C.
            for (var t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
            if (go.TryGetComponent(out Text text)) Console.WriteLine($"{path}: {text.text.Replace("\n", "\\n")}");
            // The value shows at most one decimal, so 2.5 of 10 prints 2.5/10 and 3 of 10 prints
            // 3/10.
            if (go.TryGetComponent(out Slider slider)) Console.WriteLine($"{path}: {slider.value:0.#}/{slider.maxValue}");
            if (go.TryGetComponent(out Image image) && image.sprite != null) Console.WriteLine($"{path}: [{image.sprite.name}]");
            // When track 0 has no entry, GetCurrent gives null and the parentheses print empty.
            if (go.TryGetComponent(out Spine.Unity.SkeletonGraphic clown)) Console.WriteLine($"{path}: ({clown.AnimationState.GetCurrent(0)?.Animation.Name})");
        }
    }
}
