using RacingControl.Desktop.Device;
using RacingControl.Desktop.Models;
using SimRaceTool.SDK;
using System.Diagnostics;

namespace RacingControl.Desktop.ViewModels;

internal class DashboardLaunchViewModel : BindableBase
{
    private GameInfo? _Game;
    public GameInfo? Game
    {
        get => _Game;
        set => SetProperty(ref _Game, value);
    }
    private bool _IsRunning;
    public bool IsRunning
    {
        get => _IsRunning;
        set => SetProperty(ref _IsRunning, value);
    }
    /// <summary>
    /// 检查游戏插件（未找到插件文件会进入配置界面）
    /// </summary>
    public Action DashboardConfiguring { get; set; }
    public Action DashboardLaunched { get; set; }
    /// <summary>
    /// Read straight from the device manager on each access, with no change notification from this
    /// view model.
    /// </summary>
    public bool IsDeviceConnected { get => DeviceManager2.Instance.IsWorkingDeviceConnected; }
    private GameDataReceiver? GameDataReceiver { get; set; }

    public async void ToggleReceiver()
    {
        // 当 IsRunning 为 true 时，让方向盘显示配置页面
        if (IsRunning)
        {
            // 停止游戏数据接收器
            GameDataReceiver?.Stop();
            // Cleared so that the next start builds a fresh receiver.
            GameDataReceiver = null;
            // 启动方向盘状态轮询定时器
            DeviceManager2.Instance.StateTimer.Start();
            IsRunning = false;
        }
        else
        {
            // 停止方向盘状态轮询定时器
            DeviceManager2.Instance.StateTimer.Stop();
            // 进入插件配置界面
            DashboardConfiguring?.Invoke();
            // 等待 1s 以防游戏配置退出
            await Task.WhenAll(
                Task.Run(() =>
                {
                    // With no game selected this task ends at once. The toggle still completes
                    // after the delay, with no receiver.
                    if (Game == null) return;
                    // 根据游戏 ID 创建接收器
                    switch (Game.AppID)
                    {
                        // An AppID not listed here leaves GameDataReceiver null, so no data is
                        // forwarded. Two IDs share the Corsa receiver.
                        case "805550":
                        case "244210": GameDataReceiver = new CorsaDataReceiver(); break;
                        case "690790": GameDataReceiver = new DR2DataReceiver(); break;
                        case "2108330": GameDataReceiver = new F1DataReceiver(); break;
                        case "1551360": GameDataReceiver = new Forza5DataReceiver(); break;
                        case "2440510": GameDataReceiver = new ForzaMotorDataReceiver(); break;
                        case "1953520": GameDataReceiver = new WrcDataReceiver(); break;
                        case "227300": GameDataReceiver = new Ets2DataReceiver(); break;
                    }
                    if (GameDataReceiver != null)
                    {
                        // Each received frame is passed directly to the device manager.
                        GameDataReceiver.DataReceived = (GameData data) =>
                        {
                            // 将接收到的游戏数据写入设备
                            DeviceManager2.Instance.WriteGameData(data);
                        };
                        GameDataReceiver.Start();
                    }
                }),
                Task.Delay(1000)
            );
            // Reached only after both the receiver setup and the 1000 ms delay finish, whichever
            // takes longer.
            IsRunning = true;
            // 在仪表上显示配置信息
            DashboardLaunched?.Invoke();
        }
    }

    public void LaunchGame()
    {
        var info = new ProcessStartInfo($"steam://rungameid/{Game?.AppID}")
        { UseShellExecute = true };
        _ = Process.Start(info);
    }
}
