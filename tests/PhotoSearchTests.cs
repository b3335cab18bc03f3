/*
 * Plays rounds on photos fetched from a local Python stub, stubs/flickr.py, which serves a given
 * folder. The game reaches the stub through http_proxy. Serve starts the server, waits until it
 * accepts connections, then builds the game. Dispose, which xUnit calls after each test, stops the
 * server and clears the proxy.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

// Rounds on photos found online, through stubs/flickr.py serving a folder of test data.
public class PhotoSearchTests : IDisposable
{
    readonly StringWriter log = new StringWriter();
    static readonly string root = FindRoot(AppContext.BaseDirectory);
    Process server;

    /// <summary>
    /// Walks up from the test binaries' folder until it finds the folder that contains
    /// stubs/flickr.py.
    /// </summary>
    static string FindRoot(string folder) => File.Exists(Path.Combine(folder, "stubs", "flickr.py")) ? folder : FindRoot(Path.GetDirectoryName(folder));

    void Serve(string folder)
    {
        // Port 0 makes the OS pick a free port. The listener is stopped so the Python server can
        // bind to it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        server = Process.Start("python3", new[] { Path.Combine(root, "stubs", "flickr.py"), port.ToString(), folder });
        // Retries the connection every 50 ms. On the 101st failure the filter no longer matches,
        // and the SocketException fails the test.
        for (var tries = 0; ; tries++)
        {
            try { new TcpClient("127.0.0.1", port).Dispose(); break; }
            catch (SocketException) when (tries < 100) { Thread.Sleep(50); }
        }
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
        Console.SetOut(log);
        Game.Build();
        // Gives the photo search a frame to fill urlImages.
        Game.Do("wait 0.1");
    }

    public void Dispose()
    {
        server.Kill();
        Environment.SetEnvironmentVariable("http_proxy", null);
    }

    [Fact]
    public void ARoundIsPlayedOnADownloadedPhoto()
    {
        Serve(Path.Combine(root, "tests", "data"));
        Assert.Single(ImageGetter.Instance.urlImages);

        Game.Do("start");
        Game.Do("wait 3");

        Assert.Contains("done download", log.ToString());
        Assert.Empty(ImageGetter.Instance.urlImages);
        // The photo's left half is red and its right half blue.
        var colors = BallManager.Instance.transform.GetChild(0).GetComponent<MeshFilter>().mesh.colors;
        for (var row = 0; row < 3; row++)
        {
            Color left = colors[row * 5 * 4], right = colors[(row * 5 + 4) * 4];
            Assert.True(left.r > 0.8f && left.b < 0.2f && right.b > 0.8f && right.r < 0.2f);
        }
    }

    [Fact]
    public void EscapeDuringTheDownloadBuildsNoRoundOverTheMenu()
    {
        Serve(Path.Combine(root, "tests", "data"));
        Game.Do("start");
        // Runs frames until the queued photo has been taken, so the escape lands during the
        // download.
        while (ImageGetter.Instance.urlImages.Count > 0)
            PlayerLoop.Frame();

        Game.Do("escape");

        Assert.EndsWith("balls= bg=menu menu=yes shop=no", Game.Do("wait 1"));
    }

    [Fact]
    public void AWrongKeyLeavesTheListEmpty()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        // Gives the stub a ballsAppKeys.txt that differs from the test data's, together with its
        // api_keys.txt, so the search is rejected.
        File.WriteAllText(Path.Combine(folder, "ballsAppKeys.txt"), "wrongkey\n");
        File.Copy(Path.Combine(root, "tests", "data", "api_keys.txt"), Path.Combine(folder, "api_keys.txt"));

        Serve(folder);

        Assert.Empty(ImageGetter.Instance.urlImages);
        Assert.Contains("Error: photo search failed: Invalid API Key", log.ToString());
    }
}
