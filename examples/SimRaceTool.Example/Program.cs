/*
 * Registers the connection handler and both filters before any search, then searches every half
 * second until the working interface connects. It then reads the state and motor parameters, flips
 * MaxAngle and reads it back, and ends on one input report.
 */
using SimRaceTool.SDK;
using SimRaceTool.SDK.Interface;

// Finds the wheel base, prints what it reports, and changes its steering angle through SimApi.
var connected = new TaskCompletionSource();
SimApi.DeviceConnectionChanged += (type, isConnected) =>
{
    // An upgrade-mode connection does not end the wait, so the loop keeps searching.
    if (type == DeviceType.WORKING && isConnected) connected.TrySetResult();
};
SimApi.AddDeviceFilter(new DeviceFilter { vid = 4607, pid = 40965 }, DeviceType.WORKING);
SimApi.AddDeviceFilter(new DeviceFilter { vid = 4607, pid = 40964 }, DeviceType.UPGRADE);

Console.WriteLine("Searching for the wheel base...");
while (!connected.Task.IsCompleted)
{
    SimApi.SearchDevice(DeviceType.WORKING);
    SimApi.SearchDevice(DeviceType.UPGRADE);
    // Returns at once when the connection arrives, otherwise after 500 ms to search again.
    await Task.WhenAny(connected.Task, Task.Delay(500));
}

var properties = SimApi.GetDeviceProperties()!;
Console.WriteLine($"Device: vendor {properties.VendorId}, product {properties.ProductId}, release 0x{properties.ReleaseNumber:X4}");

var state = (DeviceState)await Request(SimApi.ReadDeviceState);
Console.WriteLine($"State: app {state.AppVersion}, wheel connected {state.IsWheelConnected} (product {state.WheelProductId}, version {state.WheelVersion}), temperature {state.Temperature}");

var motor = (MotorParameters)await Request(SimApi.ReadMotorParameters);
Console.WriteLine($"Motor parameters read: MaxAngle {motor.MaxAngle}, ForceFeedbackGain {motor.ForceFeedbackGain}, MaxTorque {motor.MaxTorque}");
// 1080 becomes 900 and any other angle becomes 1080, so each run toggles it.
motor.MaxAngle = motor.MaxAngle == 1080 ? 900 : 1080;
// The write's reply value is discarded; awaiting it keeps the read-back after the write.
await Request(done => SimApi.WriteMotorParameter(motor, done));
var readBack = (MotorParameters)await Request(SimApi.ReadMotorParameters);
Console.WriteLine($"Motor parameters written with MaxAngle {motor.MaxAngle}, read back: MaxAngle {readBack.MaxAngle}, ForceFeedbackGain {readBack.ForceFeedbackGain}, MaxTorque {readBack.MaxTorque}");

var input = new TaskCompletionSource<InputData>();
SimApi.DeviceInput += data => input.TrySetResult(data);
var report = await input.Task.WaitAsync(TimeSpan.FromSeconds(10));
// Prints the index of each pressed button, so [true, false, true] gives 0, 2.
Console.WriteLine($"Input: X {report.X}, Throttle {report.Throttle}, Brake {report.Brake}, Clutch {report.Clutch}, LP {report.LP}, RP {report.RP}, pressed buttons [{string.Join(", ", report.Buttons.Select((pressed, i) => pressed ? i : -1).Where(i => i >= 0))}]");

// SimApi answers through a callback on its read loop; this waits for that answer.
static Task<object> Request(Action<Action<object>?> request)
{
    var reply = new TaskCompletionSource<object>();
    request(o => reply.TrySetResult(o));
    // A second callback is ignored, and no reply within 10 seconds faults the task with
    // TimeoutException.
    return reply.Task.WaitAsync(TimeSpan.FromSeconds(10));
}
