using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
    [Fact]
    public void SolvingTheGridThroughTheMouseEndsTheLevel()
    {
        Game g = Game.AtLevel(0);
        Assert.Equal(6, g.Pieces().Count);
        g.Solve();
        Assert.True(Puzzle_Field.Instance().HasEnd());
        Assert.All(g.Pieces(), p => Assert.NotEqual("-", p.Joined));
    }
}
