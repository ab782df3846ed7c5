// Plays the engine's part: builds the scenes (Scenes.cs), drives frames and takes typed commands,
// one a line, until quit, the end of the input or Application.Quit.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;

bool quit = false;
Application.quitting += () => quit = true;
Scenes.Start();
string line;
// Input ends on the quit flag, on end of input, where ReadLine gives null, or on a line that trims
// to quit, so a padded quit stops it too.
while (!quit && (line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    try
    {
        Commands.Run(line);
    }
    catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
    {
        // Only these two input errors are caught: FormatException when float.Parse or
        // Convert.ChangeType meets text that does not parse, and IndexOutOfRangeException when a
        // command lacks a word. Anything else escapes the loop.
        Console.WriteLine("Bad line: " + line);
    }
}

public static class Commands
{
    public static void Run(string line)
    {
        // Empty entries are dropped, so extra spaces are harmless, and a blank line gives no
        // words, which the null case ignores.
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (w.FirstOrDefault())
        {
            case null:
                break;
            case "wait":
                // Seconds become whole frames, rounded: wait 0.5 runs 32 frames of 1/64 second,
                // and wait 0.005 rounds 0.32 to 0 and runs none.
                for (int i = (int)Math.Round(float.Parse(w[1]) / Engine.frameTime); i > 0; i--) Engine.Frame();
                break;
            case "key":
                // Engine.Frame clears the key and the click at its end, so scripts see them only
                // in this one frame.
                Engine.key = w[1];
                Engine.Frame();
                break;
            case "mouse":
                Input.mousePosition = new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0);
                break;
            case "click":
                Engine.click = true;
                Engine.Frame();
                break;
            case "hold":
            case "release":
                // fire2 stays set until the opposite command, so it spans any waits in between.
                Engine.fire2 = w[0] == "hold";
                break;
            case "call":
                Call(w[1], w[2], w.Length > 3 ? w[3] : null);
                break;
            case "show":
                Show(w.Length > 1 ? w[1] : "");
                break;
            default:
                Console.WriteLine("No command " + w[0]);
                break;
        }
    }

    // What a UI button's OnClick does: the public method on a component of the named object.
    static void Call(string objectName, string methodName, string arg)
    {
        var go = Engine.scene.FirstOrDefault(g => g.name == objectName);
        // GetMethod with a name alone finds public methods only, and the first component that has
        // one is used.
        var target = go?.GetComponents<Component>().FirstOrDefault(c => c.GetType().GetMethod(methodName) != null);
        if (target == null)
        {
            Console.WriteLine(go == null ? "No loaded object " + objectName : objectName + " has no method " + methodName);
            return;
        }
        var method = target.GetType().GetMethod(methodName);
        // Every parameter is converted from the same word, so call GameManager Hero true passes
        // the bool true; a method without parameters ignores the word.
        var args = method.GetParameters().Select(p => Convert.ChangeType(arg, p.ParameterType)).ToArray();
        Engine.Invoke(target, method, args);
    }

    static void Show(string prefix)
    {
        foreach (var g in Engine.scene.Where(g => g.name.StartsWith(prefix)))
        {
            var t = g.transform;
            Console.WriteLine($"{g.name}: active {g.activeSelf}, position {t.position}, rotation z {t.rotation.eulerAngles.z}, scale {t.localScale}");
            // Skip(1) leaves out the Transform, which the GameObject constructor adds first.
            foreach (var c in g.GetComponents<Component>().Skip(1))
            {
                var fields = c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
                Console.WriteLine($"  {c.GetType().Name}: " + string.Join(", ", fields.Select(f => f.Name + " " + Format(f.GetValue(c)))));
            }
        }
    }

    /// <summary>
    /// Strings are matched before IEnumerable because a string is also a sequence of chars;
    /// collections show at most 8 items, each formatted the same way.
    /// </summary>
    static string Format(object value) => value switch
    {
        null => "none",
        string s => s,
        IEnumerable e => "[" + string.Join(", ", e.Cast<object>().Take(8).Select(Format)) + "]",
        _ => value.ToString(),
    };
}
