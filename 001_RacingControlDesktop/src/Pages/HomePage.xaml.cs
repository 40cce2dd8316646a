/*
 * Code-behind that only loads the home page's XAML, with no logic.
 */
using System.Windows.Controls;

namespace RacingControl.Desktop.Pages
{
    public partial class HomePage : Page
    {
        public HomePage()
        {
            InitializeComponent();
        }
    }
}
