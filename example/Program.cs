// The start: plays Unity's part for the game's scripts. It builds the scene named on the command
// line, runs the frames of the input script read on standard input, and prints the game's log, the
// HUD once a second and the scenes loaded.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Shmupfest.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Any scene name other than "credits" builds the game scene; a second argument names
            // the difficulty preset.
            var scene = args.Length > 0 ? args[0] : "game";
            // With a fixed seed, every run with the same script draws the same random values.
            UnityEngine.Random.InitState(1);
            // Host.Scenes is filled with the "Game" and "Credits" builders; the stop check below
            // tests LoadedLevel against those keys.
            Scenes.Register();
            if (scene == "credits")
            {
                Scenes.BuildCredits();
                foreach (var text in UnityEngine.Object.FindObjectsOfType<TextMesh>()) Console.WriteLine("CREDITS - " + text.gameObject.transform.parent.name + ": " + text.text);
            }
            else Scenes.BuildGame(args.Length > 1 ? args[1] : null);

            // Only redirected input is read as a script; from a terminal the script starts empty.
            var input = Console.IsInputRedirected ? ReadScript(Console.In) : new List<(int, string[])>();
            // An empty script becomes 3600 idle frames, a minute at the 60 frames a second the HUD
            // counts with.
            if (input.Count == 0) input.Add((3600, new string[0]));
            // Zero means no stop is scheduled yet.
            var stopAt = 0;
            foreach (var (frames, held) in input)
                for (int i = 0; i < frames; i++)
                {
                    // The held keys are set before each frame, so the frame's scripts see them.
                    Input.Hold(held);
                    Host.Frame();
                    PrintEffects();
                    if (Time.frameCount % 60 == 0) PrintHud();
                    // A scene with no builder schedules the stop once: "Menu" loaded at frame 500
                    // sets stopAt to 560, and frame 560 ends the run.
                    if (stopAt == 0 && Host.LoadedLevel != null && !Host.Scenes.ContainsKey(Host.LoadedLevel)) stopAt = Time.frameCount + 60;
                    if (Time.frameCount == stopAt)
                    {
                        Console.WriteLine("Stopped: the game went on to the " + Host.LoadedLevel + " scene a second ago.");
                        // The exit code is 1 when any error was logged.
                        return Host.Errors == 0 ? 0 : 1;
                    }
                }
            Console.WriteLine("Stopped: end of input. Errors logged: " + Host.Errors);
            return Host.Errors == 0 ? 0 : 1;
        }

        /// <summary>Each line: a frame count, then what is held for those frames; '#' starts a comment.</summary>
        public static List<(int frames, string[] held)> ReadScript(System.IO.TextReader reader)
        {
            var script = new List<(int, string[])>();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Everything after '#' is dropped and the rest is split on spaces and tabs: "10 Up
                // Space # go" gives (10, ["Up", "Space"]). Blank lines are skipped, and a first
                // word that is not an integer makes int.Parse throw.
                var words = line.Split('#')[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 0) script.Add((int.Parse(words[0]), words.Skip(1).ToArray()));
            }
            return script;
        }

        /// <summary>
        /// "Bonus" is the bonus prefab and "bonus" the effect; the comparison is case-sensitive.
        /// </summary>
        static readonly string[] shown = { "score", "level up", "warning boss", "Bonus", "bonus", "Warpzone", "game over" };
        /// <summary>
        /// HashSet.Add returns false for an object already in the set, so each clone prints once.
        /// The set is never cleared.
        /// </summary>
        static readonly HashSet<GameObject> seen = new HashSet<GameObject>();

        /// <summary>The effects and objects of note made this frame, with their text.</summary>
        static void PrintEffects()
        {
            // Sprite effects have no TextMesh, so the null-conditional leaves their text empty.
            foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>())
                if (t.name.EndsWith("(Clone)") && shown.Contains(t.name.Replace("(Clone)", "")) && seen.Add(t.gameObject))
                    Console.WriteLine("SHOWN [" + Time.frameCount + "] " + t.name.Replace("(Clone)", "") + " " + t.GetComponent<TextMesh>()?.text + " at " + (Vector2)t.position);
        }

        static void PrintHud()
        {
            // Textures named "white" are left out, as are those lying wholly left or right of the
            // screen. Widths print with at most one decimal: 40 gives "40" and 37.5 gives "37.5".
            var bars = Host.Textures.Where(t => t.texture != null && t.texture.name != "white" && t.rect.x < Screen.width && t.rect.xMax > 0).Select(t => t.texture.name + " " + t.rect.width.ToString("0.#"));
            var enemies = UnityEngine.Object.FindObjectsOfType<Fenrirex.Shmupfest.GenericEnemyScript>().Count(e => e.HasSpawned);
            var hud = Host.Labels.Concat(bars).Concat(enemies > 0 ? new[] { "enemies in flight " + enemies } : new string[0]).ToList();
            // Integer division turns frame 120 into "2s"; nothing prints when labels, bars and
            // enemies are all empty.
            if (hud.Count > 0) Console.WriteLine("HUD [" + Time.frameCount / 60 + "s] " + string.Join(" | ", hud) + (Time.timeScale == 0 ? " | (paused)" : ""));
        }
    }
}
