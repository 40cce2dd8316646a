/*
 * Exercises SimApi against StandIn.Device, which each test's constructor plugs in. The tests cover
 * connection events, the state and input reports, read, change and write-back round trips for each
 * settings block, the packed game data report and the calibration commands. Requests go through
 * StandIn.Request, which waits for the callback's object and casts it. Round trips change a read
 * value relative to itself, such as 1080 against 540 or a colour byte XOR 0xFF, so the write
 * differs from the stored value whatever state an earlier test left.
 */
using System.Drawing;
using SimRaceTool.SDK.Interface;

namespace SimRaceTool.SDK.Tests;

public class SimApiTests
{
    public SimApiTests() => StandIn.Plug(true);

    [Fact]
    public void ConnectionChangesAreReported()
    {
        // Unplugged before subscribing, so the connect below is the first event recorded.
        StandIn.Plug(false);
        var changes = new List<(DeviceType, bool)>();
        SimApi.ConnectionChangedDelegate record = (type, connected) => changes.Add((type, connected));
        SimApi.DeviceConnectionChanged += record;
        try
        {
            StandIn.Plug(true);
            var properties = SimApi.GetDeviceProperties()!;
            Assert.Equal((4607, 40965, 0x0102), (properties.VendorId, properties.ProductId, properties.ReleaseNumber));
            Assert.Equal(0x0102, SimApi.ReleaseNumber);

            StandIn.Plug(false);
            Assert.Null(SimApi.GetDeviceProperties());
            // With nothing connected, the properties are null and ReleaseNumber drops to 0.
            Assert.Equal(0, SimApi.ReleaseNumber);
            Assert.Equal([(DeviceType.WORKING, true), (DeviceType.WORKING, false)], changes);
        }
        finally
        {
            SimApi.DeviceConnectionChanged -= record;
        }
    }

    [Fact]
    public async Task DeviceStateIsRead()
    {
        var state = await StandIn.Request<DeviceState>(a => SimApi.ReadDeviceState(a));

        Assert.Equal(new Version(2, 3), state.AppVersion);
        Assert.True(state.IsWheelConnected);
        Assert.Equal((41219, new Version(1, 5)), (state.WheelProductId, state.WheelVersion));
        Assert.Equal((10, 13, 40), (state.RpmLightCount, state.ButtonLightCount, state.Temperature));
        Assert.Equal((0x1234, new Version(3, 4)), (state.ConsoleProductId, state.ConsoleVersion));
    }

    [Fact]
    public async Task InputReportRaisesDeviceInput()
    {
        short[] axes = [-1200, 300, 30000, 100, 200, 20000, 10000];
        var report = new byte[20];
        report[0] = 0x01;
        // Byte 0 is 0x01, the seven axes follow as little-endian shorts in bytes 1 to 14, the dpad
        // sits in byte 15, and byte 17 bit 2 is button 10.
        for (int i = 0; i < axes.Length; i++) BitConverter.GetBytes(axes[i]).CopyTo(report, 1 + 2 * i);
        report[15] = 3;
        report[17] = 0x04;
        var received = new TaskCompletionSource<InputData>();
        // Reports with other axis values, such as the zeroed one set in finally, are ignored.
        SimApi.DeviceInputDelegate handler = data => { if (data.X == -1200) received.TrySetResult(data); };
        SimApi.DeviceInput += handler;
        try
        {
            StandIn.Device.SetInput(report);
            var input = await received.Task.WaitAsync(TimeSpan.FromSeconds(5));

            Assert.Equal([-1200, 300, 30000, 100, 200, 20000, 10000, 3],
                new[] { input.X, input.Y, input.Throttle, input.LP, input.RP, input.Brake, input.Clutch, input.Dpad });
            Assert.Equal([10], input.Buttons.Select((pressed, i) => pressed ? i : -1).Where(i => i >= 0));
        }
        finally
        {
            SimApi.DeviceInput -= handler;
            // Puts back a report with every axis and button at zero so later tests see idle input.
            StandIn.Device.SetInput([0x01, .. new byte[19]]);
        }
    }

    [Fact]
    public async Task MotorParametersAreWrittenAndReadBack()
    {
        var motor = await StandIn.Request<MotorParameters>(a => SimApi.ReadMotorParameters(a));
        motor.MaxAngle = motor.MaxAngle == 1080 ? 540 : 1080;
        motor.LockForceGain = 75;

        Assert.Equal(0, await StandIn.Request<byte>(a => SimApi.WriteMotorParameter(motor, a)));
        // Assert.Equivalent compares member by member, so the read-back object must hold the
        // changed angle and gain.
        Assert.Equivalent(motor, await StandIn.Request<MotorParameters>(a => SimApi.ReadMotorParameters(a)));
    }

    [Fact]
    public async Task ButtonLightingsAreWrittenAndReadBack()
    {
        var lightings = await StandIn.Request<WheelLightings>(a => SimApi.ReadButtonLightings(0, a));
        Assert.Equal(13, lightings.Colors.Count);
        // XOR with 0xFF always changes the red byte, so the write cannot match the stored colour
        // by chance.
        lightings.Colors[2] = Color.FromArgb(lightings.Colors[2].R ^ 0xFF, 0, 40);
        lightings.Brightness = 30;

        await StandIn.Request<byte>(a => SimApi.WriteButtonLightings(lightings, a));
        var readBack = await StandIn.Request<WheelLightings>(a => SimApi.ReadButtonLightings(0, a));
        Assert.Equal((lightings.Colors[2], 30), (readBack.Colors[2], readBack.Brightness));
    }

