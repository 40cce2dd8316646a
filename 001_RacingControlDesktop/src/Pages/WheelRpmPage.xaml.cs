/*
 * Page for RPM lighting that reloads its presets each time it is loaded. It writes to the device
 * only when a slider drag ends.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using RacingControl.Desktop.ViewModels;

namespace RacingControl.Desktop.Pages;

/// <summary>
/// Interaction logic for WheelRpmPage.xaml
/// </summary>
public partial class WheelRpmPage : Page
{
    readonly WheelRpmViewModel ViewModel;

    public WheelRpmPage()
    {
        InitializeComponent();

        ViewModel = (WheelRpmViewModel)DataContext;

        Loaded += (o, e) =>
        {
            ViewModel.LoadPresets();
        };

        // One handler catches DragCompleted from every thumb on the page. The thumb's DataContext
        // picks the write: the page's own view model means the light settings, and an RpmLamp item
        // means the percentages.
        AddHandler(Thumb.DragCompletedEvent, new RoutedEventHandler((o, e) =>
        {
            FrameworkElement fe = e.OriginalSource as FrameworkElement;
            if (fe != null)
            {
                if (fe.DataContext is WheelRpmViewModel) ViewModel.WriteLightsCommand.Execute();
                if (fe.DataContext is WheelRpmViewModel.RpmLamp) ViewModel.WritePercentsCommand.Execute();
            }
        }));
    }

}
