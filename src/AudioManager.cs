/*
 * Applies the saved music and sound volumes when the scene starts, and lets UI sliders send new
 * volumes to the shared audio source and store them in the saved record data.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using static Worlds.GameMap.GameRecordDatas;

public class AudioManager : MonoBehaviour
{
    public AudioMixer AudioMixer;

    void Start()
    {
        //设置配置中的音量
        AudioManagerSource.I.SetMusicVolume(RecordDatas.MusicVolume);
        AudioManagerSource.I.SetSoundVolume(RecordDatas.SoundVolume);
    }

    //设置音乐的音量大小
    public void SetMusicVolume(Slider silder)
    {
        var vol = silder.value;

        AudioManagerSource.I.SetMusicVolume(vol);
        // Stored after it is applied, so the next Start brings back this value.
        RecordDatas.MusicVolume = vol;
    }
    //设置音效的音量大小
    public void SetSoundVolume(Slider silder)
    {
        var vol = silder.value;

        AudioManagerSource.I.SetSoundVolume(vol);
        RecordDatas.SoundVolume = vol;
    }
}
