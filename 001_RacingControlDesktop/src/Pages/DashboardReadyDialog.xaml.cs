/*
 * Dialog whose OK button runs the caller's OkAction; the launch page uses it to start the game and
 * dismiss.
 */
using System;
using System.Windows.Controls;

namespace RacingControl.Desktop.Pages
{
    public partial class DashboardReadyDialog : Page
    {
        public Action? OkAction { get; set; }
        public DashboardReadyDialog()
        {
            InitializeComponent();

            OkButton.Click += (o, e) =>
            {
                OkAction?.Invoke();
            };
        }
    }
}
