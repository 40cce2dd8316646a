using System.Windows;
using System.Windows.Controls;

namespace RacingControl.Desktop.Pages;

/// <summary>
/// Interaction logic for PedalsPage.xaml
/// </summary>
public partial class PedalsPage : Page
{
    /// <summary>
    /// Holds no logic beyond loading its markup.
    /// </summary>
    public PedalsPage()
    {
        InitializeComponent();
    }
}
