// Stand-in for Unity: UnityEngine.Video VideoPlayer and VideoClip (no video ships, so playing one fails).
using System;

namespace UnityEngine.Video
{
    /// <summary>A video file; the blank clip standing in for missing art has no frames.</summary>
    public class VideoClip : Object
    {
        internal VideoClip()
        {
        }

        public double length => 0d;
    }

    /// <summary>Plays a clip. With no playable video (no clip or URL, or a blank clip) Play raises errorReceived on
    /// the next frame, as Unity does when it cannot open the video.</summary>
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public event EventHandler loopPointReached;
        public event EventHandler prepareCompleted;
        public event ErrorEventHandler errorReceived;

        public VideoClip clip { get; set; }
        public string url { get; set; } = "";
        public float playbackSpeed { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public bool isPrepared { get; private set; }
        public double length => clip == null ? 0d : clip.length;

        public void Prepare()
        {
            Open();
        }

        public void Play()
        {
            isPaused = false;
            Open();
        }

        public void Pause()
        {
            isPaused = true;
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
            isPaused = false;
        }

        private void Open()
        {
            string reason = clip != null ? "VideoPlayer cannot play clip " + clip.name + ": it has no frames."
                : "VideoPlayer cannot play url '" + url + "': no video file is available.";
            FrameDriver.NextFrame(() =>
            {
                isPlaying = false;
                isPrepared = false;
                Debug.LogError(reason);
                errorReceived?.Invoke(this, reason);
            });
        }
    }
}
