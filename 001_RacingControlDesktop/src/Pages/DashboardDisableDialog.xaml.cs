/*
 * Dialog whose close button only runs the CloseAction set by its creator; if none is set, clicking
 * does nothing.
 */
using System;
using System.Windows.Controls;

namespace RacingControl.Desktop.Pages
{
    public partial class DashboardDisableDialog : Page
    {
        public Action? CloseAction { get; set; }
        public DashboardDisableDialog()
        {
            InitializeComponent();

            CloseButton.Click += (o, e) =>
            {
                CloseAction?.Invoke();
            };
        }
    }
}
