/*
 * Stretches and restores the object's vertical scale as a panel hide and show effect, one step per
 * frame through coroutines. Hiding grows y from 1 to 2, and showing shrinks it from 2 back to 1.
 */
using System.Collections;
using UnityEngine;

namespace Worlds.GameMap
{
    public class MainPanelAnim : MonoBehaviour
    {
        public void ShowPanelAnim()
        {
            StartCoroutine(showAnim());
        }
        public void HidePanelAnim()
        {
            StartCoroutine(hideAnim());
        }
        private IEnumerator hideAnim()
        {          
            // At 0.05 per frame the y scale needs about 20 frames to go from 1 to 2.
            float step = 0.05f;
            bool isT = true;
            Vector3 pos = Vector3.one;
            while (isT)
            {
                pos.y += step;
                transform.localScale = pos;
                // The check runs after the yield, so the last scale written is at or just past 2.
                yield return null;
                if (pos.y >= 2)
                {
                    isT = false;
                }
            }
            
            // Float steps can stop slightly off 2, so the final scale is set exactly.
            transform.localScale = new Vector3(1, 2, 1);

        }
        private IEnumerator showAnim()
        {           
            float step = 0.05f;
            bool isT = true;
            Vector3 pos = new Vector3(1, 2, 1);
            while (isT)
            {
                pos.y -= step;
                transform.localScale = pos;
                yield return null;
                if (pos.y <= 1)
                {
                    isT = false;
                }
            }
          
            // Sets exactly 1 to undo any float drift from the steps.
            transform.localScale = Vector3.one;
        }
    }
}
