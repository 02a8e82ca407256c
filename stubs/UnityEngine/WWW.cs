// Stand-in of the Unity engine: WWW, a real HTTP GET on a background task.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        string body = "";
        string failure;
        readonly string url;

        public WWW(string url)
        {
            this.url = url;
            Task.Run(Fetch);
        }

        async Task Fetch()
        {
            try
            {
                using HttpResponseMessage response = await client.GetAsync(url, cancel.Token);
                if (response.IsSuccessStatusCode)
                    body = await response.Content.ReadAsStringAsync(cancel.Token);
                else
                    failure = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                body = "";
                failure = e.Message;
            }
            done = true;
        }

        public bool isDone => done;
        public string text => done ? body : "";
        public string error => done ? failure : null;

        public void Dispose() { cancel.Cancel(); }
    }
}
