/*
 * Switches an icon between a head-mounted display and a ground display. Each call turns one of the
 * two transforms on and the other off, and sets the animator's ground bool to match, so the
 * visuals and the animation state stay in step.
 */
using EVLARO.Play;
using UnityEngine;

namespace Worlds.Battle
{
    public class GoodIcon : MonoBehaviour
    {
        public Transform head;
        public Transform ground;
        public Animator animator;

        public void ShowOnSolderHead()
        {
            head.gameObject.SetActive(true);
            ground.gameObject.SetActive(false);
            animator.SetBool("ground", false);
        }

        public void ShowOnGround()
        {
            head.gameObject.SetActive(false);
            ground.gameObject.SetActive(true);
            animator.SetBool("ground", true);
        }

        public void OnPlayEnd()
        {
        }
    }
}
