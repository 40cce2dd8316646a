namespace RacingControl.Desktop.Models
{
    /// <summary>
    /// A supported game, as listed in Assets/support_games.json.
    /// </summary>
    public class GameInfo
    {
        /// <summary>
        /// The Steam app id, which also picks the telemetry receiver.
        /// </summary>
        public string AppID { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// The image's name in the Assets folder; made a pack URI once loaded.
        /// </summary>
        public string Image { get; set; } = string.Empty;

        public bool IsInstalled { get; set; }
    }
}
