/*
 * Dialog page whose complete button runs CompleteAction if one is set; the host decides what
 * completion does.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RacingControl.Desktop.Pages;

/// <summary>
/// Interaction logic for PaddlesCalibrateDialog.xaml
/// </summary>
public partial class PaddlesCalibrateDialog : Page
{
    public Action CompleteAction { get; set; }

    public PaddlesCalibrateDialog()
    {
        InitializeComponent();

        CompleteButton.Click += (o, e) => { CompleteAction?.Invoke(); };
    }
}
