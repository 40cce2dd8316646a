/*
 * Dialog page with no behaviour of its own beyond loading its XAML.
 */
using System.Windows.Controls;

namespace RacingControl.Desktop.Pages
{
    public partial class DashboardConfiguringDialog : Page
    {
        public DashboardConfiguringDialog()
        {
            InitializeComponent();
        }
    }
}
