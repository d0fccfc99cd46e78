/*
 * Drives the puzzle game end to end through the scripted Game harness. Each test builds a Game,
 * usually already inside a level, and feeds it clicks, waits, presses and drags through Do and
 * Drag. It then checks the text snapshot from Look, the Printed log, the piece list from Pieces,
 * or the singletons Puzzle_Field, Settings and MyADs. Pieces are read again with Get after each
 * drag because the tests treat a Piece as a snapshot taken when it was read. Tests that restart
 * the game pass the old Data to a new Game, so stored preferences and the saved field carry over.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
    /// <summary>
    /// First throws when no piece has the name, so a misspelt name fails the test at once.
    /// </summary>
    static Game.Piece Get(Game g, string name) { return g.Pieces().First(p => p.Name == name); }
    /// <summary>
    /// Counts every interstitial logged so far; tests compare this total before and after an
    /// action.
    /// </summary>
    static int Ads(Game g) { return g.Lines.Count(l => l.StartsWith("ad interstitial shown")); }

    [Fact]
    public void SolvingTheGridThroughTheMouseEndsTheLevel()
    {
        // Level 0 has six pieces; after Solve the field reports its end and no piece is left with
        // Joined "-", the value an unjoined piece shows.
        Game g = Game.AtLevel(0);
        Assert.Equal(6, g.Pieces().Count);
        g.Solve();
        Assert.True(Puzzle_Field.Instance().HasEnd());
        Assert.All(g.Pieces(), p => Assert.NotEqual("-", p.Joined));
    }

    [Fact]
    public void ADraggedGroupMovesAsOne()
    {
        Game g = Game.AtLevel(0);
        Game.Piece a = Get(g, "0_0"), b = Get(g, "0_1");
        // Places b's left edge on a's right edge with the tops aligned, which joins them; a is
        // read again so the expected offsets start from its position after the join.
        g.Drag(b, a.X2 - b.X1, a.Y1 - b.Y1);
        a = Get(g, "0_0");
        // Moving only b must carry a by the same 30 and 20; a precision of 1 compares the values
        // rounded to one decimal place.
        g.Drag(Get(g, "0_1"), 30, 20);
        Assert.Equal(a.X1 + 30, Get(g, "0_0").X1, 1);
        Assert.Equal(a.Y1 + 20, Get(g, "0_0").Y1, 1);
    }

    [Fact]
    public void PiecesJoinOnlyWithinTolerance()
    {
        Game g = Game.AtLevel(0);
        Game.Piece a = Get(g, "0_0"), b = Get(g, "0_1"), c = Get(g, "1_1");
        float w = a.X2 - a.X1;
        // Leaves a gap of a tenth of a piece width between a and b, which still joins them and
        // marks each on the facing side.
        g.Drag(b, a.X2 + 0.1f * w - b.X1, a.Y1 - b.Y1);
        Assert.Equal("left", Get(g, "0_1").Joined);
        Assert.Equal("right", Get(g, "0_0").Joined);
        b = Get(g, "0_1");
        // Sets c's Y2 edge 0.3 piece widths away from b's Y1 edge, with the X edges lined up; a
        // gap that wide must not join.
        g.Drag(c, b.X1 - c.X1, b.Y1 - 0.3f * w - (c.Y2 - c.Y1) - c.Y1);
        Assert.Equal("-", Get(g, "1_1").Joined);
    }

    [Fact]
    public void PiecesStayOnTheBoard()
    {
        Game g = Game.AtLevel(0);
        // A drag of -3000 on both axes pushes far past the board, so the piece must be clamped to
        // the minimum corner.
        g.Drag(Get(g, "1_2"), -3000, -3000);
        Puzzle_obj p = Engine.Objects.First(o => o.name.EndsWith("_1_2")).GetComponent<Puzzle_obj>();
        Vector2 min = Puzzle_Field.Instance().GetMinPos(), max = Puzzle_Field.Instance().GetMaxPos();
        // A slack of 0.01 below the minimum allows for float rounding; the third check then pins
        // the piece to the minimum corner itself.
        Assert.InRange(p.p3.x, min.x - 0.01f, max.x);
        Assert.InRange(p.p3.y, min.y - 0.01f, max.y);
        Assert.True(p.p3.x < min.x + 0.01f && p.p3.y < min.y + 0.01f);
    }

    [Fact]
    public void TurnedPiecesStartTurnedTurnOnADoubleTapAndDoNotJoin()
    {
        // A fresh game reaches the menu after three seconds, switches Povorot on in the settings,
        // starts level 0 and closes the help that a first start shows.
        Game g = new Game().Do("wait 3", "click OpenSetting", "click Povorot", "click CloseSetting", "click Level 0", "wait 0.1", "click CloseHelp");
        Assert.Contains(g.Pieces(), p => p.Turn != 0);
        Assert.All(g.Pieces(), p => Assert.Equal(0, p.Turn % 90));
        Game.Piece t = g.Pieces().First(p => p.Turn != 0);
        // Value throws if FreePoint finds no point; the test expects a press there to land on t.
        var (x, y) = Game.FreePoint(t, g.Pieces()).Value;
        // The 0.4 second wait comes first, then two press and release pairs form a double tap,
        // which turns the piece by 270 modulo 360, e.g. 180 becomes 90 and 90 becomes 0.
        g.Do("wait 0.4", $"press {x} {y}", "release", $"press {x} {y}", "release");
        Assert.Equal((t.Turn + 270) % 360, Get(g, t.Name).Turn);
        t = Get(g, t.Name);
        // If that tap left t at turn 0, it would join like a normal piece, so it is turned once
        // more.
        if (t.Turn == 0) g.Do("wait 0.4", $"press {x} {y}", "release", $"press {x} {y}", "release");
        // The neighbour in the same row is column 1 when t is in column 0, otherwise the column to
        // its left.
        Game.Piece n = g.Pieces().First(p => p.Row == t.Row && p.Col == (t.Col == 0 ? 1 : t.Col - 1));
        // Puts t on its correct side of n, left of n for column 0 and right of it otherwise,
        // aligned on Y1; being turned, it must still stay unjoined.
        g.Drag(Get(g, t.Name), (t.Col == 0 ? n.X1 - (t.X2 - t.X1) : n.X2) - t.X1, n.Y1 - t.Y1);
        Assert.Equal("-", Get(g, t.Name).Joined);
        g.Do("quit");
        // With Povorot stored as 0, the field restored on the next start must show every piece at
        // turn 0.
        Game.Pref(g.Data, "Povorot", 0);
        g = new Game(g.Data).Do("wait 3");
        Assert.All(g.Pieces(), p => Assert.Equal(0, p.Turn));
        Game.Pref(g.Data, "Povorot", 1);
        // With the stored flag at 1, the Povorot click here is expected to leave level 1 with no
        // turned pieces.
        g.Do("click Pause", "click Back", "wait 0.3", "click OpenSetting", "click Povorot", "click CloseSetting", "click Level 1", "wait 0.1");
        Assert.All(g.Pieces(), p => Assert.Equal(0, p.Turn));
    }

    [Fact]
    public void BMoveLocksAndUnlocksMovingButNotWhilePaused()
    {
        // While BMove is locked its image is MoveNOT and a drag leaves the piece in place. Clicks
        // on BMove during a pause change nothing, and after Resume a click unlocks it again.
        Game g = Game.AtLevel(0).Do("click BMove");
        Assert.Contains("BMove: button; image MoveNOT", g.Look());
        Game.Piece p = Get(g, "0_0");
        g.Drag(p, 40, 0);
        Assert.Equal(p.X1, Get(g, "0_0").X1);
        g.Do("click Pause", "click BMove");
        Assert.Contains("BMove: button; image MoveNOT", g.Look());
        g.Do("click Resume", "click BMove");
        Assert.Contains("BMove: button; image MoveYES", g.Look());
        g.Drag(p, 40, 0);
        Assert.Equal(p.X1 + 40, Get(g, "0_0").X1, 1);
    }

    [Fact]
    public void PauseResumeRestartAndBack()
    {
        // The pause canvas shows Resume but no Next, and drags are ignored until Resume.
        Game g = Game.AtLevel(0).Do("click Pause");
        string look = g.Look();
        Assert.Contains("Resume: button", look);
        Assert.DoesNotContain("Next:", look);
        Game.Piece p = Get(g, "0_0");
        g.Drag(p, 40, 0);
        Assert.Equal(p.X1, Get(g, "0_0").X1);
        g.Do("click Resume");
        Assert.DoesNotContain("Resume:", g.Look());

        // The percent label is shown 1.02 seconds after Restart, and 0.2 seconds later a new
        // Puzzle_Field exists in the same GAME scene; Unity's bool conversion also requires it to
        // be alive.
        g.Do("click Pause", "click Restart", "wait 1.02");
        Assert.Matches("Prc: text \"\\d+%\"", g.Look());
        Puzzle_Field field = Puzzle_Field.Instance();
        g.Do("wait 0.2");
        Assert.True(field != Puzzle_Field.Instance() && Puzzle_Field.Instance());
        Assert.Equal("GAME", Application.loadedLevelName);

        int ads = Ads(g);
        // Back clears complexity and level at once, logs an interstitial within 0.1 seconds and
        // loads Levels only 0.2 seconds after that.
        g.Do("click Pause", "click Back");
        Assert.Equal(Complexity.none, Settings.Instance().GetComplexity());
        Assert.Equal(-1, Settings.Instance().GetLevel());
        g.Do("wait 0.1");
        Assert.Equal(ads + 1, Ads(g));
        Assert.Equal("GAME", Application.loadedLevelName);
        g.Do("wait 0.2");
        Assert.Equal("Levels", Application.loadedLevelName);
    }

    [Fact]
    public void TheLevelEndOffersNextWhichGoesOnAndMarksTheLevelDone()
    {
        Game g = Game.AtLevel(0);
        // The one interstitial counted right after Solve is the one from the level start. At 2.5
        // seconds a second one appears with no Next yet, and a second later the end buttons show
        // without Resume.
        g.Solve();
        Assert.Equal(1, Ads(g));
        g.Do("wait 2.5");
        Assert.DoesNotContain("Next:", g.Look());
        Assert.Equal(2, Ads(g));
        g.Do("wait 1");
        string look = g.Look();
        Assert.Contains("Next: button", look);
        Assert.Contains("SaveTexture: button", look);
        Assert.DoesNotContain("Resume:", look);
        g.Do("click Next", "wait 2.5");
        // Next moves to level 1 and marks level 0 done, LoadScore taking the complexity index
        // first and the level second.
        Assert.Equal(1, Settings.Instance().GetLevel());
        Assert.True(Settings.Instance().LoadScore(0, 0));
        Assert.Equal(3, Ads(g));
    }

    [Fact]
    public void ALevelFinishedAndLeftByBackIsMarkedDone()
    {
        Game g = Game.AtLevel(1);
        g.Solve();
        // Leaving a solved level by Back still marks it done, and the menu shows exactly one Done
        // marker.
        g.Do("wait 3.1", "click Back", "wait 0.3");
        Assert.Equal("Levels", Application.loadedLevelName);
        Assert.True(Settings.Instance().LoadScore(0, 1));
        Assert.Single(g.Look().Split('\n'), l => l.Contains("Done:"));
    }

    [Fact]
    public void NextAfterTheLastLevelGoesBackToTheMenu()
    {
        // Level 8 is the last one and has 24 pieces; Next after it returns to the menu and clears
        // the complexity.
        Game g = Game.AtLevel(8);
        Assert.Equal(24, g.Pieces().Count);
        g.Solve();
        g.Do("wait 3.1", "click Next", "wait 0.3");
        Assert.Equal("Levels", Application.loadedLevelName);
        Assert.Equal(Complexity.none, Settings.Instance().GetComplexity());
        Assert.Single(g.Look().Split('\n'), l => l.Contains("Done:"));
    }

    [Fact]
    public void SaveTextureWritesTheLevelPictureAsPng()
    {
        string file = "/sdcard/PuzzleScreen/Puzzle/Level1.png";
        // Any file left from an earlier run is removed, so reading it afterwards proves this run
        // wrote it.
        if (File.Exists(file)) File.Delete(file);
        Game g = Game.AtLevel(0);
        g.Solve();
        g.Do("wait 3.1", "click SaveTexture");
        byte[] png = File.ReadAllBytes(file);
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
        Assert.Equal(new byte[] { 0, 0, 2, 0, 0, 0, 1, 128 }, png.Skip(16).Take(8));
    }

    [Fact]
    public void TheFieldIsSavedAndRestoredOnTheNextStart()
    {
        Game g = Game.AtLevel(0);
        Game.Piece a = Get(g, "1_0"), b = Get(g, "1_1");
        // Joins 1_0 to 1_1 and moves 0_2, so the saved field holds both a join and a moved piece.
        g.Drag(b, a.X2 - b.X1, a.Y1 - b.Y1);
        int order = Get(g, "0_2").Order;
        g.Drag(Get(g, "0_2"), 25, -15);
        string before = string.Join("\n", g.Look().Split('\n').Where(l => l.Contains("piece")));
        g.Do("quit");
        // A restart with the same Data goes straight back into GAME and restores the same piece
        // lines, including the join.
        Game again = new Game(g.Data).Do("wait 3");
        Assert.Equal("GAME", Application.loadedLevelName);
        Assert.Equal(before, string.Join("\n", again.Look().Split('\n').Where(l => l.Contains("piece"))));
        Assert.Contains("joined right", again.Look());
        // A later drag of another piece must not change the Order restored for 0_2.
        again.Drag(Get(again, "0_0"), 5, 5);
        Assert.Equal(order, Get(again, "0_2").Order);
    }

    [Fact]
    public void ASaveOfAnotherLevelIsIgnored()
    {
        Game g = Game.AtLevel(0);
        Game.Piece a = Get(g, "1_0"), b = Get(g, "1_1");
        g.Drag(b, a.X2 - b.X1, a.Y1 - b.Y1);
        g.Do("quit");
        // The stored level no longer matches the saved field, so the new start must drop that
        // field and leave every piece unjoined.
        Game.Pref(g.Data, "Level", 1);
        Game again = new Game(g.Data, seed: 2).Do("wait 3");
        Assert.Equal("GAME", Application.loadedLevelName);
        Assert.All(again.Pieces(), p => Assert.Equal("-", p.Joined));
    }

    [Fact]
    public void HelpShowsAndPausesOnTheFirstStartOnly()
    {
        // Only with fresh Data does the help panel show, and it holds the pause until CloseHelp;
        // the next level start shows no help.
        Game g = new Game().Do("wait 3", "click Level 0", "wait 0.1");
        Assert.Contains("PanelHelp:", g.Look());
        Assert.True(Puzzle_Field.Instance().GetPause());
        g.Do("click CloseHelp");
        Assert.False(Puzzle_Field.Instance().GetPause());
        g.Do("click Pause", "click Back", "wait 0.3", "click Level 1", "wait 0.1");
        Assert.DoesNotContain("PanelHelp:", g.Look());
    }

    [Theory]
    [InlineData("Rate", -1)]
    [InlineData("Ask", 0)]
    [InlineData("Leave", -1)]
    public void TheRatePromptShowsEveryTenthTimeAndResumes(string answer, int rate)
    {
        string data = new Game().Data;
        // With the counter preset to 8, the first level start shows no prompt and the second one
        // does.
        Game.Pref(data, "rate", 8);
        Game.Pref(data, "FirstStart", 1);
        Game g = new Game(data).Do("wait 3", "click Level 0", "wait 0.1");
        Assert.DoesNotContain("RateField:", g.Look());
        g.Do("click Pause", "click Back", "wait 0.3", "click Level 0", "wait 0.1");
        Assert.Contains("RateField:", g.Look());
        Assert.True(Puzzle_Field.Instance().GetPause());
        g.Do("click " + answer);
        Assert.DoesNotContain("RateField:", g.Look());
        Assert.False(Puzzle_Field.Instance().GetPause());
        // Rate and Leave store -1 and Ask stores 0, and only Rate prints a store link; each answer
        // closes the prompt and ends the pause.
        Assert.Equal(rate, PlayerPrefs.GetInt("rate"));
        Assert.Equal(answer == "Rate", g.Printed.Contains("url market://details?id=com.example.puzzle"));
    }

    [Fact]
    public void InterstitialsAtTheStartOnTheTimerAndNoneForTheDefaultType()
    {
        // One interstitial comes at the level start and the next only after 60 seconds of play.
        // Seventy seconds of pause adds none, type None suppresses a manual one, and with HasAd
        // off Back shows none.
        Game g = Game.AtLevel(0);
        Assert.Equal(1, Ads(g));
        g.Do("wait 59.5");
        Assert.Equal(1, Ads(g));
        g.Do("wait 0.6");
        Assert.Equal(2, Ads(g));
        g.Do("click Pause", "wait 70", "click Resume");
        Assert.Equal(2, Ads(g));
        MyADs.getInstance().InterstitialType = TypeMyADs.None;
        g.Do("click ShowInterstitial", "wait 0.1");
        Assert.Equal(2, Ads(g));
        MyADs.getInstance().InterstitialType = TypeMyADs.Chartboost;
        g.Do("click ShowInterstitial", "wait 0.1");
        Assert.Equal(3, Ads(g));
        Settings.Instance().HasAd = false;
        g.Do("click Pause", "click Back", "wait 0.3");
        Assert.Equal(3, Ads(g));
    }

    [Fact]
    public void TheBannerLeavesRoomForItselfWhileShown()
    {
        Game g = Game.AtLevel(0);
        // With the banner shown, GameCam's second rect value is 25, the banner height; hiding it
        // makes that 0, while UICam takes the 25 only while the banner is shown.
        Assert.Contains("GameCam: camera 106,25,800,600", g.Look());
        g.Do("click HideBanner");
        Assert.Equal(0, MyADs.getInstance().GetSizeH());
        Assert.Contains("GameCam: camera 106,0,800,600", g.Look());
        Assert.Contains("UICam: camera 0,0,800,600", g.Look());
        g.Do("click ShowBanner");
        Assert.Equal(25, MyADs.getInstance().GetSizeH());
        Assert.Contains("UICam: camera 0,25,800,600", g.Look());
    }

    [Fact]
    public void MusicAndSoundOnThePauseCanvasFollowTheSettings()
    {
        // On the pause canvas, turning music and sound off mutes both players without stopping
        // them; a second click on Music makes the track heard again.
        Game g = Game.AtLevel(0).Do("click Pause", "click Music", "click Sound");
        string look = g.Look();
        Assert.Contains("Music: button; image MusicOff", look);
        Assert.Matches("FonMusic: audio GameMusic\\d playing muted", look);
        Assert.Contains("ButtonSound: audio GameClick playing muted", look);
        g.Do("click Music");
        Assert.Matches("FonMusic: audio GameMusic\\d playing heard", g.Look());
    }
}
