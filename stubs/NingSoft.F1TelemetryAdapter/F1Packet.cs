/*
 * These are the packet types F1Adapter fills: a header holding the packet id and player car index,
 * and per-car arrays for lap data, telemetry and status.
 */
namespace NingSoft.F1TelemetryAdapter
{
    namespace Enums
    {
        /// <summary>
        /// The header's packet id.
        /// </summary>
        public enum PacketType : byte
        {
            LapData = 2,
            CarTelemetry = 6,
            CarStatus = 7,
        }
    }

    public class PacketHeader
    {
        public Enums.PacketType _PacketType { get; set; }

        public byte PlayerCarIndex { get; set; }
    }

    public abstract class F1Packet
    {
        public PacketHeader Header { get; set; } = new();
    }

    public class LapDataPacket : F1Packet
    {
        public LapData[] LapData { get; set; } = [];
    }

    public class LapData
    {
        public uint LastLapTimeInMS { get; set; }

        public uint CurrentLapTimeInMS { get; set; }

        public byte CarPosition { get; set; }

        public byte CurrentLapNum { get; set; }
    }

    public class CarTelemetryPacket : F1Packet
    {
        public CarTelemetryData[] CarTelemetryData { get; set; } = [];
    }

    public class CarTelemetryData
    {
        public ushort Speed { get; set; }

        public sbyte Gear { get; set; }

        public ushort EngineRPM { get; set; }
    }

    public class CarStatusPacket : F1Packet
    {
        public CarStatusData[] CarStatusData { get; set; } = [];
    }

    public class CarStatusData
    {
        public ushort MaxRPM { get; set; }
    }
}
