/*
 * Each test starts with a new FirmwareServer, the device plugged in and its state read once. It
 * then serves version files or images under the names SimApi requests and runs update checks or a
 * full flash in upgrade mode. Connection events are recorded from the constructor on, so
 * EnterUpgradeMode can require exactly the working device leaving and the upgrade device arriving.
 */
using System.Text;
using SimRaceTool.SDK.Interface;
using Xunit.Abstractions;

namespace SimRaceTool.SDK.Tests;

/// <summary>
/// The stand-in reports release 0x0102 (wireless 1.2), app 2.3 and wheel 1.5 (product 41219).
/// </summary>
public sealed class FirmwareUpdateTests : IDisposable
{
    private readonly FirmwareServer Server = new();
    private readonly List<(DeviceType, bool)> Changes = [];

    private readonly ITestOutputHelper Output;

    public FirmwareUpdateTests(ITestOutputHelper output)
    {
        Output = output;
        StandIn.Plug(true);
        // Blocks until ReadDeviceState answers, so every test begins after a completed exchange
        // with the device.
        StandIn.Request<DeviceState>(a => SimApi.ReadDeviceState(a)).Wait();
        SimApi.DeviceConnectionChanged += Record;
    }

    public void Dispose()
    {
        SimApi.DeviceConnectionChanged -= Record;
        if (StandIn.Device.InUpgradeMode) SimApi.ExitUpgradeMode();
        for (var i = 0; i < 100 && StandIn.Device.InUpgradeMode; i++) Thread.Sleep(10);
        Search();
        Server.Dispose();
    }

    private void Record(DeviceType type, bool connected) => Changes.Add((type, connected));

    private static void Search()
    {
        SimApi.SearchDevice(DeviceType.WORKING);
        SimApi.SearchDevice(DeviceType.UPGRADE);
    }

    /// <summary>
    /// The bool handed to the callback completes the task; a check that never answers fails after
    /// 10 seconds with a TimeoutException.
    /// </summary>
    private static Task<bool> Check(Action<Action<bool>> check)
    {
        var answer = new TaskCompletionSource<bool>();
        check(b => answer.TrySetResult(b));
        return answer.Task.WaitAsync(TimeSpan.FromSeconds(10));
    }

    private void Serve(string name, string text) => Server.Files[name] = Encoding.ASCII.GetBytes(text);

    private async Task EnterUpgradeMode()
    {
        SimApi.EnterUpgradeMode();
        // WaitFor needs a reference type, so an empty string signals that the device is in upgrade
        // mode.
        await StandIn.WaitFor(() => StandIn.Device.InUpgradeMode ? "" : null);
        Search();
        Assert.Equal([(DeviceType.WORKING, false), (DeviceType.UPGRADE, true)], Changes);
    }

    /// <summary>
    /// Runs an update to its status, and returns that status with the progress reported.
    /// </summary>
    private static async Task<(int Status, List<double> Progress)> Update(Action<Action<double>, Action<int>> start)
    {
        // Progress values are kept in the order reported; the status completes the wait, which
        // gives up after 30 seconds.
        var progress = new List<double>();
        var status = new TaskCompletionSource<int>();
        start(p => progress.Add(p), s => status.TrySetResult(s));
        return (await status.Task.WaitAsync(TimeSpan.FromSeconds(30)), progress);
    }

    /// <summary>
    /// Pads with 0xFF to the next multiple of 56 bytes: 130 bytes gain 38 to make 168, 60 gain 52,
    /// and 112 gain none, which is why the 112-byte image is compared unpadded.
    /// </summary>
    private static byte[] Padded(byte[] image) =>
        [.. image, .. Enumerable.Repeat((byte)0xFF, (56 - image.Length % 56) % 56)];

    [Fact]
    public async Task MotorCheckTellsWhetherAChipIsNewer()
    {
        Serve("DM1T_582_VER.bin", "1.2");
        Serve("DM1T_4NM_455_VER.bin", "2.4");
        // The wireless version 1.2 matches the device, but 2.4 is newer than app 2.3, so the check
        // says true; serving 2.3 makes both equal and the answer false.
        Assert.True(await Check(SimApi.CheckMotorUpdate));

        Serve("DM1T_4NM_455_VER.bin", "2.3");
        Assert.False(await Check(SimApi.CheckMotorUpdate));
    }

    [Fact]
    public async Task WheelCheckTellsANewerVersion()
    {
        Serve("W000A_VER.bin", "1.6");
        Assert.True(await Check(SimApi.CheckWheelUpdate));
    }

    [Fact]
    public async Task MotorUpdateFlashesBothChips()
    {
        var wireless = Enumerable.Range(0, 130).Select(i => (byte)i).ToArray();
        var mcu = Enumerable.Range(0, 112).Select(i => (byte)(255 - i)).ToArray();
        Server.Files["DM1T_582_APP.bin"] = wireless;
        Server.Files["DM1T_4NM_455_APP.bin"] = mcu;
        await EnterUpgradeMode();

        var (status, progress) = await Update((p, s) => SimApi.StartUpdateMotor(p, s));
        Output.WriteLine($"status {status}, progress {string.Join(" ", progress.Select(p => $"{p:0.#}"))}");

        Assert.Equal(0, status);
        Assert.Equal(100, progress.Last());
        Assert.Equal(Padded(wireless), StandIn.Device.FlashedImage(0xC0));
        Assert.Equal(mcu, StandIn.Device.FlashedImage(0x80));
    }

    [Fact]
    public async Task WheelUpdateFlashesTheWheel()
    {
        var wheel = Enumerable.Range(0, 60).Select(i => (byte)(i * 3)).ToArray();
        Server.Files["W000A_APP.bin"] = wheel;
        await EnterUpgradeMode();

        var (status, progress) = await Update((p, s) => SimApi.StartUpdateWheel(p, s));

        Assert.Equal(0, status);
        Assert.Equal(100, progress.Last());
        Assert.Equal(Padded(wheel), StandIn.Device.FlashedImage(0xA0));
    }

    [Fact]
    public async Task UnansweredEraseFailsTheMotorUpdate()
    {
        Server.Files["DM1T_582_APP.bin"] = [1, 2, 3];
        Server.Files["DM1T_4NM_455_APP.bin"] = [4, 5, 6];
        await EnterUpgradeMode();
        // The stand-in leaves while the upgrade device still holds its interface, so nothing answers.
        Environment.SetEnvironmentVariable("HIDAPI_STANDIN", null);
        SimApi.SearchDevice(DeviceType.WORKING);

        Assert.Equal(2, (await Update((p, s) => SimApi.StartUpdateMotor(p, s))).Status);
        // The upgrade device is searched while the variable is still cleared, then both types are
        // searched again with it restored for the next test.
        SimApi.SearchDevice(DeviceType.UPGRADE);
        Environment.SetEnvironmentVariable("HIDAPI_STANDIN", "4607:40965");
        Search();
    }

    [Fact]
    public async Task MissingImageFailsBeforeErasing()
    {
        await EnterUpgradeMode();
        var sent = StandIn.Device.Received.Count;

        // No files are served, so the update ends with status 1; after a short wait the device's
        // received count must not have grown.
        Assert.Equal(1, (await Update((p, s) => SimApi.StartUpdateMotor(p, s))).Status);
        await Task.Delay(100);
        Assert.Equal(sent, StandIn.Device.Received.Count);
    }
}
