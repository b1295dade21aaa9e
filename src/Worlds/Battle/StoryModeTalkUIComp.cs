/*
 * Talk bubble on the story panel. It shows text at a world position and resizes to fit, or clears
 * the text and hides.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.Battle
{
    public class StoryModeTalkUIComp : MonoBehaviour
    {
        public ContentSizeFitter Fitter;
        public Text Task_Text;

        public void Show(StoryModeTalkItem talk)
        {
            gameObject.SetActive(true);
            // '#' in config text marks a line break, so 'A#B' shows on two lines.
            string text = talk.Talk.Text.Replace('#', '\n');
            Task_Text.text = text;
            transform.position = talk.Position;
            Fitter.SetLayoutHorizontal();
        }
        public void ShowTalk(BDTalkItem talk)
        {
            gameObject.SetActive(true);
            Task_Text.text = talk.Talk.Text;
            
            // Unlike Show, this leaves '#' as it is and also refits the text element's own
            // ContentSizeFitter.
            Task_Text.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
            transform.position = talk.Position;
            Fitter.SetLayoutHorizontal();
        }

        public void Hide()
        {
            Task_Text.text = string.Empty;
            gameObject.SetActive(false);
        }
    }
}
