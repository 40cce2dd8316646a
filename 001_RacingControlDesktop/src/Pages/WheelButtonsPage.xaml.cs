/*
 * Page for the wheel's buttons, lighting and paddles. It reads presets and the paddles' mode on
 * each load, and writes to the device when a mode is clicked or a slider drag ends. Calibration is
 * started before its dialog opens and completed from that dialog.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using RacingControl.Desktop.Device;
using RacingControl.Desktop.Events;
using RacingControl.Desktop.ViewModels;

namespace RacingControl.Desktop.Pages;

/// <summary>
/// Interaction logic for WheelButtonsPage.xaml
/// </summary>
public partial class WheelButtonsPage : Page
{
    readonly WheelButtonsViewModel ViewModel;

    public WheelButtonsPage()
    {
        InitializeComponent();

        ViewModel = (WheelButtonsViewModel)DataContext;

        // Loaded fires again each time the cached page is navigated back to, so presets and the
        // mode are re-read every time.
        Loaded += (o, e) =>
        {
            ViewModel.LoadPresets();
            ClutchModeRadioButton.IsChecked = DeviceManager2.Instance.PedalsCurve.PaddlesClutchMode == 1;
            // The negation keeps exactly one of the two radio buttons checked.
            NormalModeRadioButton.IsChecked = !ClutchModeRadioButton.IsChecked;
        };

        // A click picks the paddles' mode: 1 makes them a clutch, 0 leaves them normal paddles.
        ClutchModeRadioButton.Click += (o, e) => WritePaddlesMode(1);
        NormalModeRadioButton.Click += (o, e) => WritePaddlesMode(0);

        // Writes only when the drag ends, not on every value change while dragging.
        BrightnessSlider.AddHandler(Thumb.DragCompletedEvent, new RoutedEventHandler((o, e) =>
        {
            ViewModel.WriteLightings();
        }));
        ClutchBitePointSlider.AddHandler(Thumb.DragCompletedEvent, new RoutedEventHandler((o, e) =>
        {
            ViewModel.WriteClutchPaddles();
        }));
        CalibrateButton.Click += (o, e) =>
        {
            ViewModel.CalibratePaddles();
            // The dialog shares this view model. Its complete button finishes calibration before
            // closing the dialog.
            DialogHelper.Show(this, new PaddlesCalibrateDialog()
            {
                DataContext = ViewModel,
                CompleteAction = () =>
                {
                    ViewModel.CompleteCalibration();
                    DialogHelper.Dismiss(this);
                }
            });
        };

    }

    /// <summary>
    /// Stores the mode on the shared PedalsCurve first, then calls the same write the bite-point
    /// slider uses.
    /// </summary>
    private void WritePaddlesMode(int mode)
    {
        DeviceManager2.Instance.PedalsCurve.PaddlesClutchMode = mode;
        ViewModel.WriteClutchPaddles();
    }
}
