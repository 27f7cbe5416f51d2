using System;
using System.IO;
using Xunit;

/// <summary>Issue 9: the start plays a whole session as a player would; the next run finds what the last one saved.</summary>
public class StartTests : SceneTest
{
    /// <summary>One run of the program (its Main, as `dotnet run` calls it), returning what it printed.</summary>
    string Run(params string[] args)
    {
        Restart();
        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try { typeof(Scenes).Assembly.EntryPoint.Invoke(null, new object[] { args }); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    [Fact]
    public void ASandboxSessionEndsOnItsPanelAndEarnsGemsThatTheNextSessionSpendsOnAnUpgrade()
    {
        string first = Run("sandbox");
        Assert.Contains("No team saved: the picker shows; clicked 战士.", first);
        Assert.Contains("Too few gems for an upgrade.", first);
        Assert.Contains("Team B: cash 960, units 12/12: Brawler,", first);
        Assert.Matches(@"== Sandbox over: (Soviet|German) Wins at", first);
        Assert.Matches(@"战士: 12 units, \d+ kills, \d+ dead", first);
        Assert.Contains("Saved: team USPolice, 10 gems.", first);

        string second = Run();
        Assert.Contains("Saved team: USPolice (the picker stays hidden).", second);
        Assert.Contains("Bought an upgrade: Rifleman: health 125, damage 14, speed 5, next level 20; gems 0", second);
        Assert.Contains("Chose Rifleman: damage 14, speed 5, health 125, delay 2.7", second);
        Assert.Contains("Team A: cash 280, units 6/6:", second);
        Assert.Matches(@"== Battle (won|lost) at", second);
        Assert.Contains(", 0 with an exception.", second);
    }
}
