/*
 * Holds a color as hue, chroma and tone alongside its packed ARGB value; both constructors end by
 * deriving all three from an ARGB integer, with tone taken as L* rather than from the CAM16 model.
 */
using UnityEngine;
using EVLARO.Core;

namespace EVLARO.HCT
{
    public struct Hct
    {
        public double Hue;
        public double Chroma;
        public double Tone;
        public int Argb;

        public Hct(int argb)
        {
            Argb = argb;
            Cam16 cam = new Cam16(argb, ViewingConditions.DEFAULT);

            Hue = cam.Hue;
            Chroma = cam.Chroma;
            Tone = ColorUtils.LstarFromArgb(argb);
        }

        public Hct(double hue, double chroma, double tone)
        {
            // The solver maps the requested triple to a displayable ARGB, and the fields are then
            // recomputed from it, so they can differ from the arguments.
            int argb = HctSolver.solveToInt(hue, chroma, tone);
            ColorHelper.FromARGBInt(argb);
            Hct tpHct = new Hct(argb);
            Argb = tpHct.Argb;
            Hue = tpHct.Hue;
            Chroma = tpHct.Chroma;
            Tone = tpHct.Tone;
        }
    }
}
