using System.Runtime.InteropServices;
using System.Text;

namespace RacingControl.Desktop;

/// <summary>
/// App.xaml 的交互逻辑
/// </summary>
public partial class App
{
    /// <summary>
    /// Activates and displays a window, restoring it if it is minimized or maximized.
    /// </summary>
    private const int SW_SHOWNORMAL = 1;

    /// <summary>
    /// 防止程序多次运行的互斥锁
    /// </summary>
    private static Mutex? _instanceMutex;

    /// <summary>
    /// Sets the thread that created the specified window into the foreground and activates the window.
    /// Keyboard input is directed to the window, and various visual cues are changed for the user.
    /// The system assigns a slightly higher priority to the thread that created the foreground window
    /// than it does to other threads.
    /// </summary>
    /// <param name="hWnd">A handle to the window that should be activated and brought to the foreground.</param>
    /// <returns><see langword="true"/> if the window was brought to the foreground, <see langword="false"/> if the window could not be brought to the foreground.</returns>
    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);

    /// <summary>
    /// Activates a window.
    /// </summary>
    /// <param name="hWnd">A handle to the window to be shown.</param>
    /// <param name="nCmdShow">Controls how the window is to be shown.</param>
    /// <returns>If the window was previously visible, the return value is <see langword="true"/>. If the window was previously hidden, the return value is <see langword="false"/>.</returns>
    [DllImport("user32.dll")]
    private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

    /// <summary>
    /// 构造函数
    /// </summary>
    public App()
    {
        // All three handlers are registered once at startup. Each shows the exception in a message
        // box so it is not lost silently.
        Startup += (sender, e) =>
        {
            DispatcherUnhandledException += (s, b) =>
            {
                try
                {
                    // Handled is set before showing the box, so the dispatcher exception does not
                    // end the app even if the box itself throws.
                    b.Handled = true;
                    MessageBox.Show($"捕获异常：{b.Exception}");
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"捕获异常时发生错误: {ex}");
                }
            };
            TaskScheduler.UnobservedTaskException += (s, h) =>
            {
                MessageBox.Show($"捕获线程内异常：{h.Exception}");
                // Marking it observed keeps the faulted task's exception from being escalated any
                // further.
                h.SetObserved();
            };
            AppDomain.CurrentDomain.UnhandledException += (s, o) =>
            {
                var sb = new StringBuilder();
                // This event cannot stop termination, so the prefix tells the user the process is
                // about to end.
                if (o.IsTerminating)
                    sb.Append("程序即将终止");
                if (o.ExceptionObject is Exception ex)
                    sb.Append(ex);
                else
                    sb.Append(o.ExceptionObject);
                MessageBox.Show(sb.ToString());
            };
        };
    }

    /// <summary>
    /// 应用程序启动时的额外处理
    /// </summary>
    /// <param name="e"></param>
    protected override void OnStartup(StartupEventArgs e)
    {
        // 创建互斥锁，防止程序多次运行
        _instanceMutex = new Mutex(true, "71684fbe-38e3-4680-8108-eb5e767ff146", out var createdNew);
        // Another process already owns the named mutex. This instance gives focus to that one and
        // exits before any window or language setup runs.
        if (!createdNew)
        {
            // 如果互斥锁已经存在，说明程序已经在运行，将其前置后结束运行
            BringExistingInstanceToFront();
            Environment.Exit(0); // 结束运行
        }

        base.OnStartup(e);
        InitializeLanguage();
    }

    private static void InitializeLanguage()
    {
        var settings = RacingControl.Desktop.Properties.Settings.Default;
        var language = settings.Language;
        // 首次运行
        if (string.IsNullOrEmpty(language))
        {
            // Only on first run: zh-CN and zh-TW keep the system UI culture and anything else
            // falls back to en-US. The choice is saved, so later runs skip detection.
            language = CultureInfo.CurrentUICulture.Name;
            if (language != "zh-CN" && language != "zh-TW")
                language = "en-US";
            settings.Language = language;
            settings.Save();
        }
        RacingControl.Desktop.Properties.ResourcesManager.Instance.ChangeCulture(language);
    }

    /// <summary>
    /// 窗口显示到前台
    /// </summary>
    private void BringExistingInstanceToFront()
    {
        // 尝试找到之前的应用程序实例并将其显示到前台
        var current = Process.GetCurrentProcess();
        Process[] processes = Process.GetProcessesByName(current.ProcessName);

        foreach (Process process in processes)
        {
            // Processes are matched by name, so the first other match is taken as the running
            // instance.
            if (process.Id == current.Id)
                continue;

            IntPtr handle = process.MainWindowHandle;
            // If that process has no main window, the search stops instead of trying further
            // matches.
            if (handle == IntPtr.Zero)
                break;
            _ = ShowWindowAsync(handle, SW_SHOWNORMAL);
            _ = SetForegroundWindow(handle);
            break;
        }
    }
}
