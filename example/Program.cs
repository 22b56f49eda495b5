/*
 * Runs the title screen from standard input. Main builds the scene once with TitleScene.Build,
 * steps the engine and prints the state through Show. Each later line goes to Press. Press works
 * only on panels that Unity reports as active: it either sets a public Slider field or calls a
 * public method by reflection, with Argument converting the one word that method may take. Show
 * prints and then empties two logs, the scenes collected by the sceneLoaded handler and the sounds
 * played.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs the title screen in the console: prints what the screen shows, then takes one button
/// press per input line ("CallOptions", "SelectFile 1", "CallClose AudioPanel", "musicSlider 0.15")
/// on the open panel, until the game quits or the input ends.
/// </summary>
public static class Program
{
    static TitleScene sScene;
    static readonly List<string> sLoaded = new List<string>();

    public static void Main()
    {
        SceneManager.sceneLoaded += (scene, mode) => sLoaded.Add(scene.name + (mode == LoadSceneMode.Additive ? " (additive)" : ""));
        sScene = TitleScene.Build();
        EngineLoop.Step(1f / 60f);
        Show();
        EngineLoop.Run(4f);
        Show();
        string line;
        // The camera test is Unity's destroyed-object check, and both tests run before ReadLine,
        // so once the title scene is gone or Quit was called no further line is read.
        while (sScene.titleCamera && !Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            // Extra spaces are dropped, so a blank line yields no words and is skipped without an
            // echo.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (Console.IsInputRedirected) Console.WriteLine("> " + line.Trim());
            string error = Press(words);
            // A rejected press advances no time and prints no state.
            if (error != null)
            {
                Console.WriteLine(error);
                continue;
            }
            EngineLoop.Run(1.5f);
            Show();
        }
        if (Application.quitRequested) Console.WriteLine("Application.Quit: the game ends.");
    }

    static PanelBehavior[] Open()
    {
        // Closed panels are inactive and FindObjectsOfType skips inactive objects, so only opened
        // panels come back.
        return UnityEngine.Object.FindObjectsOfType<PanelBehavior>();
    }

    /// <summary>Calls the open panel's public method of that name, or sets one of its sliders.</summary>
    static string Press(string[] words)
    {
        // Panels are tried in the order Unity returns them, and the first match wins; for
        // "musicSlider 0.15" the Slider field is found and its value set to 0.15.
        foreach (PanelBehavior panel in Open())
        {
            FieldInfo field = panel.GetType().GetField(words[0]);
            if (field != null && field.FieldType == typeof(Slider) && words.Length == 2
                && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float v))
            {
                ((Slider)field.GetValue(panel)).value = v;
                return null;
            }
            // Methods are matched by name and word count; for "CallClose AudioPanel" a
            // one-parameter CallClose is tried, and if Argument returns null for its parameter
            // type the search goes on to the next method.
            foreach (MethodInfo m in panel.GetType().GetMethods())
            {
                ParameterInfo[] ps = m.GetParameters();
                if (m.Name != words[0] || ps.Length != words.Length - 1) continue;
                object[] args = new object[ps.Length];
                if (ps.Length == 1 && (args[0] = Argument(ps[0].ParameterType, words[1])) == null) continue;
                try { m.Invoke(panel, args); }
                catch (TargetInvocationException e) { return words[0] + " failed: " + e.InnerException.Message; }
                return null;
            }
        }
        return "The open panel has no " + string.Join(" ", words) + ".";
    }

    static object Argument(Type type, string word)
    {
        // Null means the word does not fit this type, which lets Press try another overload;
        // floats parse with the invariant culture, so "0.15" is read with a dot on any machine.
        if (type == typeof(int)) return int.TryParse(word, out int i) ? i : null;
        if (type == typeof(float)) return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : null;
        PanelBehavior panel = Array.Find(sScene.panels, p => p.name == word);
        return panel && type.IsInstanceOfType(panel) ? panel : null;
    }

    static void Show()
    {
        PanelBehavior[] open = Open();
        if (open.Length == 0 && sScene.titleCamera) Console.WriteLine("(no panel open)");
        foreach (PanelBehavior panel in open)
        {
            List<string> texts = new List<string>();
            // Inactive children such as hidden tutorial pages are skipped. A Text whose name
            // equals its text prints once ("Back"), otherwise both are printed ("Erase 1: Erase").
            foreach (Text t in panel.GetComponentsInChildren<Text>())
                texts.Add(t.name == t.text ? t.text : t.name + ": " + t.text);
            Console.WriteLine("[" + panel.name + "] " + string.Join(" | ", texts));
        }
        if (AudioSource.playLog.Count > 0) Console.WriteLine("sounds: " + string.Join(", ", AudioSource.playLog));
        AudioSource.playLog.Clear();
        if (sLoaded.Count > 0) Console.WriteLine("scenes loaded: " + string.Join(", ", sLoaded));
        sLoaded.Clear();
        if (!sScene.titleCamera)
        {
            Console.WriteLine("The title screen is gone: the game goes on in MasterScene, which this example does not build.");
            return;
        }
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "screen: black overlay {0:0.00}, music volume {1:0.00}, logo {2}, intro text animated {3}x",
            sScene.faderPanelFG.color.a, sScene.music.volume, sScene.logo.triggers.Count > 0 ? string.Join(",", sScene.logo.triggers) : "hidden",
            sScene.kgText.AnimationManager.playCount));
    }
}
