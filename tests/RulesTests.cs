/*
 * Tests the Settings rules on their own, without a running Game. NewSettings resets the engine and
 * gives each test its own temporary data path, so saved scores never leak between tests. It also
 * supplies three level sprites, which yields the three levels per complexity that the NextLevel
 * test walks through.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class RulesTests
{
    static Settings NewSettings()
    {
        Engine.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "puzzle-rules-" + Guid.NewGuid().ToString("N"));
        Settings s = new GameObject("Settings").AddComponent<Settings>();
        s.SpriteLevels = new List<Sprite> { null, null, null };
        return s;
    }

    [Fact]
    public void NextLevelGoesThroughTheLevelsThenTheComplexitiesThenBackToNone()
    {
        Settings s = NewSettings();
        s.SetComplexity(Complexity.easy);
        s.SetLevel(1);
        // NextLevel marks the level it leaves as done, moves from easy's last level to medium 0,
        // and returns false after heavy's last level while resetting to none and -1.
        Assert.True(s.NextLevel());
        Assert.Equal(2, s.GetLevel());
        Assert.True(s.LoadScore(0, 1));
        Assert.True(s.NextLevel());
        Assert.Equal((Complexity.medium, 0), (s.GetComplexity(), s.GetLevel()));
        s.SetComplexity(Complexity.heavy);
        s.SetLevel(2);
        Assert.False(s.NextLevel());
        Assert.Equal((Complexity.none, -1), (s.GetComplexity(), s.GetLevel()));
        Assert.True(s.LoadScore(2, 2));
    }

    [Fact]
    public void RateIsAskedEveryTenthTimeWithAConnectionUntilTurnedOff()
    {
        Settings s = NewSettings();
        // No prompt is given without a connection; with one, every tenth call returns true.
        Assert.False(s.HasShowRate());
        s.SetConnection(true);
        for (int round = 0; round < 2; round++)
        {
            for (int i = 0; i < 9; i++) Assert.False(s.HasShowRate());
            Assert.True(s.HasShowRate());
        }
        s.typeMarket = TypeMarket.YANDEX;
        // YANDEX gets no prompt at all, and AskMeLater after LeaveMeAlone does not turn prompting
        // back on.
        for (int i = 0; i < 10; i++) Assert.False(s.HasShowRate());
        s.typeMarket = TypeMarket.GOOGLE;
        s.LeaveMeAlone();
        s.AskMeLater();
        for (int i = 0; i < 10; i++) Assert.False(s.HasShowRate());
    }

    [Fact]
    public void BannerHeightFollowsTheAdTypeAndScreen()
    {
        Settings s = NewSettings();
        Screen.width = 800; Screen.height = 600; Screen.dpi = 320;
        // AdMob height depends on screen height: 50 at 600, 32 at 400 and 90 at 800. Amazon uses
        // 150 at width 800 and 100 at width 480, and Chartboost reserves none.
        s.typeAD = TypeAD.AdMob;
        Assert.Equal(50, s.GetSizeH());
        Screen.height = 400;
        Assert.Equal(32, s.GetSizeH());
        Screen.height = 800;
        Assert.Equal(90, s.GetSizeH());
        s.typeAD = TypeAD.Amazon;
        Assert.Equal(150, s.GetSizeH());
        Screen.width = 480;
        Assert.Equal(100, s.GetSizeH());
        s.typeAD = TypeAD.Chartboost;
        Assert.Equal(0, s.GetSizeH());
        // Screen values are static, so dpi is set back to 160 for the tests that follow.
        Screen.dpi = 160;
    }

    [Fact]
    public void MultiKeyDictionaryMapsTwoKeys()
    {
        MultiKeyDictionary<string, int, string> map = new MultiKeyDictionary<string, int, string>();
        Assert.False(map.ContainsKey("a", 1));
        Assert.False(map.ContainsKey("a"));
        // Indexing by the first key creates the inner map, and ContainsKey is false for both keys
        // before that.
        map["a"][1] = "one";
        Assert.True(map.ContainsKey("a", 1));
        Assert.False(map.ContainsKey("a", 2));
        Assert.Equal("one", map["a"][1]);
    }
}
