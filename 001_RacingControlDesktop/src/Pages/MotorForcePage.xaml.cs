using System.Windows.Controls;

using RacingControl.Desktop.ViewModels;

namespace RacingControl.Desktop.Pages;

/// <summary>
/// Interaction logic for MotorForcePage.xaml
/// </summary>
public partial class MotorForcePage : Page
{
    /// <summary>
    /// The on/off boxes write when their list closes, so loading the device's values writes nothing.
    /// </summary>
    public MotorForcePage()
    {
        InitializeComponent();

        ForceFeedbackReverseBox.DropDownClosed += (o, e) => Write();
        HandFreeProtectBox.DropDownClosed += (o, e) => Write();
    }

    private void Write() => ((MotorForceViewModel)DataContext).WriteCommand?.Execute(null);
}
