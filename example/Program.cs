// The start: plays the Unity player's part. It sets what a device sets, builds the scenes, runs
// frames and takes typed commands (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Start must run before Run: it resets the engine, sets the screen and application fields the game
/// reads, points LogSQL at a log URL and loads the first scene. After that, Run moves time forward
/// only when a command asks, so nothing changes between commands.
/// </summary>
public static class Player
{
    /// <summary>
    /// Created at most once per process, so a later Start with no URL reuses this listener and its
    /// port instead of opening another.
    /// </summary>
    static LogServer server;

    public static void Start(string data, string logUrl)
    {
        // Reset forgets registered scenes and log callbacks, so it has to come before
        // Scenes.Register and the first load.
        Engine.Reset();
        Screen.width = 800;
        Screen.height = 600;
        Screen.dpi = 160;
        Application.persistentDataPath = data;
        Directory.CreateDirectory(data);
        Application.productName = "Puzzle";
        Application.identifier = "com.example.puzzle";
        // With no --log-url, logging goes to the in-process LogServer, whose POST bodies come back
        // through Engine.Print as lines starting with log.
        if (logUrl == null)
        {
            if (server == null) server = new LogServer(line => Engine.Print(line));
            logUrl = server.Url;
        }
        // Set before the first scene loads, so the LogSQL object built in the Logo scene already
        // sees the URL.
        LogSQL.Url = logUrl;
        Scenes.Register();
        // LoadScene builds Logo_0, wakes it and runs Start before returning, so the first command
        // already sees the scene.
        Engine.LoadScene("Logo_0");
    }

    /// Runs one typed command; false once the app has quit.
    public static bool Run(string line)
    {
        // Splits on spaces and drops empty words; a blank line does nothing and keeps the loop
        // going.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return true;
        switch (w[0])
        {
            case "wait":
                // Seconds become whole frames of Engine.FrameTime: "wait 1.5" gives 1.5 / 0.02 =
                // 75 frames, and a value under half a frame runs none.
                for (int n = (int)Math.Round(Number(w[1]) / Engine.FrameTime); n > 0; n--) Engine.Frame();
                break;
            case "click":
                // The optional third word picks among active, enabled buttons of that name in
                // Engine.Objects order, so "click Level 2" presses the third one. Too high an
                // index prints a message and runs no frame.
                int index = w.Length > 2 ? int.Parse(w[2]) : 0;
                // GetComponent gives null on objects that have no Button, and the Object truth
                // test drops those.
                List<Button> buttons = Engine.Objects.Where(o => o.name == w[1] && o.activeInHierarchy)
                    .Select(o => o.GetComponent<Button>()).Where(b => b && b.enabled).ToList();
                if (index >= buttons.Count)
                {
                    Engine.Print("no button " + w[1] + " " + index);
                    break;
                }
                // One frame after the handler lets its effects land; for example, a LevelItem
                // click queues Application.LoadLevel, and the GAME scene is built at the end of
                // that frame.
                buttons[index].onClick.Invoke();
                Engine.Frame();
                break;
            case "press":
            case "move":
                // press sets the position and holds the button, which raises GetMouseButtonDown
                // once if the button was up. move passes null, so it moves the mouse without
                // changing the button.
                Engine.SetMouse(new Vector3(Number(w[1]), Number(w[2]), 0), w[0] == "press" ? true : (bool?)null);
                Engine.Frame();
                break;
            case "release":
                // release keeps the last position and raises GetMouseButtonUp only if the button
                // was held.
                Engine.SetMouse(Input.mousePosition, false);
                Engine.Frame();
                break;
            case "look":
                Look();
                break;
            case "quit":
                // Sends focus loss and then pause to every running behaviour; returning false ends
                // the loop in Main.
                Engine.SendAll("OnApplicationFocus", false);
                Engine.SendAll("OnApplicationPause", true);
                return false;
            default:
                Engine.Print("unknown command " + w[0]);
                break;
        }
        return true;
    }

