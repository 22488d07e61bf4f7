// The example Player: sets the device from its arguments, loads the title scene and runs the game
// on commands read from standard input, one a line:
//   wait S        run S seconds of frames, 60 a second, in real time
//   click PATH    press the active button at that path, e.g. click /menu_canvas/Button_play
//   touch X Y     put a finger (or the mouse) down at, or move it to, screen point X Y
//   release       lift it
//   type TEXT     type into the open on-screen keyboard and press done
//   cancel        cancel the on-screen keyboard
//   show          print every active UI text as PATH: text
// Options: --platform NAME (Android by default; LinuxPlayer and the like steer with the mouse),
// --debug (a development build), --data DIR (saved data), --screen WxH, --offline (no internet).
using System;

using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    const float FrameTime = 1f / 60f;

    public static void Main(string[] args)
    {
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--platform": Application.platform = Enum.Parse<RuntimePlatform>(args[++i]); break;
                case "--debug": Debug.isDebugBuild = true; break;
                case "--data": Application.persistentDataPath = args[++i]; break;
                case "--offline": Application.internetReachability = NetworkReachability.NotReachable; break;
                case "--screen":
                    string[] size = args[++i].Split('x');
                    Screen.width = int.Parse(size[0]);
                    Screen.height = int.Parse(size[1]);
                    break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return;
            }
        }
        Scenes.Setup();
        Host.LoadScene("game_title");
        Host.Step(FrameTime);
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            string rest = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "wait": Run(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); break;
                case "click": Click(rest); break;
                case "touch":
                    float[] xy = rest.Split(' ').Select(s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    Input.Press(new Vector2(xy[0], xy[1]));
                    Host.Step(FrameTime);
                    break;
                case "release": Input.Release(); Host.Step(FrameTime); break;
                case "type": Keyboard(k => { k.text = rest; k.done = true; }); break;
                case "cancel": Keyboard(k => k.wasCanceled = true); break;
                case "show": Show(); break;
                default: Console.WriteLine("unknown command " + words[0]); break;
            }
        }
    }

    /// <summary>Runs frames in real time.</summary>
    static void Run(float seconds)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        int frames = (int)Math.Round(seconds * 60);
        for (int i = 1; i <= frames && !Host.QuitRequested; i++)
        {
            Host.Step(FrameTime);
            int ahead = (int)(i * FrameTime * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0) Thread.Sleep(ahead);
        }
    }

    static void Click(string path)
    {
        GameObject go = GameObject.Find(path);
        Button button = go == null ? null : go.GetComponent<Button>();
        if (button == null) { Console.WriteLine("no active button at " + path); return; }
        try { button.onClick.Invoke(); }
        catch (Exception e) { Host.Report(e); }
        Host.Step(FrameTime);
    }

    static void Keyboard(Action<TouchScreenKeyboard> act)
    {
        if (TouchScreenKeyboard.current == null) { Console.WriteLine("no keyboard is open"); return; }
        act(TouchScreenKeyboard.current);
        Host.Step(FrameTime);
    }

    static void Show()
    {
        foreach (Text t in Host.FindActive<Text>()) Console.WriteLine(Host.PathOf(t.gameObject) + ": " + t.text);
        foreach (string label in GUI.labels) Console.WriteLine("(gui): " + label);
    }
}
