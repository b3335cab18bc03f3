/*
 * Drives the game through Game.Build and text commands sent to Game.Do, and checks the status line
 * that Game.Do returns and the lines the game writes to the console. Each test starts from a
 * freshly built scene with five bombs. Taps, drags and timed waits play whole rounds: popping
 * balls layer by layer, using bombs, opening the shop, clearing a round and showing ads, returning
 * to the menu and quitting.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The scene as the example builds it, played through the example's commands.
public class GameTests
{
    readonly StringWriter log = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets this setup and its own log.
    /// </summary>
    public GameTests()
    {
        // Clears any proxy that PhotoSearchTests set, so these rounds do not go through its stub
        // server.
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

        // On a screen wider than 2:1 the right-hand balls lie beyond the rescaled photo.
        Game.Do("escape");
        // At the usual 1280 width the photo fills the grid. 1600 is wider than twice the height,
        // which makes the photo rescale.
        Screen.width = 1600;
        try
        {
            Assert.StartsWith("text=\"\" bombs=5 balls=15,60,240,960,3840 bg=black", StartRound());
        }
        finally
        {
            // Screen.width is static, so it is restored even if the assertion fails, keeping later
            // tests at 1280.
            Screen.width = 1280;
        }
    }

    /// <summary>
    /// Splits the numbers after "balls=" into one count per layer, coarsest first.
    /// "balls=15,60,240" gives [15, 60, 240], and an empty "balls= " gives an empty array.
    /// </summary>
    static int[] Balls(string status) =>
        Regex.Match(status, "balls=([0-9,]*)").Groups[1].Value.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();

    static string StartRound()
    {
        Game.Do("start");
        return Game.Do("wait 3");
    }

    [Fact]
    public void TapsAndSwipesPopTheCoarsestBallUnderThem()
    {
        StartRound();

        Assert.Equal(new[] { 14, 60, 240, 960, 3840 }, Balls(Game.Do("tap 640 360")));
        // The coarse ball under the centre is gone, so the same tap now pops a ball from the next
        // layer.
        Assert.Equal(new[] { 14, 59, 240, 960, 3840 }, Balls(Game.Do("tap 640 360")));
        Game.Do("tap 640 360");
        Game.Do("tap 640 360");
        // The finest layer never reacts, nor do the side margins or the space above the grid.
        Assert.Equal(new[] { 14, 59, 239, 959, 3840 }, Balls(Game.Do("tap 640 360")));
        Assert.Equal(new[] { 14, 59, 239, 959, 3840 }, Balls(Game.Do("tap 50 360")));
        Assert.Equal(new[] { 14, 59, 239, 959, 3840 }, Balls(Game.Do("tap 640 700")));
        // A swipe across the top row pops coarse balls along its path: four from the first layer,
        // four from the second and three from the third.
        Assert.Equal(new[] { 10, 55, 236, 959, 3840 }, Balls(Game.Do("drag 300 200 900 200")));

        string status = null;
        for (var cell = 0; cell < 15; cell++)
            status = Game.Do(string.Format("tap {0} {1}", 256 + cell % 5 * 192, 168 + cell / 5 * 192));
        Assert.Equal(4, Balls(status).Length);
    }

    [Fact]
    public void ABombDraggedIntoTheFieldBlowsAwayTheBallsNearIt()
    {
        StartRound();

        // A short drag that stays near the bomb button uses no bomb and pops nothing.
        Assert.Contains("bombs=5 balls=15,60,240,960,3840 ", Game.Do("drag 60 660 80 650"));
        Assert.Contains("bombs=4 balls=6,40,204,896,3840 ", Game.Do("drag 60 660 400 216"));
        // The second blast removes the rest of the first layer, so only four counts remain.
        Assert.Contains("bombs=3 balls=20,168,832,3840 ", Game.Do("drag 60 660 880 216"));
    }

    [Fact]
    public void WithNoBombsTheBombOpensTheShopUntilBack()
    {
        PlayerPrefs.SetInt("bomb_count", 0);
        StartRound();

        Assert.EndsWith("bg=menu menu=no shop=yes", Game.Do("tap 60 660"));
        // While the shop is open, every ball layer is hidden, and they come back after "back".
        Assert.All(BallManager.Instance.transform.Cast<Transform>(), layer => Assert.False(layer.gameObject.activeSelf));

        Assert.EndsWith("bg=black menu=no shop=no", Game.Do("back"));
        Assert.All(BallManager.Instance.transform.Cast<Transform>(), layer => Assert.True(layer.gameObject.activeSelf));
        Assert.Equal(14, Balls(Game.Do("tap 640 360"))[0]);
    }

    [Fact]
    public void AClearedRoundShowsThePhotoThenAnAdAndTheNextRound()
    {
        PlayerPrefs.SetInt("bomb_count", 100);
        // With an interstitial requested, the first cleared round shows AdMob and the second shows
        // AdColony.
        AdMobAndroid.requestInterstital("test");
        StartRound();

        foreach (var ad in new[] { "AdMob interstitial displayed", "AdColony video shown" })
        {
            // Fifteen bombs, one per grid position, clear all layers. A bomb count of 100 covers
            // both rounds.
            foreach (var y in new[] { 144, 346, 547 })
                foreach (var x in new[] { 237, 438, 640, 842, 1043 })
                    Game.Do(string.Format("drag 60 660 {0} {1}", x, y));
            Assert.Contains("balls= bg=photo:1 ", Game.Do("wait 3"));
            Assert.Contains("done game", log.ToString());

            Game.Do("tap 640 360");
            Assert.Contains(ad, log.ToString());
            Assert.Equal(new[] { 15, 60, 240, 960, 3840 }, Balls(Game.Do("wait 1")));
        }
    }

    [Fact]
    public void EscapeGoesBackToTheMenuAndQuitsFromThere()
    {
        var quit = false;
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        StartRound();
        Game.Do("drag 60 660 400 216");

        // One bomb was used, and the menu text shows the remaining count.
        Assert.EndsWith("bombs=4 balls= bg=menu menu=yes shop=no", Game.Do("escape"));
        Assert.Equal("4", MenuManager.Instance.menuTextBomb.text);
        Assert.False(quit);

        Assert.Equal(5, Balls(StartRound()).Length);
        Game.Do("escape");
        // The first escape returns to the menu, and the second quits from there.
        Game.Do("escape");
        // Unsubscribes so the handler does not stay on the static event for later tests.
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void TheBallPrefabSplitsCountsSmallBallsAndShowsAfterThreeSeconds()
    {
        var ball = (GameObject)UnityEngine.Object.Instantiate(BallManager.Instance.ballPrefab, new Vector3(0, 0), new Quaternion());
        ball.SetActive(true);
        var animator = ball.GetComponent<Animator>();

        ball.GetComponent<BallControl>().ToSmall(null);
        Game.Do("wait 0.1");
        Assert.Null(ball.transform.FindChild("ball0"));
        var small = ball.transform.FindChild("ball1");
        // After the split, ball1 has scale 1 at local position (-0.5, 0.5).
        Assert.Equal(new[] { 1f, -0.5f, 0.5f }, new[] { small.localScale.x, small.localPosition.x, small.localPosition.y });

        Game.Do("tap 640 360");
        Game.Do("wait 2.9");
        // The show flag is only set three seconds after the tap: it is still false at 2.9 s and
        // true at 3.1 s.
        Assert.False(animator.GetBool("show"));
        Game.Do("wait 0.2");
        Assert.True(animator.GetBool("show"));
        Assert.False(animator.GetBool("hide"));
        Game.Do("tap 640 360");
        Assert.True(animator.GetBool("hide"));

        ball.transform.localScale = new Vector3(0.125f, 0.125f, 0.125f);
        Game.Do("wait 0.1");
        // Scaling to 0.125 makes the ball count as small, and destroying it takes it off the
        // count.
        Assert.Equal(1, BallManager.Instance.smallBalCount);
        UnityEngine.Object.Destroy(ball);
        Game.Do("wait 0.1");
        Assert.Equal(0, BallManager.Instance.smallBalCount);
    }
}
