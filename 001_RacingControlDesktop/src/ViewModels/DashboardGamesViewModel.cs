/*
 * Reads the supported-game list from an embedded JSON resource on a background thread and marks
 * each game whose AppID is among the installed Steam app IDs. It adds every game to Games through
 * the UI dispatcher. Installed games are kept ahead of the rest, in load order.
 */
using RacingControl.Desktop.Models;
using RacingControl.Desktop.Utils;
using System.Collections.ObjectModel;
using System.Text.Json;

namespace RacingControl.Desktop.ViewModels;

internal class DashboardGamesViewModel : BindableBase
{
    private GameInfo? _SelectedGame;
    public ObservableCollection<GameInfo> Games { get; } = [];
    public GameInfo? SelectedGame
    {
        get => _SelectedGame;
        set => SetProperty(ref _SelectedGame, value);
    }
    /// <summary>
    /// 暂存登记的 Steam 游戏
    /// </summary>
    private readonly List<GameInfo> InstalledGames = [];

    public DashboardGamesViewModel()
    {
        LoadGames();
    }

    /// <summary>
    /// This is async void and is started from the constructor, so Games fills after construction.
    /// Any exception from the resource, the JSON or the Steam lookup is swallowed, and Games keeps
    /// whatever was already added.
    /// </summary>
    private async void LoadGames()
    {
        await Task.Run(() =>
        {
            try
            {
                var stream = Application.GetResourceStream(
                    new Uri("pack://application:,,,/Assets/support_games.json")).Stream;
                using var reader = new StreamReader(stream);
                var json = reader.ReadToEnd();
                if (JsonSerializer.Deserialize<List<GameInfo>>(json) is { } games)
                {
                    var game_ids = SteamGameDetector.GetInstalledSteamAppIds();
                    for (var i = 0; i < games.Count; i++)
                    {
                        var game = games[i];
                        // The JSON holds an image name relative to Assets, which is turned into a
                        // pack URI here.
                        game.Image = "pack://application:,,,/Assets/" + game.Image;
                        // 获得 AppId
                        if (game_ids.Contains(game.AppID))
                        {
                            // Steam 游戏
                            game.IsInstalled = true;
                            // 添加到集合中
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // Inserting at InstalledGames.Count places each installed game
                                // after earlier installed ones and before every non-installed one.
                                // Example: installed A, uninstalled B, installed C gives [A, C,
                                // B]. Both lists are touched only on the UI thread.
                                Games.Insert(InstalledGames.Count, game);
                                InstalledGames.Add(game);
                            });
                        }
                        else
                        {
                            // 添加到集合中
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                Games.Add(game);
                            });
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        });
    }
}
