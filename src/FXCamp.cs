/*
 * Handles effect-end events: only the first max calls invoke PlayEndAction and, 0.1 seconds later,
 * disable the Animator; later calls return at once.
 */
using System;
using System.Collections;
using EVLARO.Core;
using UnityEngine;

public class FXCamp : MonoBehaviour
{
    public Action PlayEndAction;
    public void OnFXPlayEnd()
    {
       if (num >= max)
        {
            return;
        }
        ++num;
        PlayEndAction?.Invoke();
        CoroutineHelper.Start(waitClose());
    }

    IEnumerator waitClose()
    {
        yield return new WaitForSeconds(0.1f);
        // Unity's overloaded == makes a destroyed component equal null, so the wait ends quietly
        // if the object was destroyed.
        if (this==null)
        {
            yield break;
        }
        if (GetComponent<Animator>() != null)
        {
            GetComponent<Animator>().enabled = false;
        }
    }

    public int max = 1;
    int num = 0;
}
