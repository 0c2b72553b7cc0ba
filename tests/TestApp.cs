using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Prime31;
using UnityEngine;
using Xunit;

// The engine stand-in and the app keep static state, as Unity does: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The app as the program joins it: the scenes of example/ in the player, PlayerPrefs in a file of
/// the test's own, the server stand-in on a free localhost port and billing that answers unpaid.
/// </summary>
public sealed class TestApp : IDisposable
{
    public readonly CatalogServer server;
    public readonly string blacklistPath;
    private readonly string folder = Directory.CreateTempSubdirectory("app-test").FullName;
    private readonly StringWriter console = new StringWriter();
    private readonly TextWriter originalConsole = Console.Out;

    public TestApp(bool online = true)
    {
        PlayerPrefs.path = Path.Combine(folder, "prefs.json");
        blacklistPath = Path.Combine(folder, "blacklist.txt");
        File.WriteAllText(blacklistPath, "");

        TcpListener freePort = new TcpListener(IPAddress.Loopback, 0);
        freePort.Start();
        int port = ((IPEndPoint)freePort.LocalEndpoint).Port;
        freePort.Stop();
        Environment.SetEnvironmentVariable("SERVER_URL", "http://localhost:" + port + "/");
        server = new CatalogServer(port, Path.Combine(AppContext.BaseDirectory, "catalog.json"), blacklistPath);
        if (online)
            server.Start();

        GoogleIAB.SetForTest(false);
        Console.SetOut(console);
        Scenes.Register();
    }

    public string Log
    {
        get { return console.ToString(); }
    }

    /// <summary>
    /// Prefs as the app leaves them for a user past the login form.
    /// </summary>
    public static void SetUser(bool premium)
    {
        PlayerPrefsManager.SetAsPremiumBuild();
        PlayerPrefsManager.SaveAsAnonymous();
        ApplicationManager.SetPremium(premium);
    }

    public string Start(string scene = "Main")
    {
        return Player.Start(scene);
    }

    public string Do(params string[] commands)
    {
        string screen = null;
        foreach (string command in commands)
            screen = Player.Execute(command);
        return screen;
    }

    public static T Find<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    public void Dispose()
    {
        Console.SetOut(originalConsole);
        server.Stop();
        Directory.Delete(folder, true);
    }
}
