using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Starts the example the README's way, in a fresh data folder, and drives it with typed commands.
public sealed class Game
{
    public readonly List<string> Lines = new List<string>();
    public readonly string Data;

    public Game(string data = null, string logUrl = null, int seed = 1)
    {
        Data = data ?? Path.Combine(Path.GetTempPath(), "puzzle-test-" + Guid.NewGuid().ToString("N"));
        Engine.Output = line => { lock (Lines) Lines.Add(line); };
        UnityEngine.Random.InitState(seed);
        Player.Start(Data, logUrl);
    }

    public Game Do(params string[] commands)
    {
        foreach (string c in commands) Player.Run(c);
        return this;
    }

    public string Look()
    {
        int from = Lines.Count;
        Player.Run("look");
        return string.Join("\n", Lines.Skip(from));
    }

    public string Printed { get { lock (Lines) return string.Join("\n", Lines); } }

    public static void Pref(string data, string key, int value)
    {
        Application.persistentDataPath = data;
        PlayerPrefs.SetInt(key, value);
    }

    /// Boots to the level select, picks item N (complexities in turn, three levels each), closes the help.
    public static Game AtLevel(int item = 0)
    {
        Game g = new Game().Do("wait 3", "click Level " + item, "wait 0.1");
        return g.Do("click CloseHelp");
    }

    public sealed class Piece
    {
        public string Name;
        public int Row, Col, Order, Turn;
        public float X1, Y1, X2, Y2;
        public string Joined;
    }

    public List<Piece> Pieces()
    {
        Regex r = new Regex(@"_(\d+)_(\d+): piece order (-?\d+) rect (-?\d+),(-?\d+),(-?\d+),(-?\d+) turn (\d+) joined (\S+)");
        return Look().Split('\n').Select(l => r.Match(l)).Where(m => m.Success).Select(m => new Piece
        {
            Name = m.Groups[1].Value + "_" + m.Groups[2].Value,
            Row = int.Parse(m.Groups[1].Value), Col = int.Parse(m.Groups[2].Value), Order = int.Parse(m.Groups[3].Value),
            X1 = float.Parse(m.Groups[4].Value), Y1 = float.Parse(m.Groups[5].Value),
            X2 = float.Parse(m.Groups[6].Value), Y2 = float.Parse(m.Groups[7].Value),
            Turn = int.Parse(m.Groups[8].Value), Joined = m.Groups[9].Value
        }).ToList();
    }

    /// A point inside the piece that no piece drawn above it covers.
    public static (float, float)? FreePoint(Piece p, List<Piece> all)
    {
        for (float fy = 0.5f; fy > 0.05f; fy -= 0.1f)
            for (float fx = 0.1f; fx < 0.95f; fx += 0.1f)
                foreach (float sy in new[] { fy, 1 - fy })
                {
                    float x = p.X1 + 2 + (p.X2 - p.X1 - 4) * fx, y = p.Y1 + 2 + (p.Y2 - p.Y1 - 4) * sy;
                    if (!all.Any(o => o.Name != p.Name && o.Order >= p.Order && x >= o.X1 - 1 && x <= o.X2 + 1 && y >= o.Y1 - 1 && y <= o.Y2 + 1)) return (x, y);
                }
        return null;
    }

    /// Drags the piece by (dx, dy) pixels through the mouse; false when it is covered.
    public bool Drag(Piece p, float dx, float dy)
    {
        var at = FreePoint(p, Pieces());
        if (at == null) return false;
        (float x, float y) = at.Value;
        Do("wait 0.4", $"press {x} {y}", $"move {x + dx} {y + dy}", "release");
        return true;
    }

    /// Lays every piece at its place, the picture's lower-left corner at the pieces' lowest-left one.
    public void Solve()
    {
        List<Piece> start = Pieces();
        float left = start.Min(p => p.X1), bottom = start.Min(p => p.Y1);
        int rows = start.Max(p => p.Row) + 1, cols = start.Max(p => p.Col) + 1;
        // Clears the picture's place first, topmost first, so that the group laid there hides no piece.
        foreach (Piece p in start.OrderByDescending(p => p.Order).Where(p => p.X1 < left + cols * (p.X2 - p.X1) && p.Y1 < bottom + rows * (p.Y2 - p.Y1)))
            Drag(Pieces().First(q => q.Name == p.Name), 0, rows * (p.Y2 - p.Y1));
        for (int round = 0; round < 4 && !Puzzle_Field.Instance().HasEnd(); round++)
            foreach (Piece p in Pieces().OrderBy(p => p.Row).ThenBy(p => p.Col).TakeWhile(p => !Puzzle_Field.Instance().HasEnd()))
            {
                Piece now = Pieces().First(q => q.Name == p.Name);
                float w = now.X2 - now.X1, h = now.Y2 - now.Y1;
                Drag(now, left + p.Col * w - now.X1, bottom + (rows - 1 - p.Row) * h - now.Y1);
                Do("wait 0.02");
            }
    }
}
