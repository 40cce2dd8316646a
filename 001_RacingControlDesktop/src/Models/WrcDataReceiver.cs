using SimRaceTool.SDK;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace RacingControl.Desktop.Models
{
    internal class WrcDataReceiver : GameDataReceiver
    {
        readonly UdpClient UDP = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.1"), 20777));
        readonly CancellationTokenSource cts = new CancellationTokenSource();

        public override async void Start()
        {
            try
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\My Games\WRCG\UserSettings.cfg";
                if (File.Exists(path))
                {
                    string[] lines = File.ReadAllLines(path);
                    // Each line that starts with one of the three keys is replaced whole, whatever
                    // else it held; keys absent from the file are not added, and the rate line is
                    // left as found.
                    for (int i = lines.Length - 1; i >= 0; i--)
                    {
                        string line = lines[i];

                        if (line.StartsWith("WRC.Telemetry.TelemetryAdress"))
                        {
                            lines[i] = "WRC.Telemetry.TelemetryAdress = \"127.0.0.1\";";
                        }

                        if (line.StartsWith("WRC.Telemetry.EnableTelemetry"))
                        {
                            lines[i] = "WRC.Telemetry.EnableTelemetry = true;";
                        }

                        if (line.StartsWith("WRC.Telemetry.TelemetryPort"))
                        {
                            lines[i] = "WRC.Telemetry.TelemetryPort = 20777;";
                        }
                    }

                    File.WriteAllLines(path, lines);
                }
                else
                {
                    // If the Documents\My Games\WRCG folder does not exist, File.Create throws and
                    // the catch below skips file setup entirely.
                    File.Create(path).Close();
                    File.WriteAllLines(path, new string[] {
                        "WRC.Telemetry.TelemetryRate = 60;",
                        "WRC.Telemetry.TelemetryAdress = \"127.0.0.1\";",
                        "WRC.Telemetry.EnableTelemetry = true;",
                        "WRC.Telemetry.TelemetryPort = 20777;",
                    });
                }
            }
            catch (Exception)
            {

            }

            while (!cts.IsCancellationRequested)
            {
                try
                {
                    var result = await UDP.ReceiveAsync(cts.Token);
                    var receivedResults = result.Buffer;

                    // Reads reach byte 255, so packets shorter than 256 bytes are passed over.
                    if (receivedResults.Length >= 256)
                    {
                        // Seconds, turned into milliseconds as the device takes them.
                        Data.LapTime = (int)(BitConverter.ToSingle(receivedResults, 4) * 1000);
                        // Multiplied by 3.6 for m/s to km/h, then truncated: 20.0 gives 72.
                        Data.Speed = (short)(BitConverter.ToSingle(receivedResults, 28) * 3.6f);
                        // Gear arrives as a float and is truncated to a byte: 3.0 gives 3.
                        Data.Gear = (byte)BitConverter.ToSingle(receivedResults, 132);
                        Data.EngineRPM = (short)BitConverter.ToSingle(receivedResults, 148);
                        Data.MaxRPM = (short)BitConverter.ToSingle(receivedResults, 252);

                        // The same Data instance goes out with every packet and is overwritten by
                        // the next.
                        DataReceived?.Invoke(Data);
                    }
                }
                catch (SocketException) { }
                catch (OperationCanceledException)
                {
                    break;
                }
            }
        }
        public override void Stop()
        {
            // Cancelling first makes the pending ReceiveAsync end with OperationCanceledException,
            // which breaks the loop in Start.
            cts.Cancel();
            cts.Dispose();

            UDP.Close();
            UDP.Dispose();
        }
    }
}
