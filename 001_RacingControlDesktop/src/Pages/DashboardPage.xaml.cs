/*
 * Runs a three-step wizard (game choice, guide, launch) inside ContentFrame with Prev and Next
 * buttons. Each step's page and view model are created on first visit and cached in Pages, so
 * moving back and forth keeps the selection and running state. The games view model drives
 * NextButton's enabled state and pushes the selected game into the launch view model, while the
 * launch view model disables PrevButton during a run.
 */
using RacingControl.Desktop.ViewModels;
using System.Windows.Controls;

namespace RacingControl.Desktop.Pages
{
    public partial class DashboardPage : System.Windows.Controls.Page
    {
        DashboardGamesViewModel? GamesViewModel;
        DashboardLaunchViewModel? LaunchViewModel;
        /// <summary>
        /// Setting Step refreshes the step UI; for example Step = 1 shows both buttons (1 &gt; 0
        /// and 1 &lt; 2), checks Step2 and leaves Step3 unchecked.
        /// </summary>
        int Step
        {
            get => _Step;
            set
            {
                _Step = value;
                PrevButton.Visibility = value > 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                NextButton.Visibility = value < Pages.Length - 1 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                Step2.IsChecked = value > 0;
                Step3.IsChecked = value > 1;
            }
        }
        int _Step = 0;
        readonly Page[] Pages = new Page[3];

        public DashboardPage()
        {
            InitializeComponent();

            PrevButton.Click += (o, e) =>
            {
                Prev();
            };
            NextButton.Click += (o, e) =>
            {
                Next();
            };

            Navigate();
        }

        private void Prev()
        {
            Step--;
            Navigate();
        }

        private void Next()
        {
            Step++;
            Navigate();
        }

        private void Navigate()
        {
            // Pages is indexed directly by Step, so Step must stay within 0 to 2.
            var page = Pages[Step];
            if (page == null)
            {
                switch (Step)
                {
                    case 0: // 游戏
                        page = new DashboardGamesPage();
                        GamesViewModel = new DashboardGamesViewModel();
                        GamesViewModel.PropertyChanged += (o, e) =>
                        {
                            if (e.PropertyName == nameof(GamesViewModel.SelectedGame))
                            {
                                NextButton.IsEnabled = GamesViewModel.SelectedGame != null;
                                // The launch view model exists only once step 2 has been visited;
                                // before that, the game is passed in when it is created.
                                if (LaunchViewModel != null)
                                {
                                    LaunchViewModel.Game = GamesViewModel?.SelectedGame;
                                }
                            }
                        };
                        page.DataContext = GamesViewModel;
                        break;
                    case 1: // 指南
                        page = new DashboardGuidePage();
                        break;
                    case 2: // 启动
                        page = new DashboardLaunchPage();
                        LaunchViewModel = new DashboardLaunchViewModel()
                        {
                            Game = GamesViewModel?.SelectedGame,
                        };
                        LaunchViewModel.PropertyChanged += (o, e) =>
                        {
                            if (e.PropertyName == nameof(LaunchViewModel.IsRunning))
                            {
                                // PrevButton stays disabled while IsRunning is true, so the wizard
                                // cannot leave the launch step mid-run.
                                PrevButton.IsEnabled = !LaunchViewModel.IsRunning;
                            }
                        };
                        page.DataContext = LaunchViewModel;
                        break;
                }
                Pages[Step] = page;
            }
            ContentFrame.Navigate(page);
        }
    }
}
