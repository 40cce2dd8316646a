/*
 * Holds a hue, saturation and value triple; saturation and value default to 1.0 and hue to 0, and
 * Get returns the same tuple shape that the tuple constructor takes.
 */
namespace RacingControl.Desktop.Models
{
    public class HSVColor
    {
        public HSVColor()
        {
        }

        public HSVColor((double H, double S, double V) value)
        {
            H = value.H;
            S = value.S;
            V = value.V;
        }

        public HSVColor(double h, double s, double v)
        {
            H = h;
            S = s;
            V = v;
        }

        public double H { get; set; }
        public double S { get; set; } = 1.0;
        public double V { get; set; } = 1.0;

        public (double H, double S, double V) Get()
        {
            return (H, S, V);
        }

    }
}
