using UnityEngine;

namespace EVLARO.Core
{
    public static class TextureHelper
    {
        /// <summary>
        /// A sprite showing the whole texture at its own size, pivot in the centre.
        /// </summary>
        public static Sprite SetSize(this Texture2D texture)
        {
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }
}
