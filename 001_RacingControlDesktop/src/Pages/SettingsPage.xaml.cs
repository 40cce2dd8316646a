/*
 * Shows firmware upgrades from the settings view model in one reused update dialog and sends
 * clicks on the firmware items to the view model. When the upgrading flag turns true, the dialog
 * is shown and reset. Later progress and result changes are forwarded to it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using RacingControl.Desktop.Events;
using RacingControl.Desktop.ViewModels;

namespace RacingControl.Desktop.Pages;

/// <summary>
/// Interaction logic for SettingsPage.xaml
/// </summary>
public partial class SettingsPage : Page
{
    readonly SettingsViewModel ViewModel;
    /// <summary>
    /// Created on first access and kept. Both actions clear the upgrading flag and dismiss the
    /// dialog, so it is closed before the next upgrade shows it again.
    /// </summary>
    public FirmwareUpdateDialog FirmwareUpdateDialog => _FirmwareUpdateDialog ??= new FirmwareUpdateDialog
    {
        CloseAction = () =>
        {
            ViewModel.IsFirmwareUpgrading = false;
            DialogHelper.Dismiss(this);
        },
        CompleteAction = () =>
        {
            ViewModel.IsFirmwareUpgrading = false;
            DialogHelper.Dismiss(this);
        }
    };
    FirmwareUpdateDialog _FirmwareUpdateDialog;

    public SettingsPage()
    {
        InitializeComponent();

        // The cast relies on DataContext already being a SettingsViewModel once
        // InitializeComponent has run.
        ViewModel = (SettingsViewModel)DataContext;
        ViewModel.PropertyChanged += (o, e) =>
        {
            if (e.PropertyName == nameof(ViewModel.IsFirmwareUpgrading))
                if (ViewModel.IsFirmwareUpgrading)
                {
                    DialogHelper.Show(this, FirmwareUpdateDialog);
                    // The same dialog is reused, so its progress and result from a previous
                    // upgrade are cleared here.
                    FirmwareUpdateDialog.Reset();
                }

            if (e.PropertyName == nameof(ViewModel.FirmwareUpgradeProgress))
                FirmwareUpdateDialog.SetProgress(ViewModel.FirmwareUpgradeProgress);

            if (e.PropertyName == nameof(ViewModel.FirmwareUpgradeResult))
            {
                // A result of -1 is ignored and not passed to the dialog.
                if (ViewModel.FirmwareUpgradeResult == -1)
                    return;

                FirmwareUpdateDialog.SetResult(ViewModel.FirmwareUpgradeResult);
            }
        };
        // One handler on the page catches Click events bubbling up from any button inside it and
        // picks the update by the event's source.
        AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((o, e) =>
        {
            if (e.Source == WheelFirmwareItem)
                ViewModel.UpdateWheel();
            if (e.Source == MotorFirmwareItem)
                ViewModel.UpdateMotor();
        }));
    }


}
