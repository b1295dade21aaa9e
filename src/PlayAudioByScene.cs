/*
 * Plays the audio ID after Delay seconds of scaled time, and calls Stop on the shared audio source
 * when this object is destroyed.
 */
using EVLARO.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayAudioByScene : MonoBehaviour
{
    public string ID;

    public float Delay;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(Delay);
        AudioManagerSource.I.PlayAsync(ID);
    }

    void OnDestroy()
    {
        AudioManagerSource.I.Stop();
    }

}
