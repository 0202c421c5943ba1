// Plays Unity's part for the game's scripts: loads the scenes, runs frames at 60 a second, feeds typed
// input to the pointer and to the scenes' buttons, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Pointer = UnityEngine.InputSystem.Pointer;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public sealed class HostSession
{
    const int FramesPerSecond = 60;
    readonly TextWriter _out;
    bool _paused;

    /// <summary>Starts the player: StartScene is loaded and its first frame runs.</summary>
    public HostSession(TextWriter output)
    {
        _out = output;
        Engine.Reset();
        Engine.deltaTime = 1f / FramesPerSecond;
        Screen.width = Scenes.Width;
        Screen.height = Scenes.Height;
        Scenes.Register();
        SceneManager.LoadScene("StartScene");
        Engine.Frame();
    }

    public bool Quit { get; private set; }

    /// <summary>Runs commands until the Exit button or the end of input.</summary>
    public void Run(TextReader input)
    {
        for (string line; !Quit && (line = input.ReadLine()) != null;) Execute(line);
        if (!Quit) Exit();
    }

    public void Execute(string line)
    {
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        try
        {
            Command(words);
        }
        catch (Exception e)
        {
            _out.WriteLine($"skipped \"{line}\": {(e.InnerException ?? e).Message}");
        }
        if (Engine.quitRequested && !Quit) Exit();
    }

    void Command(string[] words)
    {
        switch (words[0])
        {
            case "wait":
                for (int i = (int)Math.Round(Number(words[1]) * FramesPerSecond); i > 0 && !_paused && !Engine.quitRequested; i--) Engine.Frame();
                break;
            case "point": Pointer.current.Move(new Vector2(Number(words[1]), Number(words[2]))); break;
            case "press": Pointer.current.Press(); break;
            case "release": Pointer.current.Release(); break;
            case "call": Call(Find(words[1]), words[2], words.Skip(3).ToArray()); break;
            case "set": SetMember(Find(words[1]), words[2], words[3]); break;
            case "pause":
                if (_paused) break;
                _paused = true;
                Engine.Broadcast("OnApplicationFocus", false);
                Engine.Broadcast("OnApplicationPause", true);
                break;
            case "resume":
                if (!_paused) break;
                _paused = false;
                Engine.Broadcast("OnApplicationPause", false);
                Engine.Broadcast("OnApplicationFocus", true);
                break;
            case "show": Show(); break;
            default: throw new FormatException("unknown command");
        }
    }

    void Exit()
    {
        Engine.Broadcast("OnApplicationQuit");
        Quit = true;
        _out.WriteLine("quit");
    }

    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>What a Button, EventTrigger or slider event does: a public method of a component.</summary>
    static void Call(GameObject target, string method, string[] args)
    {
        foreach (MonoBehaviour component in target.GetComponents<MonoBehaviour>())
        {
            MethodInfo m = component.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance);
            if (m == null || m.GetParameters().Length != args.Length) continue;
            m.Invoke(component, m.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
            return;
        }
        throw new MissingMethodException($"no public {method} taking {args.Length} argument(s) on {target.name}");
    }

    /// <summary>What moving a slider or choosing a dropdown item does.</summary>
    static void SetMember(GameObject target, string member, string value)
    {
        foreach (Component component in target.GetComponents<Component>())
        {
            PropertyInfo property = component.GetType().GetProperty(member, BindingFlags.Public | BindingFlags.Instance);
            FieldInfo field = component.GetType().GetField(member, BindingFlags.Public | BindingFlags.Instance);
            Type type = property?.CanWrite == true ? property.PropertyType : field?.FieldType;
            if (type == null) continue;
            object converted = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            if (field != null) field.SetValue(component, converted);
            else property.SetValue(component, converted);
            return;
        }
        throw new MissingMemberException($"no public {member} on {target.name}");
    }

    /// <summary>The first active object at PATH (names joined by '/').</summary>
    public static GameObject Find(string path) =>
        Objects().FirstOrDefault(o => o.path == path && o.go.activeInHierarchy).go ?? throw new ArgumentException("no active object " + path);

    static IEnumerable<(string path, GameObject go)> Objects() => Engine.sceneRoots.ToArray().SelectMany(root => Walk(root.transform, root.name));

    static IEnumerable<(string path, GameObject go)> Walk(Transform t, string path) =>
        new[] { (path, t.gameObject) }.Concat(t.Cast<Transform>().ToArray().SelectMany(child => Walk(child, path + "/" + child.name)));

    /// <summary>One line per active object: UI by its centre in screen pixels, the rest by world position.</summary>
    void Show()
    {
        GameManager game = GameManager.Instance;
        _out.WriteLine($"scene {Engine.sceneName}" + (game != null ? $"  score {game.Score}" : ""));
        foreach ((string path, GameObject go) in Objects())
        {
            if (!go.activeInHierarchy) continue;
            var line = new StringBuilder(path);
            float alpha = 1f;
            bool onCanvas = false;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                alpha *= t.GetComponent<CanvasGroup>()?.alpha ?? 1f;
                onCanvas |= t.GetComponent<Canvas>() != null;
            }
            if (onCanvas && go.transform is RectTransform rect)
            {
                var corners = new Vector3[4];
                rect.GetWorldCorners(corners);
                line.Append(Invariant($"  at ({(corners[0].x + corners[2].x) / 2:0}, {(corners[0].y + corners[2].y) / 2:0}) px"));
            }
            else line.Append("  pos " + go.transform.position);
            if (go.GetComponent<TMP_Text>() is TMP_Text text)
            {
                line.Append("  \"" + text.text?.Replace("\n", "\\n") + "\"");
                if (!text.color.Equals(Color.white)) line.Append("  " + text.color);
            }
            if (alpha <= 0f) line.Append("  hidden");
            else if (alpha < 1f) line.Append(Invariant($"  alpha {alpha:0.00}"));
            if (go.GetComponent<Slider>() is Slider slider) line.Append(Invariant($"  value {slider.value:0.###}"));
            if (go.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown) line.Append($"  value {dropdown.value}");
            if (go.GetComponent<AudioSource>() is AudioSource audio)
                line.Append(Invariant($"  clip {audio.clip?.name ?? "none"} time {audio.time:0.00} volume {audio.volume:0.00} {(audio.isPlaying ? "playing" : "not playing")}"));
            _out.WriteLine(line);
        }
        if (Scenes.Mixer.GetFloat("MasterVolume", out float db)) _out.WriteLine(Invariant($"mixer MasterVolume {db:0.00} dB"));
    }

    static string Invariant(FormattableString text) => text.ToString(CultureInfo.InvariantCulture);
}
