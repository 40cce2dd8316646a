/*
 * Converts colors between HSV and 8-bit RGB for the color pickers. Hue is in degrees, and
 * saturation and value run from 0 to 1. HSVToRGB and RGBToHSV undo each other except for byte
 * truncation, so a round trip can shift a channel by one.
 */
using System;
using System.Windows.Media;

namespace RacingControl.Desktop.Utils
{
    static class ColorUtils
    {
        public static Color HSVToRGB(double h, double s, double v)
        {
            double c = v * s;

            // h1 picks one of six 60-degree sectors. For h = 120, s = 1, v = 1: c = 1, h1 = 2, x =
            // 0, and the third branch gives (0, 255, 0). An h outside 0 up to below 360 matches no
            // branch, so r, g and b stay 0.
            double h1 = h / 60;

            double x = c * (1 - Math.Abs(h1 % 2 - 1.0));

            double r = 0, g = 0, b = 0;

            if (0 <= h1 && h1 < 1)
            {
                r = c;
                g = x;
                b = 0;
            }
            else if (1 <= h1 && h1 < 2)
            {
                r = x;
                g = c;
                b = 0;
            }
            else if (2 <= h1 && h1 < 3)
            {
                r = 0;
                g = c;
                b = x;
            }
            else if (3 <= h1 && h1 < 4)
            {
                r = 0;
                g = x;
                b = c;
            }
            else if (4 <= h1 && h1 < 5)
            {
                r = x;
                g = 0;
                b = c;
            }
            else if (5 <= h1 && h1 < 6)
            {
                r = c;
                g = 0;
                b = x;
            }

            // m lifts all three channels so the largest one equals v. The byte cast truncates, so
            // 0.5 × 255 = 127.5 becomes 127.
            double m = v - c;

            return Color.FromRgb((byte)((r + m) * 255), (byte)((g + m) * 255), (byte)((b + m) * 255));
        }

        public static (double, double, double) RGBToHSV(Color color)
        {
            return RGBToHSV(color.R, color.G, color.B);
        }

        public static (double, double, double) RGBToHSV(byte r, byte g, byte b)
        {
            double r1 = r / 255.0;
            double g1 = g / 255.0;
            double b1 = b / 255.0;

            double max = Math.Max(r1, Math.Max(g1, b1));
            double min = Math.Min(r1, Math.Min(g1, b1));

            double delta = max - min;

            double h = 0;
            // Black (max 0) gets saturation 0 instead of a division by zero, and grays (delta 0)
            // keep hue 0.
            double s = max == 0 ? 0 : delta / max;
            double v = max;

            if (delta != 0)
            {
                if (max == r1)
                {
                    h = 60 * (((g1 - b1) / delta) % 6);
                }
                else if (max == g1)
                {
                    h = 60 * (((b1 - r1) / delta) + 2);
                }
                else if (max == b1)
                {
                    h = 60 * (((r1 - g1) / delta) + 4);
                }
            }

            // The C# remainder keeps the sign, so a red-max color with blue above green gives a
            // negative hue. For example, (255, 0, 128) gives about -30.1, which is wrapped here to
            // about 329.9.
            if (h < 0)
            {
                h += 360;
            }

            return (h, s, v);
        }
    }
}
