/*
 * Holds the profile 6 settings; Threshold starts at 95 and PercentList starts empty.
 */
namespace SimRaceTool.SDK.Interface
{
    public class RpmSettings
    {
        public int TelemetryMode { get; set; } = 0;

        public int Threshold { get; set; } = 95;

        public int Count { get; set; } = 0;

        public List<int> PercentList { get; set; } = [];
    }
}
