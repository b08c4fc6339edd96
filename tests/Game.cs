using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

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

    /// <summary>Ends the server stand-in a test started (it has exited when another one holds the port).</summary>
    public static void StopServer(Process server)
    {
        if (!server.HasExited) server.Kill();
        server.WaitForExit();
    }

    /// <summary>Runs a test's steps with the server stand-in up; Home is shown again before it stops.</summary>
    public static void WithServer(Action steps)
    {
        Boot();
        var server = StartServer();
        try { steps(); }
        finally
        {
            Home();
            StopServer(server);
        }
    }

    /// <summary>Home shown, with no popup and no chest opening left by an earlier test.</summary>
    public static void Home()
    {
        Boot();
        GUIManager.Me.OpeningChestEffect.gameObject.SetActive(false);
        for (int i = 0; i < 5 && GUIManager.CurrentPopup != null && GUIManager.CurrentPopup.PopupWidget.gameObject.activeInHierarchy; i++)
            Type("back", "wait 1");
        GUIManager.GoToSection(SECTION.Home);
        Type("wait 1");
    }

    public static SECTION Section => GUIManager.CurrentSection.Section;

    /// <summary>Runs the steps; the first error the game's scripts threw meanwhile (the engine logs it and
    /// goes on, as Unity does), or null.</summary>
    public static Exception Thrown(Action steps)
    {
        Exception first = null;
        var log = Engine.OnException;
        Engine.OnException = e => { first = first ?? e; log(e); };
        try { steps(); }
        finally { Engine.OnException = log; }
        return first;
    }

    /// <summary>Runs the game a quarter second at a time until done, at most the seconds given.</summary>
    public static void WaitFor(Func<bool> done, float seconds = 20)
    {
        for (float t = 0; t < seconds && !done(); t += 0.25f) Type("wait 0.25");
    }

    public static void WaitFor(SECTION section, float seconds = 20)
    {
        WaitFor(() => Section == section, seconds);
        Assert.True(section == Section, section + " expected, shown: " + Scene.Describe());
    }

    /// <summary>From Home, a typed attack up to the section given (the versus screen, or the match running).</summary>
    public static void Attack(SECTION upTo = SECTION.MissionStarting)
    {
        HomeTests.AtHome();
        Type("tap WidgetHome.btnAttack_Clicked");
        Assert.Equal(SECTION.OnlineSearch, Section);
        WaitFor(upTo, 30);
        // The section is current at once; its widget takes its data once the previous one has hidden.
        Type("wait 0.5");
    }

    /// <summary>Back to Home from the match or its end screen.</summary>
    public static void Leave()
    {
        MissionManager.Me.AIPlayer.enabled = true;
        if (Section == SECTION.LoadMission || Section == SECTION.MissionStarting) WaitFor(SECTION.MissionAction);
        if (Section == SECTION.Pause) Type("tap WidgetPause.btnExit_Clicked");
        if (Section == SECTION.MissionAction) Type("tap WidgetMissionAction.btnPaused_Clicked", "tap WidgetPause.btnExit_Clicked");
        if (Section == SECTION.MissionEnding) Type("tap WidgetMissionEnding.GoMainBase_Clicked");
        WaitFor(SECTION.Home);
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute { }
}
