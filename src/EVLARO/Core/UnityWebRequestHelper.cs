/*
 * Helpers for Unity web requests: a coroutine that copies a StreamingAssets file to disk, and an
 * awaitable wrapper around SendWebRequest.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace EVLARO.Core
{
    public static class UnityWebRequestHelper
    {

        public static IEnumerator StreamingCopy(string originPath, string savePath, System.Action<string> complete)
        {
            var url = new System.Uri(Path.Combine(Application.streamingAssetsPath, originPath));
            var uwr = new UnityWebRequest(url);
            uwr.downloadHandler = new DownloadHandlerFile(savePath);
            yield return uwr.SendWebRequest();
            // The callback gets the request's error text, which Unity leaves null when the copy
            // succeeded.
            complete?.Invoke(uwr.error);
        }

        public static async Task<UnityWebRequestAsyncOperation> RequestAsync(this UnityWebRequest self)
        {
            UnityWebRequestAsyncOperation request = self.SendWebRequest();
            // Completion is polled every 40 ms rather than awaited directly, so a finished request
            // can be noticed up to that much later.
            while (!request.isDone)
            {
                await Task.Delay(40);
            }
            return request;
        }



    }
}
