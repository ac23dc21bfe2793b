// Stand-in for Unity's WWW and WWWForm (not the real engine): a real HTTP request with HttpClient,
// GET, or POST of a WWWForm's fields as application/x-www-form-urlencoded.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task request;
        string body = "";
        string failure;

        public WWW(string url) { request = Fetch(() => client.GetAsync(url)); }

        public WWW(string url, WWWForm form)
        {
            request = Fetch(() => client.PostAsync(url, new FormUrlEncodedContent(form.fields)));
        }

        async Task Fetch(Func<Task<HttpResponseMessage>> send)
        {
            try
            {
                using (HttpResponseMessage response = await send().ConfigureAwait(false))
                {
                    body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) { failure = e.Message; }
        }

        public string text { get { return request.IsCompleted ? body : ""; } }
        public string error { get { return request.IsCompleted ? failure : null; } }
        public bool isDone { get { return request.IsCompleted; } }

        // The engine loop calls this when a coroutine yields a WWW; HttpClient's timeout bounds it.
        internal bool WaitUntilDone()
        {
            request.Wait();
            return true;
        }
    }

    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }
}
