// Stand-in for the engine's WWW and WWWForm: a GET, or a POST of the form's fields, done with the
// framework's HTTP client; a file:// url reads the file. The player loop waits for it to be done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        readonly Task task;

        public readonly string url;
        public byte[] bytes { get; private set; } = new byte[0];
        public string text { get; private set; } = "";
        public string error { get; private set; }

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            task = Fetch(form);
        }

        /// <summary>A texture of the bytes, or null when the request failed.</summary>
        public Texture2D texture
        {
            get
            {
                Wait();
                return error != null || bytes.Length == 0 ? null : new Texture2D(128, 128) { bytes = bytes, name = url };
            }
        }

        internal void Wait()
        {
            task.Wait();
        }

        async Task Fetch(WWWForm form)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.Ordinal))
                {
                    bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                }
                else
                {
                    HttpResponseMessage response = form == null
                        ? await client.GetAsync(url).ConfigureAwait(false)
                        : await client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
                    bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                text = System.Text.Encoding.UTF8.GetString(bytes);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public void Dispose() { }
    }
}
