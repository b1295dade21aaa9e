using UnityEngine;

namespace EVLARO.Core
{
    public static class GameObjectHelper
    {
        /// <summary>
        /// A copy of the template under parent, keeping its local placement, name and active
        /// state.
        /// </summary>
        public static GameObject Copy(this GameObject template, Transform parent)
        {
            GameObject copy = Object.Instantiate(template, parent);
            copy.name = template.name;
            return copy;
        }
    }
}
