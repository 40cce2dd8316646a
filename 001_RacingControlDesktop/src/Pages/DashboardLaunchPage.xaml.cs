/*
 * Connects a launch view model's callbacks to dialogs and gates the launch button on device
 * connection. When a DashboardLaunchViewModel becomes the DataContext, its configuring and
 * launched callbacks are set to show the matching dialogs, and confirming the ready dialog
 * launches the game and dismisses it.
 */
using RacingControl.Desktop.Device;
using RacingControl.Desktop.Events;
using RacingControl.Desktop.ViewModels;
using System.Windows.Controls;

namespace RacingControl.Desktop.Pages
{
    public partial class DashboardLaunchPage : System.Windows.Controls.Page
    {
        public DashboardLaunchPage()
        {
            InitializeComponent();

            // Hooked on DataContextChanged because the owner assigns the view model after
            // construction; a DataContext of any other type leaves the callbacks unset.
            DataContextChanged += (o, e) =>
            {
                if (DataContext is DashboardLaunchViewModel ViewModel)
                {
                    ViewModel.DashboardConfiguring = () =>
                    {
                        DialogHelper.Show(this, new DashboardConfiguringDialog());
                    };
                    ViewModel.DashboardLaunched = () =>
                    {
                        DialogHelper.Show(this, new DashboardReadyDialog()
                        {
                            OkAction = () =>
                            {
                                ViewModel.LaunchGame();
                                DialogHelper.Dismiss(this);
                            },
                        });
                    };
                }
            };

            LaunchButton.Click += (o, e) =>
            {
                if (DataContext is DashboardLaunchViewModel ViewModel)
                {
                    // Without a device the receiver is not toggled; a dialog explains instead, and
                    // its close action dismisses through this page.
                    if (!ViewModel.IsDeviceConnected)
                    {
                        DialogHelper.Show(this, new DashboardDisableDialog()
                        {
                            CloseAction = () =>
                            {
                                DialogHelper.Dismiss(this);
                            },
                        });
                        return;
                    }
                    ViewModel.ToggleReceiver();
                }
            };
        }
    }
}
