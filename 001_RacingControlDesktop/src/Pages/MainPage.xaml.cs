/*
 * Hosts the app shell: a custom title bar for dragging, minimising and shutting down, six section
 * buttons that swap pages in ContentFrame, and OverlayFrame for dialogs raised through
 * DialogHelper.DialogEvent. Section pages are created on first use and cached by index, so each
 * keeps its state when the user switches away and back. Button checks drive navigation, and
 * completed frame navigations check the matching button.
 */
using System;
using RacingControl.Desktop.Events;
using System.Windows;
using System.Windows.Controls;

namespace RacingControl.Desktop.Pages
{
    public partial class MainPage : Page
    {
        /// <summary>
        /// One slot per section button, in the order Home, Motor, Wheel, Pedals, Dashboard,
        /// Settings; null until that section is first opened.
        /// </summary>
        Page[] Pages = new Page[6];

        public MainPage()
        {
            InitializeComponent();

            DragMoveZone.MouseLeftButtonDown += (o, e) =>
            {
                // DragMove needs the left button held, which is why it runs from
                // MouseLeftButtonDown.
                Application.Current.MainWindow.DragMove();
            };
            CloseButton.Click += (o, e) =>
            {
                Application.Current.Shutdown();
            };
            MinimizeButton.Click += (o, e) =>
            {
                Application.Current.MainWindow.WindowState = WindowState.Minimized;
            };

            HomeButton.Checked += (o, e) =>
            {
                Navigate(0);
            };
            MotorButton.Checked += (o, e) =>
            {
                Navigate(1);
            };
            WheelButton.Checked += (o, e) =>
            {
                Navigate(2);
            };
            PedalsButton.Checked += (o, e) =>
            {
                Navigate(3);
            };
            DashboardButton.Checked += (o, e) =>
            {
                Navigate(4);
            };
            SettingsButton.Checked += (o, e) =>
            {
                Navigate(5);
            };
            // Set after the Checked handlers are attached, so it fires Navigate(0) and opens the
            // home page at startup.
            HomeButton.IsChecked = true;

            ContentFrame.Navigated += (o, e) =>
            {
                // Setting IsChecked on an already checked button raises no Checked event, so this
                // sync does not navigate again when the navigation came from that button.
                if (e.Content is HomePage)
                {
                    HomeButton.IsChecked = true;
                }
                if (e.Content is MotorPage)
                {
                    MotorButton.IsChecked = true;
                }
                if (e.Content is WheelPage)
                {
                    WheelButton.IsChecked = true;
                }
                if (e.Content is PedalsPage)
                {
                    PedalsButton.IsChecked = true;
                }
                if  (e.Content is SettingsPage)
                {
                    SettingsButton.IsChecked = true;
                }
            };

            AddHandler(DialogHelper.DialogEvent, new DialogHelper.DialogEventHandler((o, e) =>
            {
                OverlayFrame.Navigate(e.Page);
            }));
        }

        private void Navigate(int index)
        {
            // Clamps the index to the array, so Navigate(9) opens Settings (5) and Navigate(-1)
            // opens Home (0).
            index = Math.Max(0, Math.Min(Pages.Length - 1, index));
            Page? page = Pages[index];
            if (page == null)
            {
                switch (index)
                {
                    case 0:
                        page = new HomePage();
                        break;
                    case 1:
                        page = new MotorPage();
                        break;
                    case 2:
                        page = new WheelPage();
                        break;
                    case 3:
                        page = new PedalsPage();
                        break;
                    case 4:
                        page = new DashboardPage();
                        break;
                    case 5:
                        page = new SettingsPage();
                        break;
                }
                Pages[index] = page;
            }

            ContentFrame.Navigate(page);
        }
    }
}
