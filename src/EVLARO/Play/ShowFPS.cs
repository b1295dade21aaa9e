/*
 * Counts frames and, each time the whole-second value of unscaled time changes, shows the previous
 * count as an on-screen label; the object persists across scene loads.
 */
using UnityEngine;
namespace EVLARO.Play
{
    public class ShowFPS : MonoBehaviour
    {
        public GUIStyle UIStyle;
        string _fpsText = "";
        int _fps;
        int _seconds;

        void OnGUI()
        {
            GUILayout.Label(_fpsText, UIStyle);
        }
        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        private void Update()
        {
            // The label stays empty until the first second boundary passes.
            if ((int)Time.unscaledTime > _seconds)
            {
                _seconds = (int)Time.unscaledTime;
                _fpsText = _fps.ToString();
                _fps = 0;
            }
            _fps++;
        }
    }
}
