/*
 * Plays configured audio by string id. Each call reloads the id-to-AudioConfig table from
 * GlobalConfig, applies the entry's Weight as a percent chance, may swap the clip name for one of
 * its alternates, then loads the mp3 through Addressables. Non-looping entries play as one-shots
 * on the sound source, and looping entries go to the music source. A separate loop source serves
 * PlayLoopSound. Volume, pause and resume calls each act on a different group of these sources.
 */
using EVLARO.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Audio;
using UnityEngine.ResourceManagement.AsyncOperations;
using Worlds.Battle;
using Worlds.GameMap;

namespace EVLARO.Core
{
    /// <summary>
    /// 语音管理器-Source组件方式播音
    /// </summary>
    public class AudioManagerSource : MonoSingleton<AudioManagerSource>
    {
        /// <summary>
        /// Reassigned from GlobalConfig.AudioConfigs at the start of each play method, so lookups
        /// use the current global table.
        /// </summary>
        private Dictionary<string, AudioConfig> _audioCsvDic = new Dictionary<string, AudioConfig>();
        public AudioSource _musicSources;
        public AudioSource _soundSources;
        public AudioSource _soundLoopSources;

        protected override void Init()
        {
            base.Init();
        }

        protected override bool IsDontDestroyOnLoad()
        {
            return true;
        }
        /// <summary>
        /// 播放语音
        /// </summary>
        public async void PlayAsync(string id)
        {
            _audioCsvDic = GlobalConfig.AudioConfigs;
            if (_audioCsvDic == null)
            {
                return;
            }
            if (_audioCsvDic.ContainsKey(id))
            {
                AudioConfig config = _audioCsvDic[id];
                // Weight acts as a percent chance: a roll of 1 to 100 above Weight skips playback,
                // so Weight 30 plays only on rolls 1 to 30, about 30 percent of the time; Weight 0
                // or less, or 100 and above, always plays.
                if (config.Weight > 0 && config.Weight < UnityEngine.Random.Range(1, 101))
                {
                    return;
                }

                string name = config.Name;
                if (!string.IsNullOrEmpty(config.ASound))
                {
                    // ASound lists alternate ids separated by '|', and one is picked uniformly,
                    // e.g. "12|15" picks 12 or 15. The alternate's Name replaces this entry's
                    // name, but Loop is still read from this entry. An unknown alternate keeps the
                    // original name.
                    var aSounds = config.ASound.Split('|');
                    var aSoundId = aSounds[UnityEngine.Random.Range(0, aSounds.Length)];
                    if (_audioCsvDic.ContainsKey(aSoundId))
                    {
                        name = _audioCsvDic[aSoundId].Name;
                    }
                    else
                    {
                        Debug.LogWarning("AudioCofings找不到音频 id=" + id);
                    }
                }

                string path = $"ArtResources/Audio/{name}.mp3";
                bool loop = config.Loop == 1;
                if (!loop)
                {
                    // Each call loads the clip again through Addressables and awaits it; because
                    // the method is async void, the caller cannot await completion or receive a
                    // load exception.
                    var clip = await Addressables.LoadAssetAsync<AudioClip>(path).Task;
                    _soundSources.PlayOneShot(clip);
                }
                else
                {
                    // Looping entries replace whatever the music source is playing.
                    _musicSources.loop = loop;
                    AddressablesHelper.SetAudioClipPath(_musicSources, path);
                    StartCoroutine(waitPlay());
                }
            }
            else
            {
                Debug.LogWarning("AudioCofings找不到音频 id=" + id);
            }
        }

        private IEnumerator waitPlay()
        {
            // WaitForSeconds runs on scaled time, so while Time.timeScale is 0 the music does not
            // start.
            yield return new WaitForSeconds(.2f);
            _musicSources.Play();
        }

        public void PlaySceneAudio(int battleId)
        {
            _audioCsvDic = GlobalConfig.AudioConfigs;
            if (_audioCsvDic == null)
            {
                return;
            }
            if (_audioCsvDic.ContainsKey(battleId.ToString()))
            {
                // The battle id doubles as the audio key; a battle with no entry stops the current
                // music instead of leaving the previous track playing.
                PlayAsync(battleId.ToString());
            }
            else
            {
                Stop();
            }
        }

        public void PlayLoopSound(string sId)
        {
            _audioCsvDic = GlobalConfig.AudioConfigs;
            if (_audioCsvDic == null)
            {
                return;
            }
            // Unlike PlayAsync, this path ignores Weight and ASound and starts the loop source at
            // once; an entry whose Loop is not 1 plays through once. Unknown ids are ignored
            // without a warning.
            if (_audioCsvDic.ContainsKey(sId))
            {
                AudioConfig info = _audioCsvDic[sId];
                var loop = info.Loop == 1;

                string path = $"ArtResources/Audio/{info.Name}.mp3";
                _soundLoopSources.loop = loop;
                AddressablesHelper.SetAudioClipPath(_soundLoopSources, path);
                _soundLoopSources.Play();
            }
        }

        internal void StopLoopSound()
        {
            // Clearing the clip keeps a later Play() on this manager from restarting the old loop.
            _soundLoopSources.clip = null;
            _soundLoopSources.Stop();
        }

        /// <summary>
        /// 设置音乐sources音量
        /// </summary>
        /// <param name="vlm"></param>
        public void SetMusicVolume(float vlm)
        {
            _musicSources.volume = vlm;
        }

        /// <summary>
        /// 设置音效sources音量
        /// </summary>
        /// <param name="vlm"></param>
        public void SetSoundVolume(float vlm)
        {
            // Sound volume covers both the one-shot source and the loop source; music volume is
            // set separately.
            _soundSources.volume = vlm;
            _soundLoopSources.volume = vlm;
        }

        ///播放技能语音
        public void PlaySkillAudio(SkillNames ID)
        {
            // The enum's integer value is the key, so a skill whose value is 1001 plays entry
            // "1001".
            PlayAsync(((int)ID).ToString());
        }

        internal void Stop()
        {
            _musicSources.clip = null;
            _musicSources.Stop();
        }

        internal void Pause()
        {
            // The one-shot sound source is not paused, so effects that have already started keep
            // playing.
            _musicSources.Pause();
            _soundLoopSources.Pause();
        }
        internal void Play()
        {
            _musicSources.Play();
            _soundLoopSources.Play();
        }

        ///判断是否音乐
        private bool isBgm(string resName)
        {
            resName = resName.ToLower();
            return resName.IndexOf("music") != -1;
        }
    }
}
