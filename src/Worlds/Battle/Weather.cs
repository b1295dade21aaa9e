/*
 * Marks a scene object with a weather name and type. BuffTextID maps the type to the key that
 * WeatherBuff.OnChange passes to MultiLanguage.ToCL for its badge text.
 */
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
    public class Weather : MonoBehaviour
    {
        [Header("天气名")]
        public WeatherName WeatherName;
        [Header("天气类型")]
        public WeatherType WeatherType;

        public int BuffTextID
        {
            get
            {
                switch (WeatherType)
                {
                    case WeatherType.Night :return 73;
                    case WeatherType.Storm: return 74;
                    case WeatherType.Rain :return 75;
                    case WeatherType.Snow:  return 76;
                    case WeatherType.Sunny: return 77;
                    // Any type outside the five cases gives key 0.
                    default:                return 0;
                }
            }
        }
    }
}
