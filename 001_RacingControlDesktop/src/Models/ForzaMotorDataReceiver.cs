using SimRaceTool.SDK;
using System.Net;
using System.Net.Sockets;

namespace RacingControl.Desktop.Models
{
    internal class ForzaMotorDataReceiver : GameDataReceiver
    {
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

                    // Reads reach byte 307, so a packet shorter than 308 bytes, such as the sled
                    // format, is passed over.
                    if (receivedResults.Length >= 308)
                    {
                        Data.MaxRPM = (short)BitConverter.ToSingle(receivedResults, 8);
                        Data.EngineRPM = (short)BitConverter.ToSingle(receivedResults, 16);
                        // Multiplied by 3.6 to turn m/s into km/h, then truncated: 30.0 gives 108.
                        Data.Speed = (short)(BitConverter.ToSingle(receivedResults, 244) * 3.6f);

                        // Seconds are turned into milliseconds before the cast: 83.7 s becomes 83700.
                        Data.BestTime = (int)(BitConverter.ToSingle(receivedResults, 284) * 1000);
                        Data.LastTime = (int)(BitConverter.ToSingle(receivedResults, 288) * 1000);
                        Data.LapTime = (int)(BitConverter.ToSingle(receivedResults, 292) * 1000);
                        // The lap is read as 16 bits and cast to byte, keeping only the low byte:
                        // lap 300 becomes 44.
                        Data.Lap = (byte)BitConverter.ToUInt16(receivedResults, 300);
                        Data.Position = (byte)(receivedResults[302]);
                        Data.Gear = receivedResults[307];

                        // The same Data object is passed on every packet and overwritten by the
                        // next one.
                        DataReceived?.Invoke(Data);

                    }
                }
                // A socket error ends this receive only; the next one is awaited.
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
