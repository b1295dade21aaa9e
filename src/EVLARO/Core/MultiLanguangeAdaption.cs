/*
 * Turns Text best-fit off when the current MultiLanguage.LanguageIndex is listed in
 * curLanguageIndex and on otherwise, so other languages shrink to fit. It subscribes in Awake,
 * applies once in Start, and unsubscribes in OnDestroy.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
namespace EVLARO.Core
{
    #region 多语言适应
    //需要固定语言显示(0,1) 如果是其他语言 就设置component为true,代表自动适应容器大小
    [RequireComponent(typeof(UnityEngine.UI.Text))]
    public class MultiLanguangeAdaption : MonoBehaviour
    {
        [Header("需要固定语言显示索引")]
        public string curLanguageIndex = "0,1";
        private UnityEngine.UI.Text _comp;
        void Awake()
        {
            _comp = GetComponent<Text>();
            MultiLanguage.OnLanguageChanged += OnLanguageChanged;
        }
        void Start()
        {
            OnLanguageChanged();
        }
        public void OnLanguageChanged()
        {
            if (_comp == null)
            {
                _comp = GetComponent<Text>();
            }
            // The match is an exact string match: "0,1" splits into "0" and "1", so index 1
            // disables best fit and index 2 enables it. A space, as in "0, 1", gives " 1", which
            // never matches.
            if (curLanguageIndex.Split(',').Contains(MultiLanguage.LanguageIndex.ToString()))
                _comp.resizeTextForBestFit = false;
            else
                _comp.resizeTextForBestFit = true;
        }
        void OnDestroy()
        {
            MultiLanguage.OnLanguageChanged -= OnLanguageChanged;
        }
    }
    #endregion
}
