/*
 * Switches on the UDP telemetry output in the game's hardware settings XML, then listens on a
 * fixed local UDP port for packets. Each packet is read as little floats at fixed byte offsets
 * into the shared Data object, and DataReceived is raised. Start runs its loop until Stop cancels
 * the token, which ends the pending receive.
 */
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;

namespace RacingControl.Desktop.Models;
internal class DR2DataReceiver : GameDataReceiver
{
    /// <summary>
    /// The socket binds as soon as the receiver is constructed, and only on loopback, so it only
    /// gets packets sent from the same machine.
    /// </summary>
    private readonly UdpClient UDP = new(new IPEndPoint(IPAddress.Parse("127.0.0.1"), 20777));
    private readonly CancellationTokenSource cts = new();
    public override async void Start()
    {
        // Enable UDP
        try
        {
            var path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
                + "\\My Games\\DiRT Rally 2.0\\hardwaresettings\\hardware_settings_config.xml";
            // A missing file or bad XML throws and is swallowed below. A missing udp element just
            // skips the edits, but the unchanged file is still saved.
            var config = XDocument.Load(path).Root;
            var udp_config = config?.Element("motion_platform")?.Element("udp");
            udp_config?.SetAttributeValue("enabled", true);
            udp_config?.SetAttributeValue("extradata", 3);
            config?.Save(path);
        }
        catch (Exception)
        {

        }
        while (!cts.IsCancellationRequested)
        {
            try
            {
                var result = await UDP.ReceiveAsync(cts.Token);
                var packet = result.Buffer;
                // Every reading below uses a float at a fixed byte offset, the last at 252, so a
                // packet shorter than 256 bytes is passed over.
                if (packet.Length < 256) continue;
                // Times come in seconds and go to the device in milliseconds.
                Data.LapTime = (int)(BitConverter.ToSingle(packet, 4) * 1000);
                // Scaled by 3.6, metres per second to kilometres per hour, so 25.0 becomes 90.
                Data.Speed = (short)(BitConverter.ToSingle(packet, 28) * 3.6f);
                // Casting a float to byte truncates, so 3.0 gives gear 3.
                Data.Gear = (byte)BitConverter.ToSingle(packet, 132);
                Data.Lap = (byte)(BitConverter.ToSingle(packet, 144));
                Data.EngineRPM = (short)(BitConverter.ToSingle(packet, 148));
                Data.Position = (byte)(BitConverter.ToSingle(packet, 156));
                Data.LastTime = (int)(BitConverter.ToSingle(packet, 248) * 1000);
                Data.MaxRPM = (short)(BitConverter.ToSingle(packet, 252));
                DataReceived?.Invoke(Data);
            }
            catch (SocketException) { }
            catch (OperationCanceledException)
            {
                // Stop's cancel arrives here through ReceiveAsync and ends the loop.
                break;
            }
        }
    }

    /// <summary>
    /// The socket and token are disposed, so this instance cannot be started again.
    /// </summary>
    public override void Stop()
    {
        cts.Cancel();
        cts.Dispose();
        UDP.Close();
        UDP.Dispose();
    }
}
