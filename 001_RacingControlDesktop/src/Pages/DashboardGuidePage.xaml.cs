/*
 * Code-behind that only loads the page's XAML, with no logic.
 */
using System.Windows.Controls;

namespace RacingControl.Desktop.Pages
{
    public partial class DashboardGuidePage : Page
    {
        public DashboardGuidePage()
        {
            InitializeComponent();
        }
    }
}