    [Fact]
    public async Task ButtonLightingsWrittenWithoutAReadReachTheButtonGroup()
    {
        // The RPM group's profile is kept to show that a button write without a prior read leaves
        // it untouched.
        var rpmGroup = StandIn.Device.Profile(5, 0);
        var lightings = new WheelLightings { Brightness = 55, Colors = Enumerable.Repeat(Color.FromArgb(1, 2, 3), 13).ToList() };

        await StandIn.Request<byte>(a => SimApi.WriteButtonLightings(lightings, a));

        var buttonGroup = StandIn.Device.Profile(5, 1);
        // In the button group's profile, byte 8 holds the colour count 13, byte 9 the brightness
        // 55, and bytes 10 to 12 the first colour's red, green and blue.
        Assert.Equal((1, 13, 55, 1, 2, 3), (buttonGroup[4], buttonGroup[8], buttonGroup[9], buttonGroup[10], buttonGroup[11], buttonGroup[12]));
        Assert.Equal(rpmGroup, StandIn.Device.Profile(5, 0));
    }

    [Fact]
    public async Task RpmLightingsAreWrittenAndReadBack()
    {
        var lightings = await StandIn.Request<WheelLightings>(a => SimApi.ReadRpmLightings(a));
        Assert.Equal(10, lightings.Colors.Count);
        lightings.Colors[9] = Color.FromArgb(lightings.Colors[9].R ^ 0xFF, 10, 20);

        await StandIn.Request<byte>(a => SimApi.WriteRpmLightings(lightings, a));
        var readBack = await StandIn.Request<WheelLightings>(a => SimApi.ReadRpmLightings(a));
        Assert.Equal((10, lightings.Colors[9]), (readBack.Colors.Count, readBack.Colors[9]));
    }

    [Fact]
    public async Task RpmSettingsAreWrittenAndReadBack()
    {
        var settings = await StandIn.Request<RpmSettings>(a => SimApi.ReadRpmSettings(a));
        settings.Threshold = settings.Threshold == 90 ? 80 : 90;
        settings.TelemetryMode = 1;
        settings.PercentList[0] = 5;

        await StandIn.Request<byte>(a => SimApi.WriteRpmSettings(settings, a));
        Assert.Equivalent(settings, await StandIn.Request<RpmSettings>(a => SimApi.ReadRpmSettings(a)));
    }

    [Fact]
    public async Task PedalsCurveIsWrittenAndReadBack()
    {
        var curve = await StandIn.Request<PedalsCurve>(a => SimApi.ReadPedalsCurve(a));
        // XOR 0x100 always changes the point's X.
        curve.BrakeCureve[1] = new Point(curve.BrakeCureve[1].X ^ 0x100, 30000);
        curve.ClutchBitePoint = 70;
        curve.BrakeReverse = 1;

        await StandIn.Request<byte>(a => SimApi.WritePedalsCurve(curve, a));
        Assert.Equivalent(curve, await StandIn.Request<PedalsCurve>(a => SimApi.ReadPedalsCurve(a)));
    }

    [Fact]
    public async Task GameDataReachesTheDeviceAsThePackedReport()
    {
        var before = StandIn.Device.LastGameData;
        SimApi.WriteGameData(new GameData
        {
            MaxRPM = 8000, EngineRPM = 6500, Speed = 212, Gear = 4, Position = 3, Lap = 2,
            LapTime = 83700, LastTime = 84100, BestTime = 83000,
        });

        var expected = new byte[64];
        // Bytes 3 and 4 hold MaxRPM 8000 as 0x1F40, bytes 5 and 6 EngineRPM 6500 as 0x1964, and
        // bytes 7 and 8 speed 212, followed by gear, position and lap; the three lap times follow
        // as 32-bit integers at 16, 20 and 24.
        new byte[] { 0x01, 0x21, 0x01, 0x40, 0x1F, 0x64, 0x19, 0xD4, 0x00, 4, 3, 2 }.CopyTo(expected, 0);
        BitConverter.GetBytes(83700).CopyTo(expected, 16);
        BitConverter.GetBytes(84100).CopyTo(expected, 20);
        BitConverter.GetBytes(83000).CopyTo(expected, 24);
        // WriteGameData takes no callback, so the test polls until LastGameData is no longer the
        // array seen before the write.
        Assert.Equal(expected, await StandIn.WaitFor(() => StandIn.Device.LastGameData == before ? null : StandIn.Device.LastGameData));
    }

    [Fact]
    public async Task CenterCalibrationIsEnteredAndLeft()
    {
        Assert.Equal(0, await StandIn.Request<byte>(a => SimApi.EnterCenterCalibration(a)));
        Assert.Equal(0, await StandIn.Request<byte>(a => SimApi.ExitCenterCalibration(a)));
        // The last two reports received are the enter and leave commands, which differ only in
        // their third byte.
        Assert.Equal([[0x01, 0xFD, 0x01], [0x01, 0xFD, 0x02]], StandIn.Device.Received.TakeLast(2));
    }

    [Fact]
    public async Task PaddlesCalibrationIsEnteredAndLeft()
    {
        Assert.Equal(0, await StandIn.Request<byte>(a => SimApi.EnterPeddlesCalibration(a)));
        Assert.Equal(0, await StandIn.Request<byte>(a => SimApi.ExitPeddlesCalibration(a)));
        Assert.Equal([[0x01, 0xFD, 0x03], [0x01, 0xFD, 0x04]], StandIn.Device.Received.TakeLast(2));
    }
}
