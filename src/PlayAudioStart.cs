/*
 * Plays the audio ID once when the object starts, logging an error first if the ID is empty.
 */
using EVLARO.Core;
using UnityEngine;

public class PlayAudioStart : MonoBehaviour
{
    public string ID;
    void Start()
    {
        if (ID == "")
            Debug.LogError("AudioID不能为空 name=" + name);
        AudioManagerSource.I.PlayAsync(ID);
    }



}
