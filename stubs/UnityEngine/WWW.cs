// Stand-in for UnityEngine.WWW: a real HTTP GET (HttpClient, which takes the machine's proxy
// settings), finished in the background and polled by the game's frames.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task<byte[]> request;

        public WWW(string url)
        {
            this.url = url;
            request = client.GetByteArrayAsync(url);
        }

        public string url { get; private set; }
        public bool isDone { get { return request.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }

        public string error
        {
            get { return !isDone || request.Status == TaskStatus.RanToCompletion ? null : (request.Exception?.GetBaseException().Message ?? "cancelled"); }
        }

        public byte[] bytes { get { return error == null && isDone ? request.Result : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { return new Texture2D(1, 1) { name = url }; } }

        public void Dispose() { }
    }
}
