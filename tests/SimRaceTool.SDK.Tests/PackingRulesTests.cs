/*
 * Checks the byte layouts that Pack and Unpack use, on plain arrays without a device.
 */
using SimRaceTool.SDK.Interface;

namespace SimRaceTool.SDK.Tests;

public class PackingRulesTests
{
    [Fact]
    public void RpmSettingsByteSixHoldsTheModeInBitZeroAndTheThresholdAbove()
    {
        var data = new RpmSettings { TelemetryMode = 1, Threshold = 5, PercentList = [10, 20] }.Pack(null!);
        // Byte 6 is 5 << 1 | 1 = 0x0B, byte 5 holds the count 2, and byte 8 holds the second
        // percentage.
        Assert.Equal((0x0B, 2, 20), (data[6], data[5], data[8]));

        var settings = new RpmSettings().Unpack(data);
        Assert.Equal((1, 5), (settings.TelemetryMode, settings.Threshold));
        Assert.Equal([10, 20], settings.PercentList);
    }

    [Fact]
    public void ButtonBitsAreReadLeastSignificantFirst()
    {
        var report = new byte[20];
        report[16] = 0x01;
        report[17] = 0x04;
        report[19] = 0x80;

        var buttons = new InputData().Unpack(report).Buttons;
        // Byte 16 bit 0 is button 0, byte 17 bit 2 is 8 + 2 = 10, and byte 19 bit 7 is 24 + 7 =
        // 31.
        Assert.Equal([0, 10, 31], buttons.Select((pressed, i) => pressed ? i : -1).Where(i => i >= 0));
    }

    [Fact]
    public void UnpackedLightingsKeepAtMostSixteenColours()
    {
        var data = new byte[64];
        data[8] = 20;
        data[6] = 20;
        data[55] = 7;

        var lightings = new WheelLightings().Unpack(data);
        Assert.Equal((16, 16, 16), (lightings.Count, lightings.PacketNum, lightings.Colors.Count));
        Assert.Equal(7, lightings.Colors[15].R);
    }
}
