using HidApiWarpper;
using SimRaceTool.SDK.Interface;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SimRaceTool.SDK.Tests;

/// <summary>
/// Registers the device ids once, as a program does, and plugs the wheel-base stand-in in and out.
/// </summary>
public static class StandIn
{
    static StandIn()
    {
        // The SDK's read loops each block a pool thread; with two cores, requests would queue behind them.
        ThreadPool.SetMinThreads(16, 16);
        SimApi.AddDeviceFilter(new DeviceFilter { vid = 4607, pid = 40965 }, DeviceType.WORKING);
        SimApi.AddDeviceFilter(new DeviceFilter { vid = 4607, pid = 40964 }, DeviceType.UPGRADE);
    }

    public static WheelBaseStandIn Device => WheelBaseStandIn.Current!;

    public static void Plug(bool present)
    {
        Environment.SetEnvironmentVariable("HIDAPI_STANDIN", present ? "4607:40965" : null);
        SimApi.SearchDevice(DeviceType.WORKING);
    }

    /// <summary>
    /// Waits for the answer that SimApi hands to the request's callback.
    /// </summary>
    public static async Task<T> Request<T>(Action<Action<object>?> request)
    {
        var reply = new TaskCompletionSource<object>();
        request(o => reply.TrySetResult(o));
        return (T)await reply.Task.WaitAsync(TimeSpan.FromSeconds(5));
    }

    public static async Task<T> WaitFor<T>(Func<T?> probe) where T : class
    {
        for (var i = 0; i < 500; i++)
        {
            if (probe() is T value) return value;
            await Task.Delay(10);
        }
        throw new TimeoutException();
    }
}
