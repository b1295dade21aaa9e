/*
 * Base for components holding a TextID that apply translated text via SetMLText.
 */
using UnityEngine;
namespace EVLARO.Core
{
    public abstract class MultiLanguageCompBase : MonoBehaviour
    {
        public string TextID;
        public abstract void SetMLText(string text);
    }
}
