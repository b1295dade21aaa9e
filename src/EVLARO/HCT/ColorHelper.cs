using UnityEngine;

namespace EVLARO.HCT
{
    public static class ColorHelper
    {
        /// <summary>
        /// The Unity colour of a 0xAARRGGBB integer.
        /// </summary>
        public static Color FromARGBInt(int argb)
        {
            return new Color32((byte)(argb >> 16), (byte)(argb >> 8), (byte)argb, (byte)(argb >> 24));
        }
    }
}
