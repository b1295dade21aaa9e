using System;

namespace EVLARO.HCT
{
    /// <summary>
    /// sRGB (D65) conversions between ARGB integers, linear RGB, CIE XYZ and CIE L*.
    /// Linear RGB and XYZ use the 0..100 scale.
    /// </summary>
    public static class ColorUtils
    {
        /// <summary>
        /// Y is 100, so white matches the 0..100 scale of linear RGB and XYZ.
        /// </summary>
        public static readonly double[] WhitePointD65 = { 95.047, 100.0, 108.883 };

        /// <summary>
        /// The middle row holds the luminance weights. Each row sums to WhitePointD65/100, so sRGB
        /// white (all 100) gives that white point.
        /// </summary>
        private static readonly double[,] SRGB_TO_XYZ =
        {
            { 0.41233895, 0.35762064, 0.18051042 },
            { 0.2126, 0.7152, 0.0722 },
            { 0.01932141, 0.11916382, 0.95034478 },
        };

        /// <summary>
        /// Inverse of SRGB_TO_XYZ. XYZ outside the sRGB gamut gives channels below 0 or above 100,
        /// which Delinearized later clamps.
        /// </summary>
        private static readonly double[,] XYZ_TO_SRGB =
        {
            { 3.2413774792388685, -1.5376652402851851, -0.49885366846268053 },
            { -0.9691452513005321, 1.8758853451067872, 0.04156585616912061 },
            { 0.05562093689691305, -0.20395524564742123, 1.0571799111220335 },
        };

        public static int ArgbFromRgb(int red, int green, int blue)
        {
            // Alpha is always 255. Channels are masked, not clamped, so 256 becomes 0 and -1
            // becomes 255.
            return (255 << 24) | ((red & 255) << 16) | ((green & 255) << 8) | (blue & 255);
        }

        public static int RedFromArgb(int argb)
        {
            // Shifting a negative argb (alpha 255) sign-extends, and the mask drops those bits.
            return (argb >> 16) & 255;
        }

        public static int GreenFromArgb(int argb)
        {
            return (argb >> 8) & 255;
        }

        public static int BlueFromArgb(int argb)
        {
            return argb & 255;
        }

        /// <summary>
        /// An sRGB channel 0..255 to linear 0..100.
        /// </summary>
        public static double Linearized(int component)
        {
            double normalized = component / 255.0;
            // A straight segment near black, a power curve above it. For example, 128 gives 0.502,
            // which maps to about 21.59.
            if (normalized <= 0.040449936)
            {
                return normalized / 12.92 * 100.0;
            }
            return Math.Pow((normalized + 0.055) / 1.055, 2.4) * 100.0;
        }

        /// <summary>
        /// Linear 0..100 to an sRGB channel 0..255 (rounded and clamped).
        /// </summary>
        public static int Delinearized(double component)
        {
            double normalized = component / 100.0;
            double delinearized = normalized <= 0.0031308
                ? normalized * 12.92
                : 1.055 * Math.Pow(normalized, 1.0 / 2.4) - 0.055;
            // Negative input takes the linear branch and clamps to 0. Input above 100 clamps to
            // 255. Each channel is clamped on its own.
            return Math.Clamp((int)Math.Round(delinearized * 255.0), 0, 255);
        }

        public static double[] XyzFromArgb(int argb)
        {
            double r = Linearized(RedFromArgb(argb));
            double g = Linearized(GreenFromArgb(argb));
            double b = Linearized(BlueFromArgb(argb));
            return Multiply(SRGB_TO_XYZ, r, g, b);
        }

        public static double[] LinearRgbFromXyz(double x, double y, double z)
        {
            return Multiply(XYZ_TO_SRGB, x, y, z);
        }

        public static int ArgbFromLinearRgb(double[] linear)
        {
            return ArgbFromRgb(Delinearized(linear[0]), Delinearized(linear[1]), Delinearized(linear[2]));
        }

        /// <summary>
        /// CIE L* (0..100) of the colour, from its relative luminance Y.
        /// </summary>
        public static double LstarFromArgb(int argb)
        {
            return LstarFromY(XyzFromArgb(argb)[1]);
        }

        public static double LstarFromY(double y)
        {
            // For example, Y 18.42 gives L* of about 50, and Y 100 gives 100.
            return 116.0 * LabF(y / 100.0) - 16.0;
        }

        /// <summary>
        /// Relative luminance Y (0..100) of an L*.
        /// </summary>
        public static double YFromLstar(double lstar)
        {
            return 100.0 * LabInvf((lstar + 16.0) / 116.0);
        }

        /// <summary>
        /// The grey of this L*.
        /// </summary>
        public static int ArgbFromLstar(double lstar)
        {
            // For example, L* 50 gives Y 18.42 and channel 119, which is 0xFF777777.
            int component = Delinearized(YFromLstar(lstar));
            return ArgbFromRgb(component, component, component);
        }

        public static double LabF(double t)
        {
            const double e = 216.0 / 24389.0;
            const double kappa = 24389.0 / 27.0;
            // Below e the cube root gives way to a straight line. Both give 6/29 at t = e, so the
            // curve has no jump.
            return t > e ? Math.Cbrt(t) : (kappa * t + 16.0) / 116.0;
        }

        public static double LabInvf(double ft)
        {
            const double e = 216.0 / 24389.0;
            const double kappa = 24389.0 / 27.0;
            double ft3 = ft * ft * ft;
            // Inverse of LabF, using the same threshold tested on the cube.
            return ft3 > e ? ft3 : (116.0 * ft - 16.0) / kappa;
        }

        public static double[] Multiply(double[,] m, double x, double y, double z)
        {
            // m is row-major and multiplies the column vector (x, y, z).
            return new[]
            {
                m[0, 0] * x + m[0, 1] * y + m[0, 2] * z,
                m[1, 0] * x + m[1, 1] * y + m[1, 2] * z,
                m[2, 0] * x + m[2, 1] * y + m[2, 2] * z,
            };
        }
    }
}
