/*
 * Computes the CAM16 quantities that follow from one set of viewing conditions, so conversions can
 * reuse them. Make maps the XYZ white point into CAT16 space, then derives the adaptation gains,
 * luminance factor, surround and background factors and the white's achromatic response from it.
 * DEFAULT is built through Make when the type loads, and only Make sets the properties.
 */
using System;

namespace EVLARO.HCT
{
    /// <summary>
    /// CAM16 viewing conditions and the values derived from them once (CIE CAM16 equations).
    /// </summary>
    public sealed class ViewingConditions
    {
        internal static readonly double[,] XYZ_TO_CAT16 =
        {
            { 0.401288, 0.650173, -0.051461 },
            { -0.250268, 1.204414, 0.045854 },
            { -0.002079, 0.048952, 0.953127 },
        };

        internal static readonly double[,] CAT16_TO_XYZ =
        {
            { 1.8620678, -1.0112547, 0.14918678 },
            { 0.38752654, 0.62144744, -0.00897398 },
            { -0.0158415, -0.03412294, 1.0499644 },
        };

        /// <summary>
        /// sRGB viewing: D65 white, adapting luminance 200/π·Y(L*50)/100 cd/m², mid-grey (L* 50)
        /// background, average surround, illuminant not discounted.
        /// </summary>
        public static readonly ViewingConditions DEFAULT = Make(
            ColorUtils.WhitePointD65,
            200.0 / Math.PI * ColorUtils.YFromLstar(50.0) / 100.0,
            50.0,
            2.0,
            false);

        public double N { get; private set; }
        public double Aw { get; private set; }
        public double Nbb { get; private set; }
        public double Ncb { get; private set; }
        public double C { get; private set; }
        public double Nc { get; private set; }
        public double[] RgbD { get; private set; }
        public double Fl { get; private set; }
        public double Z { get; private set; }

        /// <summary>
        /// surround: 0 dark, 1 dim, 2 average.
        /// </summary>
        public static ViewingConditions Make(double[] whitePoint, double adaptingLuminance, double backgroundLstar, double surround, bool discountingIlluminant)
        {
            // rgbW is the white in CAT16 space, computed as the matrix times the white's XYZ
            // column; the per-channel gains and Aw below use it.
            double[] rgbW = ColorUtils.Multiply(XYZ_TO_CAT16, whitePoint[0], whitePoint[1], whitePoint[2]);
            double f = 0.8 + surround / 10.0;
            // Piecewise lerp gives f 0.8→0.525, 0.9→0.59, 1.0→0.69; for average surround (2),
            // f=1.0 and t=1, so c=0.69. lerp is unclamped, so a surround outside 0..2
            // extrapolates.
            double c = f >= 0.9 ? lerp(0.59, 0.69, (f - 0.9) * 10.0) : lerp(0.525, 0.59, (f - 0.8) * 10.0);
            double d = discountingIlluminant ? 1.0 : f * (1.0 - 1.0 / 3.6 * Math.Exp((-adaptingLuminance - 42.0) / 92.0));
            // The clamp keeps the adaptation degree d within 0..1, and discounting the illuminant
            // forces d to 1.
            d = Math.Clamp(d, 0.0, 1.0);
            // With d=1 each gain is 100/rgbW, so the adapted white becomes 100; with d=0 each gain
            // is 1.
            double[] rgbD =
            {
                d * (100.0 / rgbW[0]) + 1.0 - d,
                d * (100.0 / rgbW[1]) + 1.0 - d,
                d * (100.0 / rgbW[2]) + 1.0 - d,
            };
            double k = 1.0 / (5.0 * adaptingLuminance + 1.0);
            double k4 = k * k * k * k;
            double k4F = 1.0 - k4;
            // As luminance grows, k falls and the cube-root term takes over; at luminance 0, k=1
            // and fl=0.
            double fl = k4 * adaptingLuminance + 0.1 * k4F * k4F * Math.Cbrt(5.0 * adaptingLuminance);
            double n = ColorUtils.YFromLstar(backgroundLstar) / whitePoint[1];
            double z = 1.48 + Math.Sqrt(n);
            double nbb = 0.725 / Math.Pow(n, 0.2);
            double[] rgbA = new double[3];
            for (int i = 0; i < 3; i++)
            {
                double factor = Math.Pow(fl * rgbD[i] * rgbW[i] / 100.0, 0.42);
                // Compresses toward 400 as the input grows; an input of 0 gives 0.
                rgbA[i] = 400.0 * factor / (factor + 27.13);
            }
            // Aw weights the channels 2 : 1 : 0.05 and then scales the sum by nbb.
            double aw = (2.0 * rgbA[0] + rgbA[1] + 0.05 * rgbA[2]) * nbb;
            return new ViewingConditions
            {
                N = n,
                Aw = aw,
                Nbb = nbb,
                Ncb = nbb,
                C = c,
                Nc = f,
                RgbD = rgbD,
                Fl = fl,
                Z = z,
            };
        }

        private static double lerp(double a, double b, double t)
        {
            return a + (b - a) * t;
        }
    }
}