    /// <summary>
    /// Invariant culture makes "0.5" parse the same way under any locale.
    /// </summary>
    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// The screen as text: each active object that shows something, one line each.
    static void Look()
    {
        Engine.Print("look " + Application.loadedLevelName + " at " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s");
        foreach (GameObject go in Engine.Objects.Where(o => o.activeInHierarchy))
        {
            List<string> parts = new List<string>();
            Camera cam = go.GetComponent<Camera>();
            if (cam) parts.Add("camera " + Box(cam.pixelRect.x, cam.pixelRect.y, cam.pixelRect.xMax, cam.pixelRect.yMax));
            if (go.GetComponent<Button>()) parts.Add("button");
            Image image = go.GetComponent<Image>();
            if (image) parts.Add("image " + (image.sprite ? image.sprite.name : "-"));
            Text text = go.GetComponent<Text>();
            if (text) parts.Add("text \"" + text.text + "\"");
            AudioSource audio = go.GetComponent<AudioSource>();
            if (audio) parts.Add("audio " + (audio.clip ? audio.clip.name : "-") + (audio.isPlaying ? " playing" : " stopped") + (audio.mute ? " muted" : " heard"));
            Puzzle_obj piece = go.GetComponent<Puzzle_obj>();
            // Index 1 is taken as the game camera; ToScreen needs it to turn the piece's p3 and p1
            // points into pixels.
            if (piece && Camera.allCameras.Length > 1)
            {
                Camera game = Camera.allCameras[1];
                Vector3 a = ToScreen(game, piece.p3), b = ToScreen(game, piece.p1);
                string joined = string.Join(",", new[] { piece.GetPzTop() ? "top" : null, piece.GetPzBottom() ? "bottom" : null,
                    piece.GetPzLeft() ? "left" : null, piece.GetPzRight() ? "right" : null }.Where(s => s != null));
                // turn is the z angle rounded and then taken mod 360, so 359.7 prints 0. joined
                // lists the sides whose getters report true, or "-" when none do.
                parts.Add("piece order " + piece.SR.sortingOrder + " rect " + Box(a.x, a.y, b.x, b.y) + " turn " + Math.Round(piece.transform.rotation.eulerAngles.z) % 360 + " joined " + (joined == "" ? "-" : joined));
            }
            if (parts.Count > 0) Engine.Print("  " + go.name + ": " + string.Join("; ", parts));
        }
    }

    static string Box(float x1, float y1, float x2, float y2)
    {
        // Math.Round rounds halves to even, so 2.5 prints 2 and 3.5 prints 4.
        return string.Join(",", new[] { x1, y1, x2, y2 }.Select(v => Math.Round(v).ToString(CultureInfo.InvariantCulture)));
    }

    /// The inverse of Camera.ScreenToWorldPoint for the orthographic game camera.
    static Vector3 ToScreen(Camera cam, Vector3 world)
    {
        // unit is world units per pixel. With GameCam size 7 and a 600-pixel-high rect it is 14 /
        // 600 ≈ 0.0233, so a point 1 unit right of the camera lands about 43 pixels right of the
        // rect centre.
        float unit = cam.orthographicSize * 2 / cam.pixelRect.height;
        Vector3 c = cam.transform.position;
        return new Vector3(cam.pixelRect.x + cam.pixelRect.width / 2 + (world.x - c.x) / unit, cam.pixelRect.y + cam.pixelRect.height / 2 + (world.y - c.y) / unit, 0);
    }

    public static void Main(string[] args)
    {
        string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PuzzleGame");
        string logUrl = null;
        // Reads flag and value pairs; unknown flags are skipped and a lone trailing word is
        // ignored.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--data") data = args[i + 1];
            else if (args[i] == "--log-url") logUrl = args[i + 1];
        }
        Start(data, logUrl);
        string line;
        // Stops at end of input, or when Run returns false after quit.
        while ((line = Console.ReadLine()) != null && Run(line)) { }
        // If input ends without a quit command, this still sends the focus and pause messages.
        if (line == null) Run("quit");
    }
}
