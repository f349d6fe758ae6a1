// Stand-in for Unity's WWW and WWWForm: an HTTP request through .NET's client.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<byte[]> request;

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            request = Fetch(url, form);
        }

        static async Task<byte[]> Fetch(string url, WWWForm form)
        {
            HttpResponseMessage response = form == null
                ? await client.GetAsync(url).ConfigureAwait(false)
                : await client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
        }

        public string url { get; private set; }

        public bool isDone { get { return request.IsCompleted; } }

        public override bool keepWaiting { get { return !isDone; } }

        public float progress { get { return isDone ? 1f : 0f; } }

        public string error
        {
            get
            {
                if (!request.IsCompleted || !request.IsFaulted) return null;
                Exception e = request.Exception.GetBaseException();
                return e.Message;
            }
        }

        public byte[] bytes { get { return isDone && error == null ? request.Result : new byte[0]; } }

        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

        public void Dispose() { }
    }
}
