/*
 * Loading screen whose bar fills on unscaled time. Show resets and activates it with a chosen
 * background and a random tip, Update advances the fill, and Hide speeds the fill up. When the bar
 * is full, the screen deactivates and invokes OnComplete.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.UI;

namespace EVLARO.Play
{
    /// <summary>
    /// 场景Loading
    /// </summary>
    public class SceneLoading : MonoSingleton<SceneLoading>
    {
        private int lastLoadingId = 1;

        public System.Action OnComplete;
        public GameObject[] BGs;
        public Image Ratio;
        public Text Tip;

        //读条
        private const float MAX_SHOW_TIME = 30f;
        private const float MAX_SPEED = 60f;
        private float showTime = 0;
        private float speed;

        protected override bool IsDontDestroyOnLoad()
        {
            return true;
        }
        protected override void Init()
        {
            gameObject.SetActive(false);
        }



        /// <summary>
        /// 显示loading，所有表现层的初始化必须放在这里
        /// </summary>
        public void Show(int loadingId = 0/*1 使用BG1 2 使用BG2*/)
        {
            // 0 reuses the previous background; a value beyond BGs.Length leaves every background
            // hidden.
            if (loadingId == 0)
            {
                loadingId = lastLoadingId;
            }
            lastLoadingId = loadingId;

            string txt = CollectionHelper.Random(GlobalConfig.Tips).Trim();
            Tip.text = MultiLanguage.ToCL(txt);

            for (int i = 0; i < BGs.Length; i++)
            {
                BGs[i].SetActive((i + 1) == loadingId);
            }

            Ratio.fillAmount = 0f;
            gameObject.SetActive(true);
            showTime = 0f;
            speed = 1f;
        }

        //快速读条到100% 隐藏界面
        public void Hide()
        {
            // At speed 60 even the full 30 seconds of progress passes in half a second.
            speed = MAX_SPEED;
        }
        private void Update()
        {
            showTime += speed * Time.unscaledDeltaTime;
            // At speed 1 the bar takes MAX_SHOW_TIME, 30 seconds, to fill; Update stops once the
            // object deactivates, so OnComplete fires once per Show.
            float per = showTime / MAX_SHOW_TIME;
            Ratio.fillAmount = per;
            if (per >= 1)
            {
                gameObject.SetActive(false);
                OnComplete?.Invoke();
            }
        }
    }
}
