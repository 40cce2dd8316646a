/*
 * Keeps the borderless main window at a fixed aspect ratio while the user drags any of four corner
 * thumbs, and rescales its margin, shadow and content clip to match. It replaces the system
 * maximize with a toggle that fits the window into the work area at a 1280:795 ratio and later
 * returns it to 1380×895. The IsMaximize flag is shared by the state-change handler, the maximize
 * button and Maximize. Once the window handle exists, it hooks the Win32 message loop so that
 * device-node changes start a new device search, and it runs one search at startup.
 */
using System.Windows.Interop;
using System.Windows.Media.Effects;

namespace RacingControl.Desktop;

/// <summary>
/// MainWindow.xaml 的交互逻辑
/// </summary>
public partial class MainWindow
{
    /// <summary>
    /// True after Maximize has filled the work area. Maximize flips it at its end, so on entry it
    /// tells which branch to take.
    /// </summary>
    private bool IsMaximize;

    /// <summary>
    /// Windows message for device changes; WndProc reacts only when its wParam equals
    /// DBT_DEVNODES_CHANGED.
    /// </summary>
    public const int WM_DEVICECHANGE = 0x0219;
    public const int DBT_DEVNODES_CHANGED = 0x0007;

    /// <summary>
    /// 构造函数
    /// </summary>
    public MainWindow()
    {
        InitializeComponent();
        // Each corner drag changes only Height, from the vertical movement, with a floor of 895.
        // Width is then 1380 × Height/895, so the shape never changes. Example: a height of 1074
        // gives ratio 1.2 and width 1656.
        RightTopThumb.DragDelta += (o, e) =>
        {
            // The bottom edge is saved first so that Top can be recomputed and the bottom stays
            // anchored. Dragging upward gives a negative change, which enlarges the window.
            var bottom = Top + Height;
            // 保存左下角位置，同时保证不小于1280*795
            Height = Math.Max(895, Height - e.VerticalChange);
            var ratio = Height / 895;
            Width = 1380 * ratio;
            Top = bottom - Height;
            OnSizeChanged(ratio);
        };
        // Top and Left are untouched, so the top-left corner stays fixed while the window grows
        // down and right.
        RightBottomThumb.DragDelta += (o, e) =>
        {
            // 保持左上角位置，同时保证不小于1280*795
            Height = Math.Max(895, Height + e.VerticalChange);
            var ratio = Height / 895;
            Width = 1380 * ratio;
            OnSizeChanged(ratio);
        };
        // Both the right and bottom edges are saved, and Left and Top are recomputed from them, so
        // only the top-left corner moves.
        LeftTopThumb.DragDelta += (o, e) =>
        {
            var right = Left + Width;
            var bottom = Top + Height;
            // 保存右下角位置，同时保证不小于1280*795
            Height = Math.Max(895, Height - e.VerticalChange);
            var ratio = Height / 895;
            Width = 1380 * ratio;
            Top = bottom - Height;
            Left = right - Width;
            OnSizeChanged(ratio);
        };
        // Only the right edge is re-anchored. Top stays put because growth is downward.
        LeftBottomThumb.DragDelta += (o, e) =>
        {
            var right = Left + Width;
            // 保存右上角位置，同时保证不小于1280*795
            Height = Math.Max(895, Height + e.VerticalChange);
            var ratio = Height / 895;
            Width = 1380 * ratio;
            Left = right - Width;
            OnSizeChanged(ratio);
        };
        // 绑定最大化按钮的单击事件
        AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((o, e) =>
        {
            // 判断是不是点击了最大化按钮
            if (e.OriginalSource is Button btn && btn.Name.Equals("MaximizeButton"))
                Maximize();
        }));
        // 监听窗口状态的改变
        StateChanged += (o, e) =>
        {
            // Any OS maximize is undone at once. IsMaximize is forced to false so that Maximize
            // always takes the fill-work-area branch.
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
                IsMaximize = false;
                Maximize();
            }
        };
    }

    /// <summary>
    /// 窗口尺寸改变事件：调整子控件的尺寸适应父容器
    /// </summary>
    /// <param name="ratio">窗口尺寸和首次启动时窗口尺寸的比值</param>
    private void OnSizeChanged(double ratio)
    {
        // 调整窗口边距
        var m = 50 * ratio;
        // At ratio 1 the margin is 50, the blur 40 and the corner radius 8. At ratio 1.2 they are
        // 60, 48 and 9.6.
        WindowBorder.Margin = new Thickness(m);
        // 调整阴影效果的模糊半径
        if (WindowBorder.Effect is DropShadowEffect shadow)
            shadow.BlurRadius = 40 * ratio;
        // 调整内容区的剪切的区域
        if (Content.Clip is RectangleGeometry clip)
        {
            // The clip covers the window minus the margin on both sides, so the rounded content
            // corners line up with the inset border.
            clip.Rect = new Rect(0, 0, Width - m * 2, Height - m * 2);
            clip.RadiusX = 8 * ratio;
            clip.RadiusY = 8 * ratio;
        }
    }

    /// <summary>
    /// 最大化
    /// </summary>
    private void Maximize()
    {
        var workArea = SystemParameters.WorkArea;
        // 工作区域的宽高
        double workWidth = workArea.Width;
        double workHeight = workArea.Height;
        // 最大化前的尺寸
        int normalWidth = 1280;
        int normalHeight = 795;
        // About 1.61, the width-to-height ratio that the filled window keeps.
        double ratio = (double)normalWidth / normalHeight;
        double width, height;

        if (IsMaximize)
        {
            // Restore size: 1280×795 of content plus a 50-pixel margin on each side.
            width = normalWidth + 100;
            height = normalHeight + 100;
        }
        else
        {
            // The limiting side of the work area is filled and the other side is derived from it.
            // Example: a 1920×1040 area gives height 1040 and width 1040 × 1.61 ≈ 1674.5.
            width = workWidth;
            height = workHeight;
            if (Math.Min(workWidth, workHeight) == workHeight)
                width = height * ratio;
            else
                height = workWidth / ratio;
        }

        // The margin is dropped to 0 while filled so that content reaches the edges, and is set
        // back to 50 on restore.
        if (FindName("WindowBorder") is Border border)
            border.Margin = IsMaximize ? new Thickness(50) : new Thickness(0);
        // 修改窗口的尺寸，让其充满整个工作区
        Width = width;
        Height = height;
        // 窗口居中显示
        Left = workArea.Left + (workWidth - width) / 2;
        // Both branches centre the window in the work area, so a restore does not return it to its
        // earlier position.
        Top = workArea.Top + (workHeight - height) / 2;
        // 修改内容区的剪切区域
        if (FindName("Content") is Grid content)
        {
            // On restore the clip is the 1280×795 content area. When filled it is the whole
            // window, because the margin is zero.
            if (content.Clip is RectangleGeometry clip)
                clip.Rect = new Rect(0, 0, IsMaximize ? normalWidth : width, IsMaximize ? normalHeight : height);
        }

        // Flipped only after the layout is done, so the next call takes the other branch.
        IsMaximize = !IsMaximize;
        // 修改最大化图标
        if (ContentFrame.Content is Pages.MainPage mainPage)
        {
            var converter = System.Windows.Media.Geometry.Parse;
            mainPage.MaximizePath.Data = IsMaximize ?
                converter("M10 9H4V20H15V14M10 9V4H20V14H15M10 9H15V14") : converter("M6,6V18H18V6Z");
        }
    }

    private static void FindDevices()
    {
        Device.DeviceManager2.Instance.SearchDevice();
    }

    /// <summary>
    /// Returns zero and leaves handled false, so every message, device changes included, continues
    /// to default processing.
    /// </summary>
    private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        if (msg == WM_DEVICECHANGE)
        {
            if (wParam.ToInt32() == DBT_DEVNODES_CHANGED)
            {
                FindDevices();
            }
        }
        return IntPtr.Zero;
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        // The HWND only exists from OnSourceInitialized onward, so the hook cannot be added in the
        // constructor.
        HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
        FindDevices();
    }
}
