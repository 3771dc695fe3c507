using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part only. Loads the first scene, steps the player loop (up to 10 s or until the
/// game quits) and prints what the player sees: screens and panels shown, texts set, bars filled, and the log.
/// Usage: dotnet run --project example [data folder]
/// </summary>
public static class Program
{
    static readonly Dictionary<string, Func<string>> probes = new Dictionary<string, Func<string>>();
    static readonly Dictionary<string, string> seen = new Dictionary<string, string>();
    static int scene = -1;

    public static int Main(string[] args)
    {
        string data = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "carfootball-example");
        EngineHost.Reset(data);
        Console.WriteLine("Player data in " + data + (PlayerPrefs.HasKey("Pstats") ? " (saved profile found)" : " (no saved profile: a new one is made)"));
        Scenes.Register();
        EngineHost.LoadScene(Scenes.Loading);
        Look();
        for (int frame = 0; frame < 500 && !EngineHost.QuitRequested; frame++)
        {
            EngineHost.Frame();
            Look();
        }
        Console.WriteLine(string.Format("[{0,5:0.00}s] {1}", Time.time, EngineHost.QuitRequested ? "the game quit" : "still running"));
        if (Scenes.Ui)
        {
            ProfileManager.PlayerProfile p = ProfileManager.Instance.Pstats;
            Console.WriteLine("Menu showed: profile " + p.PlayerName + ", car " + Scenes.Ui.CarnameText.text + " (id " + p.PlayerSelectedCar + ")"
                + ", graphics " + (Scenes.Ui.HighQualityOption.isOn ? "HIGH" : Scenes.Ui.LowQulalityOption.isOn ? "LOW" : "unset")
                + ", energy " + p.Energy + " (bar " + Scenes.Ui.EnergyBar.fillAmount.ToString("0.00") + ", " + ColorName(Scenes.Ui.EnergyBar.color) + ")"
                + ", coins " + p.Currency1 + ", language " + Scenes.Lang.MyLanguageID);
            Console.WriteLine("Menu visits counted for the rating prompt: " + PlayerPrefs.GetInt("Rate") + " (the prompt shows from the 10th)");
            Console.WriteLine("Screens open at the end: " + string.Join(", ", Scenes.Ui.GameScreens.Where(s => s.Screen.activeSelf).Select(s => s.ScreenId + " " + s.ScreenName)));
        }
        return 0;
    }

    /// <summary>Prints every watched value that changed since the last frame; a newly loaded scene gets new probes.</summary>
    static void Look()
    {
        if (EngineHost.ActiveSceneIndex != scene)
        {
            scene = EngineHost.ActiveSceneIndex;
            Console.WriteLine(string.Format("[{0,5:0.00}s] == scene {1} {2} loaded", Time.time, scene, EngineHost.ActiveSceneName));
            probes.Clear();
            seen.Clear();
            if (scene == Scenes.Loading) probes["loading bar"] = () => Scenes.LoadingBar.fillAmount.ToString("0.00");
            if (scene == Scenes.MainMenu) WatchMenu();
        }
        foreach (var probe in probes)
        {
            string value;
            try { value = probe.Value(); } catch (Exception) { value = "(gone)"; }
            string old;
            if (seen.TryGetValue(probe.Key, out old) && old == value) continue;
            bool first = old == null;
            seen[probe.Key] = value;
            if (first && value != "shown" && probe.Key != "loading bar") continue;
            Console.WriteLine(string.Format("[{0,5:0.00}s] {1}: {2}", Time.time, probe.Key, value));
        }
    }

    static void WatchMenu()
    {
        UI_Manager ui = Scenes.Ui;
        ProfileManager.PlayerProfile p = ProfileManager.Instance.Pstats;
        Console.WriteLine("         profile " + p.PlayerName + ": coins " + p.Currency1 + ", energy " + p.Energy + ", car " + p.PlayerSelectedCar
            + " of " + string.Join("/", p.PlayerPurchasedCars) + ", high graphics " + p.HighGraphics + ", sound " + p._ISSoundOn);
        foreach (UI_Manager.MadUI_Screen s in ui.GameScreens)
        {
            GameObject g = s.Screen;
            probes["screen " + s.ScreenId + " " + s.ScreenName] = () => g.activeSelf ? "shown" : "hidden";
        }
        foreach (Transform t in ui.Canvas.transform)
        {
            GameObject g = t.gameObject;
            if (!g.activeSelf && !ui.GameScreens.Any(s => s.Screen == g)) probes["panel " + g.name] = () => g.activeSelf ? "shown" : "hidden";
        }
        probes["graphics toggle"] = () => ui.HighQualityOption.isOn ? "HIGH" : ui.LowQulalityOption.isOn ? "LOW" : "";
        probes["energy bar"] = () => ui.EnergyBar.fillAmount.ToString("0.00") + " " + ColorName(ui.EnergyBar.color);
        probes["volume bar"] = () => ui.AudioProgreesbar.fillAmount.ToString("0.00");
        probes["language"] = () => Scenes.Lang.LangID;
        probes["menu visits counted for the rating prompt"] = () => PlayerPrefs.GetInt("Rate").ToString();
        foreach (Text text in ui.Canvas.GetComponentsInChildren<Text>(true))
        {
            Text t = text;
            probes["text " + PathOf(t.transform, ui.Canvas.transform)] = () => t.text;
        }
    }

    static string PathOf(Transform t, Transform top)
    {
        string path = t.name;
        for (Transform p = t.parent; p != null && p != top; p = p.parent) path = p.name + "/" + path;
        return path;
    }

    static string ColorName(Color c)
    {
        return c == Color.red ? "red" : c == Color.yellow ? "yellow" : c == Color.green ? "green" : c == Color.white ? "white" : c.ToString();
    }
}
