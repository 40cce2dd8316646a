/*
 * Switches a frame between the basic and force child pages as their toggle buttons are checked.
 * Each page is created on first use and reused afterwards, so it keeps its state.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;
using RacingControl.Desktop.Models;
using RacingControl.Desktop.ViewModels;

namespace RacingControl.Desktop.Pages;

/// <summary>
/// Interaction logic for MotorPage.xaml
/// </summary>
public partial class MotorPage : Page
{
    readonly Page[] Pages = new Page[2];

    public MotorPage()
    {
        InitializeComponent();

        BasicButton.Checked += (o, e) => { Navigate(0); };
        AdvancedButton.Checked += (o, e) => { Navigate(1); };

        // Setting this fires the Checked handler, so the basic page is shown as soon as the page
        // is built.
        BasicButton.IsChecked = true;
    }

    void Navigate(int index)
    {
        var page = Pages[index];
        if (page == null)
        {
            // Only 0 and 1 are ever passed.
            page = index switch
            {
                0 => new MotorBasicPage(),
                1 => new MotorForcePage(),
                _ => null
            };
            Pages[index] = page;
        }

        ContentFrame.Navigate(page);
    }

}
