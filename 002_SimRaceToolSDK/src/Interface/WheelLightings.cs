/*
 * Holds profile 5 lighting data for either lighting group; Colors starts empty and the numeric
 * properties start at zero.
 */
using System.Drawing;

namespace SimRaceTool.SDK.Interface
{
    public class WheelLightings
    {
        public int Type { get; set; } = 0;

        public int Scheme { get; set; } = 0;

        public int PacketNum { get; set; } = 0;

        public int Count { get; set; } = 0;

        public int Brightness { get; set; } = 0;

        public List<Color> Colors { get; set; } = [];
    }
}
