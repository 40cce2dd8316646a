/*
 * Sends hand-built datagrams through Telemetry.Receive into each game's receiver and compares the
 * first GameData it reports with values placed at fixed byte offsets. Float seconds come back as
 * whole milliseconds (83.75 becomes 83750) and a speed of 25 comes back as 90, a factor of 3.6. F1
 * packets are built by F1Packet so that only the player's car block holds the test values.
 */
using RacingControl.Desktop.Models;

namespace RacingControl.Desktop.Tests;

public class ReceiverTests
{
    [Fact]
    public async Task ForzaMotorGivesTimesInMilliseconds()
    {
        // The shorter sled format comes first and is passed over.
        var data = await Telemetry.Receive(new ForzaMotorDataReceiver(), new byte[232], Telemetry.Packet(311,
            (8, 9000f), (16, 7200f), (244, 25f), (284, 83.75f), (288, 84.25f), (292, 12.5f),
            (300, (ushort)3), (302, (byte)5), (307, (byte)4)));

        Assert.Equal([83750, 84250, 12500, 9000, 7200, 90, 3, 5, 4],
            new int[] { data.BestTime, data.LastTime, data.LapTime, data.MaxRPM, data.EngineRPM, data.Speed, data.Lap, data.Position, data.Gear });
    }

    [Fact]
    public async Task Dr2ReadsItsFloats()
    {
        var data = await Telemetry.Receive(new DR2DataReceiver(), Telemetry.Packet(264,
            (4, 61.5f), (28, 25f), (132, 3f), (144, 2f), (148, 5400f), (152, 1f), (156, 7f), (248, 59.5f), (252, 7800f)));

        Assert.Equal([61500, 90, 3, 2, 5400, 7, 59500, 7800],
            new int[] { data.LapTime, data.Speed, data.Gear, data.Lap, data.EngineRPM, data.Position, data.LastTime, data.MaxRPM });
    }

    [Fact]
    public async Task WrcReadsItsFloats()
    {
        var data = await Telemetry.Receive(new WrcDataReceiver(), Telemetry.Packet(264,
            (4, 61.5f), (28, 25f), (132, 3f), (148, 5400f), (252, 7800f)));

        Assert.Equal([61500, 90, 3, 5400, 7800], new int[] { data.LapTime, data.Speed, data.Gear, data.EngineRPM, data.MaxRPM });
    }

    [Fact]
    public async Task F1ReadsThePlayersCarFromTheThreePackets()
    {
        var data = await Telemetry.Receive(new F1DataReceiver(),
            F1Packet(6, 60, (0, (ushort)250), (15, (byte)6), (16, (ushort)11000)),
            F1Packet(7, 55, (17, (ushort)13000)),
            F1Packet(2, 50, (0, 91500u), (4, 12345u), (30, (byte)4), (31, (byte)1)));

        // Receive returns the first report, so this holds only if that report already carries the
        // fields of all three packets: RPM, speed and gear from id 6, MaxRPM from id 7, and lap,
        // position and times from id 2.
        Assert.Equal([11000, 250, 6, 13000, 1, 4, 12345, 91500],
            new int[] { data.EngineRPM, data.Speed, data.Gear, data.MaxRPM, data.Lap, data.Position, data.LapTime, data.BestTime });

        // Lap 1 ended with no best time yet (its last lap time was 0): lap 2 takes the first finished lap.
        var lap2 = await Telemetry.Receive(new F1DataReceiver(), F1Packet(2, 50, (0, 91500u), (31, (byte)2)));
        Assert.Equal(91500, lap2.BestTime);
    }

    /// <summary>
    /// An F1 23 packet for player car 3, whose fields are given; the other cars hold 0x11 bytes.
    /// </summary>
    private static byte[] F1Packet(byte id, int carSize, params (int Offset, object Value)[] playerCar)
    {
        const int player = 3;
        var car = Telemetry.Packet(carSize, playerCar);
        var packet = Enumerable.Repeat((byte)0x11, 29 + 22 * carSize).ToArray();
        // Repeat filled the header with 0x11 too, so it is zeroed before the id and player index
        // go in.
        Array.Clear(packet, 0, 29);
        packet[6] = id;
        packet[27] = player;
        // With carSize 60 the player's block starts at 29 + 3 × 60 = 209, in a packet of 29 + 22 ×
        // 60 = 1349 bytes.
        car.CopyTo(packet, 29 + player * carSize);
        return packet;
    }
}
