using System.Windows.Controls;

namespace RacingControl.Desktop.Pages;

/// <summary>
/// Interaction logic for MotorForcePage.xaml
/// </summary>
public partial class MotorForcePage : Page
{
    /// <summary>
    /// Holds no logic beyond loading its markup.
    /// </summary>
    public MotorForcePage()
    {
        InitializeComponent();
    }
}
