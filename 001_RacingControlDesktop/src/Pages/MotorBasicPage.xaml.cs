/*
 * Page whose calibrate button opens a new centre-calibration dialog over the page each time it is
 * clicked.
 */
using System.Windows.Controls;

using RacingControl.Desktop.Events;

namespace RacingControl.Desktop.Pages;

/// <summary>
/// Interaction logic for MotorBasicPage.xaml
/// </summary>
public partial class MotorBasicPage : Page
{
    public MotorBasicPage()
    {
        InitializeComponent();

        CalibrateButton.Click += (o, e) =>
        {
            DialogHelper.Show(this, new CenterCalibrateDialog() { });
        };
    }
}
