/*
 * Tells the FX on the same object that it has finished, Delay seconds of scaled time after each
 * enable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
[RequireComponent(typeof(FX))]
public class FXPlayEnd : MonoBehaviour
{
    public float Delay;
    void OnEnable()
    {
        // Each enable starts a new wait, and FX's max limits how many of them reach the callback.
        StartCoroutine(delay());
    }
    IEnumerator delay()
    {
        yield return new WaitForSeconds(Delay);
        GetComponent<FX>().OnFXPlayEnd();
    }
}
