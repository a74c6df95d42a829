/*
 * Launches a helper server process, waits until its port accepts connections, and gathers its
 * stdout lines in a thread-safe queue for tests to read. Static helpers pick a free port, find the
 * stubs folder beside the tests folder from the source path, and step Host until a condition
 * holds.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>A python3 server on a free port of 127.0.0.1 ({0} in args), ended on Dispose.</summary>
public sealed class LocalServer : IDisposable
{
    readonly Process process;
    public readonly int Port = FreePort();
    /// <summary>
    /// Lines arrive on a background reader thread, so a concurrent queue is used.
    /// </summary>
    public readonly ConcurrentQueue<string> Output = new ConcurrentQueue<string>();

    public LocalServer(string args, string dir = null)
    {
        process = Process.Start(new ProcessStartInfo("python3", string.Format(args, Port))
            { WorkingDirectory = dir ?? "", RedirectStandardOutput = true, RedirectStandardError = true });
        process.OutputDataReceived += (s, e) => { if (e.Data != null) Output.Enqueue(e.Data); };
        process.BeginOutputReadLine();
        // Both streams are read so neither pipe fills and stalls the child; stderr lines have no
        // handler and are dropped.
        process.BeginErrorReadLine();
        // Polls up to 200 times, 25 ms apart, for about five seconds; if the port never opens, the
        // constructor returns without an error.
        for (int i = 0; i < 200; i++)
        {
            try { new TcpClient("127.0.0.1", Port).Dispose(); return; }
            catch (SocketException) { Thread.Sleep(25); }
        }
    }

    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>
    /// CallerFilePath is filled in when the caller is compiled with this source file's path, so
    /// stubs is found beside the tests folder whatever the working directory is.
    /// </summary>
    public static string Stubs([CallerFilePath] string file = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "../stubs"));

    public static void StepUntil(Func<bool> done)
    {
        // Up to 1000 Steps, with a 5 ms sleep between them to give background processes real time;
        // the final assert fails the test if done never turns true.
        for (int i = 0; i < 1000 && !done(); i++) { Host.Step(); Thread.Sleep(5); }
        Assert.True(done());
    }

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
    }
}
