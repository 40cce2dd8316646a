using NingSoft.F1TelemetryAdapter.Enums;

namespace NingSoft.F1TelemetryAdapter
{
    /// <summary>
    /// Parses F1 23 UDP packets: little-endian, packed, a 29-byte header and then 22 cars.
    /// </summary>
    public static class F1Adapter
    {
        private const int HeaderSize = 29;

        /// <summary>
        /// Returns the packet for the lap data, car telemetry and car status ids, and null for any
        /// other id or for a packet shorter than its header.
        /// </summary>
        public static F1Packet? GetF1Packet(byte[] data)
        {
            if (data.Length < HeaderSize) return null;
            var header = new PacketHeader { _PacketType = (PacketType)data[6], PlayerCarIndex = data[27] };
            return header._PacketType switch
            {
                PacketType.LapData => new LapDataPacket
                {
                    Header = header,
                    LapData = Cars(data, 50, car => new LapData
                    {
                        LastLapTimeInMS = BitConverter.ToUInt32(data, car),
                        CurrentLapTimeInMS = BitConverter.ToUInt32(data, car + 4),
                        CarPosition = data[car + 30],
                        CurrentLapNum = data[car + 31],
                    }),
                },
                PacketType.CarTelemetry => new CarTelemetryPacket
                {
                    Header = header,
                    CarTelemetryData = Cars(data, 60, car => new CarTelemetryData
                    {
                        Speed = BitConverter.ToUInt16(data, car),
                        Gear = (sbyte)data[car + 15],
                        EngineRPM = BitConverter.ToUInt16(data, car + 16),
                    }),
                },
                PacketType.CarStatus => new CarStatusPacket
                {
                    Header = header,
                    CarStatusData = Cars(data, 55, car => new CarStatusData { MaxRPM = BitConverter.ToUInt16(data, car + 17) }),
                },
                _ => null,
            };
        }

        /// <summary>
        /// Reads each car that the packet holds whole, up to 22, from its offset.
        /// </summary>
        private static T[] Cars<T>(byte[] data, int size, Func<int, T> read)
        {
            var count = Math.Min(22, (data.Length - HeaderSize) / size);
            return Enumerable.Range(0, count).Select(i => read(HeaderSize + i * size)).ToArray();
        }
    }
}
