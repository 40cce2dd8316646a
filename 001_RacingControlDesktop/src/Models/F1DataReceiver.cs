/*
 * Listens on local UDP port 20777 for F1 game telemetry, after first trying to switch on UDP
 * output in the game's hardware settings XML. F1Adapter parses each datagram. Only car telemetry,
 * car status and lap data packets are read, each for the player's car index, into the Data object
 * shared through GameDataReceiver. Subscribers hear of changes only when a lap data packet
 * arrives. Stop cancels the receive loop and closes the socket.
 */
using NingSoft.F1TelemetryAdapter;
using NingSoft.F1TelemetryAdapter.Enums;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;

namespace RacingControl.Desktop.Models
{
    internal class F1DataReceiver : GameDataReceiver
    {
        private readonly UdpClient UDP = new(new IPEndPoint(IPAddress.Parse("127.0.0.1"), 20777));
        private readonly CancellationTokenSource cts = new();

        private IPEndPoint FromIP;

        /// <summary>
        /// Being async void, this returns to the caller at the first await and cannot be awaited.
        /// </summary>
        public override async void Start()
        {
            try
            {
                // If the file is missing or malformed, the exception is swallowed and receiving
                // still starts.
                var path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\My Games\\F1 23\\hardwaresettings\\hardware_settings_config.xml";
                var xml = XDocument.Load(path);
                var root = xml.Root;
                var udp = root?.Element("motion")?.Element("udp");
                udp?.SetAttributeValue("enabled", true);
                root?.Save(path);
            }
            catch (Exception) { }

            while (!cts.IsCancellationRequested)
            {
                try
                {
                    // Cancelling the token from Stop makes this throw OperationCanceledException,
                    // which ends the loop below.
                    var recv = await UDP.ReceiveAsync(cts.Token);
                    byte[] recvBuffer = recv.Buffer;

                    if (recvBuffer.Length > 0 && F1Adapter.GetF1Packet(recvBuffer) is F1Packet f1Packet)
                    {
                        byte playerCarIndex = f1Packet.Header.PlayerCarIndex;
                        // Packet subtypes differ by packet type, so the array members are looked
                        // up at runtime through dynamic.
                        dynamic packet = f1Packet;

                        switch (f1Packet.Header._PacketType)
                        {
                            case PacketType.CarTelemetry:
                                var carTelemetry = packet.CarTelemetryData[playerCarIndex];
                                Data.EngineRPM = (short)carTelemetry.EngineRPM;
                                Data.Speed = (short)carTelemetry.Speed;
                                Data.Gear = (byte)carTelemetry.Gear;
                                break;
                            case PacketType.CarStatus:
                                var carStatus = packet.CarStatusData[playerCarIndex];
                                Data.MaxRPM = (short)carStatus.MaxRPM;
                                break;
                            case PacketType.LapData:
                                var lapData = packet.LapData[playerCarIndex];
                                Data.Lap = lapData.CurrentLapNum;
                                Data.Position = lapData.CarPosition;
                                Data.LapTime = (int)lapData.CurrentLapTimeInMS;
                                // Lap 0 means no lap has started, so the best time resets to 0. On
                                // lap 1 the only figure is the last lap time. After that the
                                // smaller time is kept, e.g. min(92000, 91500) = 91500 ms; a best
                                // time still 0 (lap 1 had no finished lap) takes the last lap time.
                                Data.BestTime = Data.Lap switch
                                {
                                    0 => 0,
                                    1 => (int)lapData.LastLapTimeInMS,
                                    _ when Data.BestTime == 0 => (int)lapData.LastLapTimeInMS,
                                    _ => Math.Min(Data.BestTime, (int)lapData.LastLapTimeInMS),
                                };

                                // Telemetry and status updates written earlier reach subscribers
                                // only with this event.
                                DataReceived?.Invoke(Data);
                                break;
                        }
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
            // Cancelling before closing the socket lets the pending receive end through
            // cancellation.
            cts.Cancel();
            cts.Dispose();

            UDP.Close();
            UDP.Dispose();
        }
    }
}
