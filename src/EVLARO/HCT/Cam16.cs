using System;

namespace EVLARO.HCT
{
    /// <summary>
    /// A colour's CAM16 appearance: hue angle (degrees), chroma and lightness J, with the
    /// conversions from and back to sRGB under given viewing conditions.
    /// </summary>
    public sealed class Cam16
    {
        public double Hue { get; private set; }
        public double Chroma { get; private set; }
        public double J { get; private set; }

        /// <summary>
        /// Alpha of argb is ignored. Here p2 is built like Aw, so the viewing white comes out at J
        /// of about 100.
        /// </summary>
        public Cam16(int argb, ViewingConditions vc)
        {
            double[] xyz = ColorUtils.XyzFromArgb(argb);
            double[] rgbC = ColorUtils.Multiply(ViewingConditions.XYZ_TO_CAT16, xyz[0], xyz[1], xyz[2]);
            double[] rgbA = new double[3];
            for (int i = 0; i < 3; i++)
            {
                double rgbD = vc.RgbD[i] * rgbC[i];
                // Abs and Sign stop negative cone responses from giving NaN in Pow. The
                // compression keeps each response below 400 in magnitude.
                double factor = Math.Pow(vc.Fl * Math.Abs(rgbD) / 100.0, 0.42);
                rgbA[i] = Math.Sign(rgbD) * 400.0 * factor / (factor + 27.13);
            }
            double a = (11.0 * rgbA[0] - 12.0 * rgbA[1] + rgbA[2]) / 11.0;
            double b = (rgbA[0] + rgbA[1] - 2.0 * rgbA[2]) / 9.0;
            double u = (20.0 * rgbA[0] + 20.0 * rgbA[1] + 21.0 * rgbA[2]) / 20.0;
            double p2 = (40.0 * rgbA[0] + 20.0 * rgbA[1] + rgbA[2]) / 20.0;
            double hue = Math.Atan2(b, a) * 180.0 / Math.PI;
            // Atan2 gives -180..180 degrees, which is folded into [0, 360), so -90 becomes 270.
            hue = hue < 0 ? hue + 360.0 : hue >= 360.0 ? hue - 360.0 : hue;
            double ac = p2 * vc.Nbb;
            double j = 100.0 * Math.Pow(ac / vc.Aw, vc.C * vc.Z);
            double huePrime = hue < 20.14 ? hue + 360.0 : hue;
            double eHue = 0.25 * (Math.Cos(huePrime * Math.PI / 180.0 + 2.0) + 3.8);
            double p1 = 50000.0 / 13.0 * eHue * vc.Nc * vc.Ncb;
            double t = p1 * Math.Sqrt(a * a + b * b) / (u + 0.305);
            double alpha = Math.Pow(t, 0.9) * Math.Pow(1.64 - Math.Pow(0.29, vc.N), 0.73);
            Hue = hue;
            J = j;
            // Chroma scales with the square root of J/100, so J of 0 always gives chroma 0.
            Chroma = alpha * Math.Sqrt(j / 100.0);
        }

        /// <summary>
        /// Linear RGB (0..100, may fall outside) of the colour with this J, chroma and hue.
        /// </summary>
        public static double[] LinearRgbFromJch(double j, double chroma, double hue, ViewingConditions vc)
        {
            // J of 0 would divide by zero, so zero J or zero chroma both give alpha 0, which is a
            // grey.
            double alpha = chroma == 0.0 || j == 0.0 ? 0.0 : chroma / Math.Sqrt(j / 100.0);
            double t = Math.Pow(alpha / Math.Pow(1.64 - Math.Pow(0.29, vc.N), 0.73), 1.0 / 0.9);
            double hRad = hue * Math.PI / 180.0;
            double eHue = 0.25 * (Math.Cos(hRad + 2.0) + 3.8);
            double ac = vc.Aw * Math.Pow(j / 100.0, 1.0 / vc.C / vc.Z);
            double p1 = eHue * (50000.0 / 13.0) * vc.Nc * vc.Ncb;
            double p2 = ac / vc.Nbb;
            double hSin = Math.Sin(hRad);
            double hCos = Math.Cos(hRad);
            double gamma = 23.0 * (p2 + 0.305) * t / (23.0 * p1 + 11.0 * t * hCos + 108.0 * t * hSin);
            double a = gamma * hCos;
            double b = gamma * hSin;
            double[] rgbA =
            {
                (460.0 * p2 + 451.0 * a + 288.0 * b) / 1403.0,
                (460.0 * p2 - 891.0 * a - 261.0 * b) / 1403.0,
                (460.0 * p2 - 220.0 * a - 6300.0 * b) / 1403.0,
            };
            double[] rgbF = new double[3];
            for (int i = 0; i < 3; i++)
            {
                // Max(0, ...) turns a negative base (a response of 400 or more) into 0, so Pow
                // cannot give NaN. Sign restores the sign that Abs dropped.
                double baseValue = Math.Max(0.0, 27.13 * Math.Abs(rgbA[i]) / (400.0 - Math.Abs(rgbA[i])));
                double rgbC = Math.Sign(rgbA[i]) * (100.0 / vc.Fl) * Math.Pow(baseValue, 1.0 / 0.42);
                // Dividing by RgbD undoes the per-channel adaptation gain that the constructor
                // applies.
                rgbF[i] = rgbC / vc.RgbD[i];
            }
            double[] xyz = ColorUtils.Multiply(ViewingConditions.CAT16_TO_XYZ, rgbF[0], rgbF[1], rgbF[2]);
            return ColorUtils.LinearRgbFromXyz(xyz[0], xyz[1], xyz[2]);
        }
    }
}
