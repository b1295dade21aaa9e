using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

namespace EVLARO.Core
{
    /// <summary>
    /// Sets assets on components by Addressables key.
    /// </summary>
    public static class AddressablesHelper
    {
        private static readonly ConditionalWeakTable<Image, string> _spritePaths = new ConditionalWeakTable<Image, string>();

        /// <summary>
        /// Loads the sprite and sets it on the image when it arrives, then calls complete. Only
        /// the path set last is applied, and nothing happens once the image is destroyed.
        /// </summary>
        public static void SetSpritePath(this Image image, string path, Action complete = null)
        {
            _spritePaths.AddOrUpdate(image, path);
            AsyncOperationHandle<Sprite> handle = Addressables.LoadAssetAsync<Sprite>(path);
            handle.Completed += h =>
            {
                if (image == null || !_spritePaths.TryGetValue(image, out string latest) || latest != path)
                {
                    return;
                }
                if (h.Status != AsyncOperationStatus.Succeeded)
                {
                    Debug.LogWarning("Sprite not loaded: " + path);
                    return;
                }
                image.sprite = h.Result;
                complete?.Invoke();
            };
        }

        /// <summary>
        /// Loads the clip and puts it on the source before returning; playing is left to the
        /// caller.
        /// </summary>
        public static void SetAudioClipPath(AudioSource source, string path)
        {
            source.clip = Addressables.LoadAssetAsync<AudioClip>(path).WaitForCompletion();
        }
    }
}
