// Stand-in for Unity: UnityEngine.Networking.UnityWebRequest (file: URLs and local paths are read; other hosts are unreachable).
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        private UnityWebRequestAsyncOperation _operation;

        public UnityWebRequest()
        {
        }

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public UnityWebRequest(Uri uri)
        {
            url = uri.IsAbsoluteUri ? uri.AbsoluteUri : uri.OriginalString;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };
        }

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone => _operation != null && _operation.isDone;

        /// <summary>Starts the request; it completes at the start of the next frame.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_operation != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; its cannot be sent multiple times");
            }
            _operation = new UnityWebRequestAsyncOperation(this);
            FrameDriver.NextFrame(Perform);
            return _operation;
        }

        public void Dispose()
        {
            downloadHandler?.Dispose();
        }

        private void Perform()
        {
            string path = LocalPath(url);
            if (path == null)
            {
                Finish(Result.ConnectionError, "Cannot resolve destination host", 0);
                return;
            }
            if (!File.Exists(path))
            {
                Finish(Result.ConnectionError, "Cannot connect to destination host", 0);
                return;
            }
            try
            {
                downloadHandler?.Receive(File.ReadAllBytes(path));
                Finish(Result.Success, null, 200);
            }
            catch (Exception e)
            {
                Finish(Result.DataProcessingError, e.Message, 200);
            }
        }

        private void Finish(Result outcome, string message, long code)
        {
            result = outcome;
            error = message;
            responseCode = code;
            _operation.Complete();
        }

        /// <summary>The file a file: URL or a plain absolute path names; null for any other URL.</summary>
        private static string LocalPath(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && uri.IsFile)
            {
                return uri.LocalPath;
            }
            return Path.IsPathRooted(url) && !url.Contains("://") ? url : null;
        }
    }

    /// <summary>The operation SendWebRequest returns; a coroutine can yield on it.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; }
    }

    /// <summary>Receives the body of a request.</summary>
    public abstract class DownloadHandler : IDisposable
    {
        public bool isDone { get; private set; }
        public virtual byte[] data => null;
        public virtual string text => data == null ? null : Encoding.UTF8.GetString(data);

        internal void Receive(byte[] body)
        {
            ReceiveData(body);
            isDone = true;
        }

        protected abstract void ReceiveData(byte[] body);

        public virtual void Dispose()
        {
        }
    }

    /// <summary>Keeps the body in memory.</summary>
    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        private byte[] _data = new byte[0];
        public override byte[] data => _data;

        protected override void ReceiveData(byte[] body)
        {
            _data = body;
        }
    }

    /// <summary>Writes the body to a file.</summary>
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        private readonly string _path;

        public DownloadHandlerFile(string path)
        {
            _path = path;
        }

        public override byte[] data => throw new NotSupportedException("Raw data access is not supported");
        public override string text => throw new NotSupportedException("String access is not supported");

        protected override void ReceiveData(byte[] body)
        {
            File.WriteAllBytes(_path, body);
        }
    }
}
