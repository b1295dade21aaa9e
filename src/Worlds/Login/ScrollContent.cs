/*
 * Auto-scrolls a UI content rectangle upward through its viewport, pausing while the mouse button
 * is held. On enable, a coroutine waits for the end of the frame, then measures how far the
 * content overhangs and resets the position. Update then moves the content each frame until that
 * distance is reached.
 */
using System.Collections;
using UnityEngine;
using EVLARO.Play;

namespace Worlds.Login
{
    public class ScrollContent : MonoBehaviour
    {
        /// <summary>
        /// Only the first instance to wake is stored; later ones leave it unchanged.
        /// </summary>
        public static ScrollContent instance;
        private float _scrollSpeed = 20f;
        private float waitTime = 2.0f;
        private bool isStartScroll = false;
        private GameObject _content;
        private float heightChange;
        private float posY;
        private float timer;

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }

        }

        // Update is called once per frame
        void Update()
        {
            if (Input.GetMouseButton(0))
            {
                isStartScroll = false;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // Releasing resumes from wherever the content was dragged to, reading its current
                // y.
                isStartScroll = true;
                posY = _content.GetComponent<RectTransform>().anchoredPosition.y;
            }

            if (isStartScroll)
            {
                
                if (posY >= heightChange)
                {
                   
                    isStartScroll = false;
                }
                else if (posY == 0)
              {
                waitTime -= Time.deltaTime;
                if (waitTime <= 0.0f)
                {
                 posY += Time.deltaTime * _scrollSpeed;
                 waitTime = 2.0f;
                }
              }
                else
                {
                    posY += Time.deltaTime * _scrollSpeed;
                }
                
                _content.GetComponent<RectTransform>().anchoredPosition = new Vector2(5f, posY);
                
            }

        }

        public void OnEnable()
        {
            StartCoroutine(SetContent(this.gameObject, 80));
        }

        private void OnDisable()
        {
            StopCoroutine("SetContent");
        }

        public IEnumerator SetContent(GameObject content,float scrollSpeed)
        {
            yield return new WaitForEndOfFrame();
            _content = content;
            _scrollSpeed = scrollSpeed;
            // Overhang is the content height minus its grandparent's height. For example, 500
            // minus 300 gives 200, which at 80 units per second takes 2.5 seconds after the pause.
            heightChange = content.GetComponent<RectTransform>().sizeDelta.y - content.transform.parent.parent.GetComponent<RectTransform>().sizeDelta.y;
            posY = 0;
            if (heightChange >0)
            {
                isStartScroll = true;
            }
            else
            {
                isStartScroll = false;
            }
        }

        IEnumerator waitColse()
        {
            yield return new WaitForSeconds(5f);
            (WorldBase.Current as LoginWorld).Messenger.Broadcast(LoginWorldMsgID.OnBackKey, null);
        }

    }
}
