/*
 * Startup sequence: sets a minimum window size and a 120 fps target, starts a 10-second fallback
 * timer, and decides whether to play the logo video. The login world is created only from playEnd,
 * and only once settings are loaded. If the video ends, errors or the timer fires first, playEnd
 * leaves isEndPending set, and the checkConfig callback in Awake runs it again. checkConfig copies
 * gamerecords.json out of streaming assets when no local record file exists, then loadConfig
 * initialises languages, records and the global config.
 */
using System;
using System.Collections;
using System.IO;
using EVLARO.Core;
using Spine.Unity;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using Worlds.GameMap;
using Worlds.Login;
using Debug = UnityEngine.Debug;

public class Launcher : MonoBehaviour
{
    public VideoPlayer logoVideoPlayer;
    private bool isPlayEnd = false;
    private bool isConfigLoaded = false;
    private bool isEndPending = false;
    private void Awake()
    {
        checkResolution();
        Application.targetFrameRate = 120;
        StartCoroutine(AutoJump());
        if (ShowVideo())
        {
            logoVideoPlayer.Play();
            logoVideoPlayer.errorReceived += errorReceived;
            logoVideoPlayer.loopPointReached += playEnd;
            logoVideoPlayer.gameObject.SetActive(true);
            // Login waits for the video's end or error or the 10 second timer, and for the settings.
            checkConfig(()=>{
                if (isEndPending)
                {
                    playEnd(null);
                }
            });
        }
        else
        {
            checkConfig(()=>{
                playEnd(null);
            });
        }
    }

    void checkResolution()
    {
        int curW = Screen.width;
        int curH = Screen.height;
        // If either side is below the minimum, the window is reset to 720×480 windowed; for
        // example, 1280×400 becomes 720×480.
        if (curW<720||curH<480)
        {
            Screen.SetResolution(720, 480,false);
        }
    }

    void errorReceived(VideoPlayer player, string msg)
    {
        checkConfig(()=>{
            playEnd(null);
            });
    }

    IEnumerator AutoJump()
    {
        yield return new WaitForSeconds(10);
        // Skipped when the video has already ended; otherwise settings are loaded and playEnd runs
        // as if the video had ended.
        if (isPlayEnd)
        {
            yield break;
        }

        checkConfig(()=>{
            playEnd(null);
        });
    }

    void playEnd(VideoPlayer source)
    {
        isPlayEnd = true;
        // Settings are not ready yet, so the end is remembered and the load callback can call
        // playEnd again.
        if (!isConfigLoaded)
        {
            isEndPending = true;
            return;
        }
        logoVideoPlayer.loopPointReached -= playEnd;
        logoVideoPlayer.errorReceived -= errorReceived;
        new LoginWorld().Create();
    }

    async void loadConfig(Action ac)
    {
        EVLARO.Core.MultiLanguage.InitConfig();
        GameRecordDatas.LoadLocalData();
        // isConfigLoaded is set, and the callback run, only after GlobalConfig.LoadConfig
        // completes.
        await GlobalConfig.LoadConfig();
        MultiLanguage.SetLanguage(GameRecordDatas.RecordDatas.LanguageIndex);
        isConfigLoaded = true;
        ac?.Invoke();
    }

    void checkConfig(Action ac = null)
    {
        string path = GameRecordDatas.Path;
        Debug.Log(path);
        if (File.Exists(path))
        {
            loadConfig(ac);
            return;
        }

        // A copy error is only logged; loading goes ahead either way.
        CoroutineHelper.Start(UnityWebRequestHelper.StreamingCopy("gamerecords.json", path, (e) =>
        {
            if (!string.IsNullOrEmpty(e))
            {
                Debug.LogError(e);
            }

            loadConfig(ac);
        }));
    }

    bool ShowVideo()
    {
        // No video in the Windows editor, always on Android, and elsewhere only on 64-bit Windows
        // 10.
        if (Application.platform==RuntimePlatform.WindowsEditor)
        {
            return false;
        }
        
        if (Application.platform==RuntimePlatform.Android)
        {
            return true;
        }

        return IsWin10();
    }
    
    bool IsWin10()
    {
        //10.0.18934   Windows 10 (10.0.18937) 64bit
        string curSys = SystemInfo.operatingSystem;

        // Both the reported OS string and the runtime flag must indicate 64-bit.
        if (curSys.StartsWith("Windows 10"))
        {
            if (curSys.EndsWith("64bit") && Environment.Is64BitOperatingSystem)
            {
                return true;
            }
        }

        return false;
    }
}
