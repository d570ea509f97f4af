/*
 * Runs the start program as a child process through dotnet, feeds it commands on standard input
 * and gathers every line of its standard output. Output arrives on a reader thread, so the list is
 * only touched under its lock. Show asks for a screen and waits for the block the program prints,
 * and Until repeats Show until the wanted texts appear.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

/// <summary>The start program run as the README says: typed commands in, the screen out.</summary>
sealed class Game : IDisposable
{
    readonly Process process;
    readonly List<string> output = new List<string>();

    public Game(params string[] args)
    {
        var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = AppContext.BaseDirectory };
        foreach (string arg in args.Prepend("Start.dll")) info.ArgumentList.Add(arg);
        process = Process.Start(info);
        process.OutputDataReceived += (sender, e) => { lock (output) output.Add(e.Data); };
        process.BeginOutputReadLine();
    }

    /// <summary>
    /// Port 0 lets the system choose a free port, and the listener is closed again so that a server
    /// process can bind that port.
    /// </summary>
    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public string Log { get { lock (output) return string.Join("\n", output); } }

    public void Do(params string[] commands) => Array.ForEach(commands, process.StandardInput.WriteLine);

    public string Show()
    {
        int start;
        // The count is taken before show is sent, so a screen printed earlier is never returned.
        lock (output) start = output.Count;
        Do("show");
        for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 20; Thread.Sleep(20))
        {
            lock (output)
            {
                List<string> lines = output.Skip(start).SkipWhile(l => l != "== screen ==").ToList();
                int end = lines.IndexOf("== end ==");
                // end > 0 requires the end marker to come after the header; the header line is
                // kept in the result and the end marker is dropped.
                if (end > 0) return string.Join("\n", lines.Take(end));
            }
        }
        throw new TimeoutException("no screen\n" + Log);
    }

    /// <summary>The first screen, within ten seconds, that holds every text.</summary>
    public string Until(params string[] texts)
    {
        string screen = Show();
        for (var clock = Stopwatch.StartNew(); !texts.All(screen.Contains) && clock.Elapsed.TotalSeconds < 10; Thread.Sleep(100)) screen = Show();
        Assert.All(texts, text => Assert.Contains(text, screen));
        return screen;
    }

    public bool Ended() => process.WaitForExit(10000);

    public void Dispose()
    {
        if (!process.HasExited) process.Kill();
    }
}
