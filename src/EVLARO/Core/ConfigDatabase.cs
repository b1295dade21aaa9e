/*
 * Reads and writes typed key/value settings through Unity's PlayerPrefs and fetches text from a
 * URL. The web fetch is a coroutine handed to CoroutineHelper.StartIO. Its callback gets the
 * response body on success and null on any failure. So a caller can fall back to a default when it
 * receives null.
 */
using LitJson;
using System;
using UnityEngine;
using UnityEngine.Networking;
namespace EVLARO.Core
{
    public static class ConfigDatabase
    {
        public static string GetConfig(string key, string defaultValue = "")
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        public static int GetConfig(string key, int defaultValue = 0)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }
        public static float GetConfig(string key, float defaultValue = 0.0f)
        {
            return PlayerPrefs.GetFloat(key, defaultValue);
        }

        public static void SetConfig(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        public static void SetConfig(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public static void SetConfig(string key, float value)
        {
            PlayerPrefs.SetFloat(key, value);
        }

        /// <summary>
        /// This returns before the result is known, and the body reaches the caller only through
        /// callback, invoked from getWebConfig.
        /// </summary>
        public static void GetWebConfig(string url, Action<string> callback)
        {
            CoroutineHelper.StartIO(getWebConfig(url, callback));
        }

        static System.Collections.IEnumerator getWebConfig(string url, Action<string> callback)
        {
            UnityWebRequest uwr = new UnityWebRequest(new Uri(url));
            // A bare UnityWebRequest keeps no response body, so without this buffer
            // downloadHandler would have no text to read.
            uwr.downloadHandler = new DownloadHandlerBuffer();

            yield return uwr.SendWebRequest();

            // Any other result, such as a connection, protocol or data-processing error, passes
            // null, so callbacks must null-check before parsing.
            if (uwr.result == UnityWebRequest.Result.Success)
            {
                callback(uwr.downloadHandler.text);
            }
            else
            {
                callback(null);
            }
        }


    }
}
