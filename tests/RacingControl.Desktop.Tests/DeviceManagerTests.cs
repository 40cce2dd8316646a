/*
 * Drives DeviceManager2 and two view models through Telemetry. Connecting fills the device state
 * and settings, and unplugging clears them. An input report becomes six percentages, and a running
 * Forza dashboard turns UDP packets into game-data reports.
 */
using System.Net;
using System.Net.Sockets;
using RacingControl.Desktop.Device;
using RacingControl.Desktop.Models;
using RacingControl.Desktop.ViewModels;
using SimRaceTool.SDK;
using SimRaceTool.SDK.Interface;

namespace RacingControl.Desktop.Tests;

public class DeviceManagerTests
{
    private static DeviceManager2 Manager => DeviceManager2.Instance;

    [Fact]
    public async Task ConnectionReadsTheDeviceAndDisconnectionResetsTheState()
    {
        // Unplugging and blanking each setting first means the values checked below can only come
        // from the next plug-in.
        Telemetry.Plug(false);
        Manager.MotorParameters = new MotorParameters();
        Manager.PedalsCurve = new PedalsCurve();
        Manager.ButtonLightings = new WheelLightings();
        Manager.RpmLightings = new WheelLightings();
        Manager.RpmSettings = new RpmSettings();

        Telemetry.Plug(true);
        Assert.True(Manager.IsWorkingDeviceConnected);
        Assert.Equal(0x0102, Manager.ReleaseNumber);
        // MaxAngle is 0 in the blank parameters, so a positive value shows that the reads after
        // connecting have finished.
        await Telemetry.WaitFor(() => Manager.MotorParameters.MaxAngle > 0 ? "" : null);
        Assert.Equal([41219, 50, 13, 10, 10, 900],
            new[] { Manager.DeviceState.WheelProductId, Manager.PedalsCurve.ClutchBitePoint, Manager.ButtonLightings.Colors.Count,
                Manager.RpmLightings.Colors.Count, Manager.RpmSettings.PercentList.Count, Manager.MotorParameters.MaxAngle });

        Telemetry.Plug(false);
        Assert.False(Manager.IsWorkingDeviceConnected);
        Assert.Equal((0, 0), (Manager.DeviceState.WheelProductId, Manager.ReleaseNumber));
    }

    [Fact]
    public async Task InputReportSetsTheSixPercentages()
    {
        Telemetry.Plug(true);
        var home = new HomeViewModel();
        // These are Int16 axes in the order X, Y, Throttle, LP, RP, Brake, Clutch after the 01 id;
        // the pad and button bytes stay zero.
        short[] axes = [0, 6553, 32767, 32767, -16385, 13107, 100];
        var report = new byte[20];
        report[0] = 0x01;
        for (int i = 0; i < axes.Length; i++) BitConverter.GetBytes(axes[i]).CopyTo(report, 1 + 2 * i);
        try
        {
            Telemetry.StandIn.SetInput(report);
            await Telemetry.WaitFor(() => home.LP == 50 ? "" : null);

            Assert.Equal([50, 75, 9, 49, 20, 0], new[] { home.LP, home.RP, home.Handbrake, home.Throttle, home.Brake, home.Clutch });
        }
        finally
        {
            // Restores the all-zero report so that later reads see idle axes.
            Telemetry.StandIn.SetInput([0x01, .. new byte[19]]);
        }
    }

    [Fact]
    public async Task DashboardForwardsForzaTelemetryToTheDevice()
    {
        Telemetry.Plug(true);
        var dashboard = new DashboardLaunchViewModel { Game = new GameInfo { AppID = "1551360", Name = "Forza Horizon 5" } };
        dashboard.ToggleReceiver();
        await Telemetry.WaitFor(() => dashboard.IsRunning ? "" : null);
        // The wait below compares by reference, so only a report that arrives after this packet
        // ends it.
        var before = Telemetry.StandIn.LastGameData;

        // 8000 and 6500 come back as the little-endian bytes 40 1F and 64 19, and 50 comes back as
        // 180. The bytes at 319, 314 and 312 come back in that order, and 12.5 and 84.25 come back
        // as 12500 and 84250.
        Telemetry.Send(Telemetry.Packet(324, (8, 8000f), (16, 6500f), (256, 50f), (300, 84.25f), (304, 12.5f), (312, (byte)2), (314, (byte)3), (319, (byte)4)));
        var report = await Telemetry.WaitFor(() => Telemetry.StandIn.LastGameData is var data && data != before ? data : null);
        Assert.Equal([0x01, 0x21, 0x01, 0x40, 0x1F, 0x64, 0x19, 180, 0, 4, 3, 2], report[..12]);
        Assert.Equal((12500, 84250), (BitConverter.ToInt32(report, 16), BitConverter.ToInt32(report, 20)));

        dashboard.ToggleReceiver();
        Assert.False(dashboard.IsRunning);
        // Throws if port 20777 is still bound, so this also checks that stopping the receiver
        // released the port.
        using var port = new UdpClient(new IPEndPoint(IPAddress.Loopback, 20777));
    }
}
