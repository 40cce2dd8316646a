/*
 * Holds the pedal settings read from and written to profile 4: the reverse values, paddle clutch
 * mode, bite point and a four-point curve for each pedal, with every curve array created at four
 * default points.
 */
using System.Drawing;

namespace SimRaceTool.SDK.Interface
{
    public class PedalsCurve
    {
        public int ThrottleReverse { get; set; } = 0;

        public int BrakeReverse { get; set; } = 0;

        public int ClutchReverse { get; set; } = 0;

        public int PaddlesClutchMode { get; set; } = 0;

        public int ClutchBitePoint { get; set; } = 0;

        public Point[] ThrottleCureve { get; set; } = new Point[4];

        public Point[] BrakeCureve { get; set; } = new Point[4];

        public Point[] ClutchCureve { get; set; } = new Point[4];

    }

}
