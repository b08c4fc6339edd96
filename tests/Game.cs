using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

/// <summary>The game, booted once a test run through the example's scene code, on a fresh data folder.</summary>
static class Game
{
    static bool booted;

    /// <summary>What the screen showed when the boot ended, before any test played.</summary>
    public static string BootScreen;

    /// <summary>Runs as the test assembly loads, before any test touches the game's data folder.</summary>
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void FreshDataFolder()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N")));
        Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1");
    }

    public static void Boot()
    {
        if (booted) return;
        booted = true;
        Scene.Start();
        Engine.Run(5f);
        BootScreen = Scene.Describe();
    }

    /// <summary>Runs typed commands through the example's input, as a player types them.</summary>
    public static void Type(params string[] lines)
    {
        foreach (var line in lines) Program.Run(line);
    }

    /// <summary>Starts the server stand-in on port 80 and waits until it listens.</summary>
    public static Process StartServer()
    {
        string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GameServer.exe");
        var server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" 80 \"" + Scene.DataFolder + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
        server.OutputDataReceived += (sender, line) => { };
        server.BeginOutputReadLine();
        for (int i = 0; i < 100; i++)
        {
            try { using (new TcpClient("127.0.0.1", 80)) return server; }
            catch (SocketException) { Thread.Sleep(100); }
        }
        StopServer(server);
        throw new Exception("the server stand-in did not start");
    }

    public static void StopServer(Process server)
    {
        server.Kill();
        server.WaitForExit();
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute { }
}
