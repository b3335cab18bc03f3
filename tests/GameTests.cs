using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The scene as the example builds it, played through the example's commands.
public class GameTests
{
    readonly StringWriter log = new StringWriter();

    public GameTests()
    {
        Environment.SetEnvironmentVariable("http_proxy", null);
        Console.SetOut(log);
        PlayerPrefs.SetInt("bomb_count", 5);
        Game.Build();
    }

    [Fact]
    public void PlayStartsARoundOnTheBundledPhotos()
    {
        Assert.StartsWith("text=\"Loading", Game.Do("start"));

        var status = Game.Do("wait 3");

        Assert.Contains("start game", log.ToString());
        Assert.StartsWith("text=\"\" bombs=5 balls=15,60,240,960,3840 bg=black menu=no", status);
    }
}
