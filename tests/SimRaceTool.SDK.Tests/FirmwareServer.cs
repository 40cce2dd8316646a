/*
 * Runs an HttpListener on a free loopback port and answers each request from the Files dictionary,
 * which is looked up per request, so tests may change it between requests. It keeps serving until
 * Dispose closes the listener and clears the variable.
 */
using System.Net;
using System.Net.Sockets;

namespace SimRaceTool.SDK.Tests;

/// <summary>
/// Serves the files it is given under update/SimRaceTool/ on 127.0.0.1, and points the SDK at it
/// through SIMRACETOOL_FIRMWARE_SERVER while it lives.
/// </summary>
public sealed class FirmwareServer : IDisposable
{
    private readonly HttpListener Listener = new();

    public Dictionary<string, byte[]> Files { get; } = [];

    public FirmwareServer()
    {
        // Binding port 0 lets the system pick a free port; the probe is stopped so HttpListener
        // can take that number.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        Listener.Prefixes.Add(url);
        Listener.Start();
        Environment.SetEnvironmentVariable("SIMRACETOOL_FIRMWARE_SERVER", url);
        _ = Serve();
    }

    private async Task Serve()
    {
        while (Listener.IsListening)
        {
            var context = await Listener.GetContextAsync();
            // A path of /update/SimRaceTool/W000A_VER.bin is looked up as W000A_VER.bin; unknown
            // names get 404 with an empty body.
            var name = context.Request.Url!.AbsolutePath.Replace("/update/SimRaceTool/", "");
            if (Files.TryGetValue(name, out var body))
            {
                context.Response.ContentLength64 = body.Length;
                await context.Response.OutputStream.WriteAsync(body);
            }
            else
            {
                context.Response.StatusCode = 404;
            }
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("SIMRACETOOL_FIRMWARE_SERVER", null);
        Listener.Close();
    }
}
