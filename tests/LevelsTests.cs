/*
 * Tests the Levels menu that a fresh Game reaches after three seconds: the settings panel, music
 * and sound toggles stored in PlayerPrefs, the background choice, store links for each market,
 * level items, and the single music player kept across scenes.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelsTests
{
    /// <summary>
    /// Three seconds are enough for the boot to pass through Logo to Levels.
    /// </summary>
    static Game AtLevels() { return new Game().Do("wait 3"); }

    [Fact]
    public void MusicToggleMutesThePlayingMusicAndIsStored()
    {
        // Muting keeps the menu track playing and stores 0 under "music".
        Game g = AtLevels().Do("click OpenSetting", "click Music");
        string look = g.Look();
        Assert.Contains("Music: button; image MusicOff", look);
        Assert.Matches("FonMusic: audio MenuMusic\\d playing muted", look);
        // Muting is stored at once, not only when the panel closes.
        Assert.Equal(0, PlayerPrefs.GetInt("music"));
        g.Do("click Music");
        Assert.Matches("FonMusic: audio MenuMusic\\d playing heard", g.Look());
    }

    [Fact]
    public void SoundToggleMutesTheButtonSound()
    {
        // Only the button sound is muted, and 0 is stored under "sound".
        Game g = AtLevels().Do("click OpenSetting", "click Sound");
        Assert.Contains("Sound: button; image SoundOff", g.Look());
        Assert.Contains("ButtonSound: audio MenuClick playing muted", g.Look());
        Assert.Equal(0, PlayerPrefs.GetInt("sound"));
    }

    [Fact]
    public void SettingsPanelOpensAndCloses()
    {
        Game g = AtLevels();
        Assert.DoesNotContain("CloseSetting", g.Look());
        g.Do("click OpenSetting");
        Assert.Contains("CloseSetting: button", g.Look());
        g.Do("click CloseSetting");
        // The leading space keeps the test from matching names that merely end in Music.
        Assert.DoesNotContain(" Music:", g.Look());
    }

    [Fact]
    public void ABackgroundTileIsStoredMarkedAndShown()
    {
        Game g = AtLevels().Do("click OpenSetting");
        // The panel offers three backgrounds; choosing index 2 shows Back3, marks exactly one Yes
        // and stores 2 under "Backgr".
        Assert.Equal(3, g.Look().Split('\n').Count(l => l.Contains("Background: button")));
        g.Do("click Background 2");
        string look = g.Look();
        Assert.Contains("ImgBack: image Back3", look);
        Assert.Single(look.Split('\n'), l => l.Contains("Yes:"));
        Assert.Equal(2, PlayerPrefs.GetInt("Backgr"));
    }

    [Theory]
    [InlineData(TypeMarket.GOOGLE, "url market://details?id=com.example.chess")]
    [InlineData(TypeMarket.AMAZON, "url amzn://apps/android?p=com.example.chess.amz")]
    [InlineData(TypeMarket.YANDEX, "no button MoreGame 1")]
    public void MoreGamesOpenTheMarketsStorePage(TypeMarket market, string printed)
    {
        // The market is set after one second, while still on Logo, so the menu built at three
        // seconds uses it; for YANDEX the button is not found.
        Game g = new Game().Do("wait 1");
        Settings.Instance().typeMarket = market;
        g.Do("wait 2", "click MoreGame 1");
        Assert.Contains(printed, g.Printed);
    }

    [Fact]
    public void ALevelItemStartsThatLevelAndACompletedOneIsMarked()
    {
        Game g = new Game().Do("wait 1");
        // Heavy level 0 is saved as done before the menu loads, so exactly one Done marker
        // appears.
        Settings.Instance().SetComplexity(Complexity.heavy);
        Settings.Instance().SetLevel(0);
        Settings.Instance().SaveScores();
        g.Do("wait 2");
        Assert.Single(g.Look().Split('\n'), l => l.Contains("Done:"));
        // Item 4 maps to medium level 1 because each complexity has three levels: 4 = 1 × 3 + 1.
        // That level has 12 pieces.
        g.Do("click Level 4", "wait 0.1");
        Assert.Equal("GAME", Application.loadedLevelName);
        Assert.Equal((Complexity.medium, 1), (Settings.Instance().GetComplexity(), Settings.Instance().GetLevel()));
        Assert.Equal(12, g.Pieces().Count);
    }

    [Fact]
    public void OneMusicPlayerOfEachKindIsKeptAcrossScenes()
    {
        Game g = AtLevels();
        // Each scene holds exactly one FonMusic player: menu music on Levels, game music in GAME,
        // and menu music again after Back.
        Assert.Single(g.Look().Split('\n'), l => l.Contains("FonMusic: audio MenuMusic"));
        g.Do("click Level 0", "wait 0.1");
        Assert.Single(g.Look().Split('\n'), l => l.Contains("FonMusic:"));
        Assert.Matches("FonMusic: audio GameMusic\\d playing heard", g.Look());
        g.Do("click CloseHelp", "click Pause", "click Back", "wait 0.5");
        Assert.Equal("Levels", Application.loadedLevelName);
        Assert.Single(g.Look().Split('\n'), l => l.Contains("FonMusic:"));
        Assert.Matches("FonMusic: audio MenuMusic\\d playing heard", g.Look());
        Assert.Single(g.Look().Split('\n'), l => l.Contains("ButtonSound: audio MenuClick"));
    }
}
