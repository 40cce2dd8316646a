using SimRaceTool.SDK;
using System.Net;
using System.Net.Sockets;

namespace RacingControl.Desktop.Models
{
    internal class Forza5DataReceiver: GameDataReceiver
    {
        /// <summary>
        /// The port is bound when the object is constructed, so a second receiver on the same port
        /// cannot be created while this one holds it.
        /// </summary>
        readonly UdpClient UDP = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.1"), 20777));
        readonly CancellationTokenSource cts = new CancellationTokenSource();

        public override async void Start()
        {
            while (!cts.IsCancellationRequested)
            {
                try
                {
                    var result = await UDP.ReceiveAsync(cts.Token);
                    var receivedResults = result.Buffer;

                    // Offsets below assume a packet of at least 320 bytes; a shorter datagram is
                    // passed over.
                    if (receivedResults.Length >= 320)
                    {
                        // Seconds, turned into milliseconds as the device takes them.
                        Data.LapTime = (int)(BitConverter.ToSingle(receivedResults, 304) * 1000);
                        // Multiplied by 3.6, the m/s to km/h factor, then truncated: 25.0 becomes
                        // 90.
                        Data.Speed = (short)(BitConverter.ToSingle(receivedResults, 256) * 3.6f);
                        Data.Gear = receivedResults[319];
                        Data.Lap = receivedResults[312];
                        // Float RPM is truncated toward zero when cast to short: 7421.9 becomes
                        // 7421.
                        Data.EngineRPM = (short)BitConverter.ToSingle(receivedResults, 16);
                        Data.Position = receivedResults[314];
                        Data.LastTime = (int)(BitConverter.ToSingle(receivedResults, 300) * 1000);
                        Data.MaxRPM = (short)BitConverter.ToSingle(receivedResults, 8);

                        // Each call passes the same Data instance, which the next packet
                        // overwrites.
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
            cts.Cancel();
            cts.Dispose();

            UDP.Close();
            UDP.Dispose();

        }
    }
}
