/*
 * Switches a frame between the button-lighting and RPM-lighting pages as their toggle buttons are
 * checked. Each page is built on its first visit, and the same instance is shown on later visits,
 * so its settings stay in place.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;

using RacingControl.Desktop.Models;
using RacingControl.Desktop.ViewModels;

namespace RacingControl.Desktop.Pages;

/// <summary>
/// Interaction logic for WheelPage.xaml
/// </summary>
public partial class WheelPage : Page
{
    readonly Page[] Pages = new Page[2]; // 预设2种模式的按键灯效

    public WheelPage()
    {
        InitializeComponent();

        ButtonsLightingButton.Checked += (o, e) => { Navigate(0); };
        RpmLightingButton.Checked += (o, e) => { Navigate(1); };

        // 默认
        ButtonsLightingButton.IsChecked = true;
    }

    void Navigate(int index)
    {
        var page = Pages[index];
        if (page == null)
        {
            page = index switch
            {
                0 => new WheelButtonsPage(),
                1 => new WheelRpmPage(),
                _ => null
            };
            // Cached, so the next Checked event reuses this instance instead of building another.
            Pages[index] = page;
        }

        ContentFrame.Navigate(page);
    }

}
