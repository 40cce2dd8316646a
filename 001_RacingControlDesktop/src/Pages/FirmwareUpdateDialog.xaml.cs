/*
 * Shows firmware update progress and its outcome, with the owner driving it through three calls:
 * Reset to show the progress bar at zero with BottomButton disabled, SetProgress while the update
 * runs, and SetResult when it ends. The close and bottom buttons only invoke CloseAction and
 * CompleteAction, leaving the actual work to the owner.
 */
using System;
using RacingControl.Desktop.Properties;
using System.Windows.Controls;

namespace RacingControl.Desktop.Pages
{
    public partial class FirmwareUpdateDialog : Page
    {
        public Action? CloseAction { get; set; }
        public Action? CompleteAction { get; set; }
        public FirmwareUpdateDialog()
        {
            InitializeComponent();

            CloseButton.Click += (o, e) =>
            {
                CloseAction?.Invoke();
            };
            BottomButton.Click += (o, e) =>
            {
                CompleteAction?.Invoke();
            };
        }

        public void Reset()
        {
            ProgressPanel.Visibility = System.Windows.Visibility.Visible;
            UpdateProgress.Value = 0;
            ResultPanel.Visibility = System.Windows.Visibility.Collapsed;
            BottomButton.IsEnabled = false;
        }

        public void SetProgress(double progress)
        {
            UpdateProgress.Value = progress;
        }

        public void SetResult(int result)
        {
            ProgressPanel.Visibility = System.Windows.Visibility.Collapsed;
            ResultPanel.Visibility = System.Windows.Visibility.Visible;
            BottomButton.IsEnabled = true;

            // Result 0 means success: the image and text are enabled and the message hidden. Codes
            // 1 to 3 pick a resource message; any other nonzero code, such as 4, shows the message
            // with empty text.
            ResultImage.IsEnabled = result == 0;
            ResultText.IsEnabled = result == 0;
            MessageText.Visibility = result == 0 ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            MessageText.Text = result switch
            {
                1 => Properties.Resources.firmware_update_network_timeout,
                2 => Properties.Resources.firmware_update_device_timeout,
                3 => Properties.Resources.firmware_update_device_disconnected,
                _ => "",
            };
        }
    }
}
