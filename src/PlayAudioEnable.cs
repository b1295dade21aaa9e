/*
 * Plays the audio ID each time the object is enabled, and logs an error when the ID is empty.
 */
using EVLARO.Core;
using UnityEngine;

public class PlayAudioEnable : MonoBehaviour
{
    public string ID;

    void OnEnable()
    {
        if (ID == "")
            Debug.LogError("AudioID不能为空 name=" + name);
        AudioManagerSource.I.PlayAsync(ID);
    }
}
