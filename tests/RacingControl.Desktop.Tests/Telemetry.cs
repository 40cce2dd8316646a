using System.Net;
using System.Net.Sockets;
using HidApiWarpper;
using RacingControl.Desktop.Device;
using SimRaceTool.SDK;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RacingControl.Desktop.Tests;

/// <summary>
/// Sends game datagrams to the receivers' port and plugs the wheel-base stand-in in and out.
/// </summary>
public static class Telemetry
{
    static Telemetry()
    {
        // The SDK's read loops each block a pool thread; with two cores, requests would queue behind them.
        ThreadPool.SetMinThreads(16, 16);
        // The receivers write game settings under the documents folder; keep them out of the real one.
        Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory().FullName);
    }

    public static void Send(byte[] datagram)
    {
        using var udp = new UdpClient();
        udp.Send(datagram, new IPEndPoint(IPAddress.Loopback, 20777));
    }

    public static byte[] Packet(int length, params (int Offset, object Value)[] fields)
    {
        var packet = new byte[length];
        foreach (var (offset, value) in fields)
        {
            byte[] bytes = value switch
            {
                float f => BitConverter.GetBytes(f),
                ushort u => BitConverter.GetBytes(u),
                uint u => BitConverter.GetBytes(u),
                byte b => [b],
                _ => throw new ArgumentException(value.GetType().Name),
            };
            bytes.CopyTo(packet, offset);
        }
        return packet;
    }

    /// <summary>
    /// Starts the receiver, sends the datagrams, and returns the first data it reports.
    /// </summary>
    internal static async Task<GameData> Receive(Models.GameDataReceiver receiver, params byte[][] datagrams)
    {
        var received = new TaskCompletionSource<GameData>();
        receiver.DataReceived = data => received.TrySetResult(data);
        receiver.Start();
        try
        {
            foreach (var datagram in datagrams) Send(datagram);
            return await received.Task.WaitAsync(TimeSpan.FromSeconds(5));
        }
        finally
        {
            receiver.Stop();
        }
    }

    public static WheelBaseStandIn StandIn => WheelBaseStandIn.Current!;

    public static void Plug(bool present)
    {
        Environment.SetEnvironmentVariable("HIDAPI_STANDIN", present ? "4607:40965" : null);
        DeviceManager2.Instance.SearchDevice();
    }

    public static async Task<T> WaitFor<T>(Func<T?> probe) where T : class
    {
        for (var i = 0; i < 500; i++)
        {
            if (probe() is T value) return value;
            await Task.Delay(10);
        }
        throw new TimeoutException();
    }
}
