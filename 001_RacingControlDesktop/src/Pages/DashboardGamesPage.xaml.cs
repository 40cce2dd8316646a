/*
 * Only loads its XAML; its DataContext is assigned by whoever creates the page.
 */
using RacingControl.Desktop.ViewModels;
using System.Windows;

namespace RacingControl.Desktop.Pages
{
    public partial class DashboardGamesPage : System.Windows.Controls.Page
    {
        public DashboardGamesPage()
        {
            InitializeComponent();
        }
    }
}
