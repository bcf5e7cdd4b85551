/*
 * Serves fixed byte arrays over HTTP on the loopback address for the middleware tests. The
 * constructor picks a free port, starts an HttpListener on it and runs Serve on a pool thread.
 * Tests fill Files, then read Requests to see what was fetched. PollUntil lets a test pump an
 * Update method until a condition holds, and Dispose closes the listener, which ends the serve
 * loop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

/// <summary>A small HTTP server on 127.0.0.1 serving fixed files; anything else is a 404.</summary>
public sealed class TestServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    /// <summary>
    /// Keys are absolute paths without a query string, such as /ads.txt.
    /// </summary>
    public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
    /// <summary>
    /// Holds the path and query of every request in arrival order, so tests can assert query
    /// parameters.
    /// </summary>
    public readonly List<string> Requests = new List<string>();
    public string Url { get; }

    public TestServer()
    {
        Url = "http://127.0.0.1:" + FreePort();
        listener.Prefixes.Add(Url + "/");
        listener.Start();
        Task.Run(Serve);
    }

    /// <summary>
    /// Binding to port 0 lets the system pick an unused port, which is read back and then released.
    /// </summary>
    public static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext c;
            // GetContextAsync throws once the listener is closed, and that ends the loop.
            try { c = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            lock (Requests) Requests.Add(c.Request.Url.PathAndQuery);
            // Matching uses the path alone, so a query string does not change which file is
            // served.
            if (Files.TryGetValue(c.Request.Url.AbsolutePath, out var body)) c.Response.OutputStream.Write(body);
            else c.Response.StatusCode = 404;
            // Close sends the response, with or without a body.
            c.Response.Close();
        }
    }

    /// <summary>Calls poll every 10 ms until done, for at most 10 s.</summary>
    public static void PollUntil(Func<bool> done, Action poll)
    {
        var clock = Stopwatch.StartNew();
        // The done check runs before each poll, so a condition that is already true never calls
        // poll; the final assert fails the test with "timed out" after 10 s.
        while (!done() && clock.Elapsed < TimeSpan.FromSeconds(10))
        {
            poll();
            Thread.Sleep(10);
        }
        Xunit.Assert.True(done(), "timed out");
    }

    public void Dispose() => listener.Close();
}
