/*
 * Animation event hooks: hide the Cover object when an animation starts and show it again when it
 * ends.
 */
using UnityEngine;

public class OpenCover : MonoBehaviour
{
    /// 挡板
    [SerializeField] private GameObject Cover;
    public void AnimationStart()
    {
        Cover.gameObject.SetActive(false);
    }
    public void AnimationEnd()
    {
        Cover.gameObject.SetActive(true);
    }
}
