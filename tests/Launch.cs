using System;
using System.IO;
using UnityEngine;

// Launches the game through the host with its own PlayerPrefs file and types the lines given.
static class Launch
{
    public static readonly string Prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");

    public static HostSession Start(params string[] lines)
    {
        PlayerPrefs.path = Prefs;
        return new HostSession(new StringWriter()).Do(lines);
    }

    public static HostSession Game(params string[] lines) => Start("call Menu LoadScene", "wait 0.1").Do(lines);

    public static HostSession Do(this HostSession host, params string[] lines)
    {
        foreach (string line in lines) host.Execute(line);
        return host;
    }

    public static T Get<T>(string path) => HostSession.Find(path).GetComponent<T>();

    public static bool Active(string path)
    {
        try { return HostSession.Find(path) != null; }
        catch (ArgumentException) { return false; }
    }

    /// <summary>The pointer over a board cell: cell (0,0) is centred at (388, 180) px, 72 px a cell.</summary>
    public static string Cell(int x, int y) => $"point {388 + 72 * x} {180 + 72 * y}";
}
