/*
 * Walks the user through centre calibration in two panels: Start swaps StartPanel for
 * CompletePanel and puts the shared DeviceManager2 instance into centre calibration, and Complete
 * takes it out again before dismissing the dialog.
 */
using RacingControl.Desktop.Device;
using RacingControl.Desktop.Events;
using RacingControl.Desktop.Properties;
using System.Windows.Controls;

namespace RacingControl.Desktop.Pages
{
    public partial class CenterCalibrateDialog : Page
    {
        public CenterCalibrateDialog()
        {
            InitializeComponent();

            // 关闭
            CloseButton.Click += (o, e) =>
            {
                DialogHelper.Dismiss(this);
            };
            // 开始中位校准
            StartButton.Click += (o, e) =>
            {
                StartPanel.Visibility = System.Windows.Visibility.Collapsed;
                CompletePanel.Visibility = System.Windows.Visibility.Visible;
                DeviceManager2.Instance.EnterCenterCalibration();
            };
            // 完成
            CompleteButton.Click += (o, e) =>
            {
                // Exit is called before Dismiss, so it runs while the dialog is still shown.
                DeviceManager2.Instance.ExitCenterCalibration();
                DialogHelper.Dismiss(this);
            };
        }
    }
}
