using System;

namespace EVLARO.HCT
{
    /// <summary>
    /// Finds the sRGB colour with a given CAM16 hue, chroma and L* tone. When that chroma is out
    /// of gamut at this hue and tone, the colour with the highest chroma in gamut is returned.
    /// </summary>
    public static class HctSolver
    {
        private const double GamutTolerance = 0.01;

        public static int solveToInt(double hue, double chroma, double tone)
        {
            if (chroma < 0.0001 || tone < 0.0001 || tone > 99.9999)
            {
                return ColorUtils.ArgbFromLstar(tone);
            }
            hue = hue % 360.0;
            hue = hue < 0 ? hue + 360.0 : hue;
            double y = ColorUtils.YFromLstar(tone);
            ViewingConditions vc = ViewingConditions.DEFAULT;

            double[] exact = linearRgbWithY(hue, chroma, y, vc);
            if (inGamut(exact))
            {
                return ColorUtils.ArgbFromLinearRgb(exact);
            }
            // Largest chroma in gamut, by bisection; grey (chroma 0) always is.
            double low = 0.0;
            double high = chroma;
            double[] best = null;
            for (int i = 0; i < 30; i++)
            {
                double mid = (low + high) / 2.0;
                double[] rgb = linearRgbWithY(hue, mid, y, vc);
                if (inGamut(rgb))
                {
                    best = rgb;
                    low = mid;
                }
                else
                {
                    high = mid;
                }
            }
            return best == null ? ColorUtils.ArgbFromLstar(tone) : ColorUtils.ArgbFromLinearRgb(best);
        }

        /// <summary>
        /// The linear RGB of hue and chroma whose luminance is y, found by bisection on J
        /// (luminance rises with J at a fixed hue and chroma).
        /// </summary>
        private static double[] linearRgbWithY(double hue, double chroma, double y, ViewingConditions vc)
        {
            double low = 0.0;
            double high = 150.0;
            double[] rgb = null;
            for (int i = 0; i < 60; i++)
            {
                double j = (low + high) / 2.0;
                rgb = Cam16.LinearRgbFromJch(j, chroma, hue, vc);
                double luminance = 0.2126 * rgb[0] + 0.7152 * rgb[1] + 0.0722 * rgb[2];
                if (luminance < y)
                {
                    low = j;
                }
                else
                {
                    high = j;
                }
            }
            return rgb;
        }

        private static bool inGamut(double[] rgb)
        {
            foreach (double c in rgb)
            {
                if (double.IsNaN(c) || c < -GamutTolerance || c > 100.0 + GamutTolerance)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
