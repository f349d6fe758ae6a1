// Stand-in for Unity's WWW and WWWForm: an HTTP request through .NET's client. LoadFromCacheOrDownload
// keeps each downloaded bundle under the data folder (AssetBundleCache/NAME.HASH) and reads it from there
// while the hash stays the same.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// A WWW starts its request in the constructor as a Task, and isDone, error, bytes and
    /// assetBundle all read that Task without blocking.
    /// </summary>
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
        volatile float fraction;
        AssetBundle bundle;

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            request = Fetch(url, form);
        }

        WWW(string url, string cacheFile)
        {
            this.url = url;
            request = File.Exists(cacheFile) ? Task.FromResult(File.ReadAllBytes(cacheFile)) : Keep(Fetch(url, null), cacheFile);
        }

        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
        {
            return new WWW(url, Path.Combine(Application.persistentDataPath, "AssetBundleCache", Path.GetFileName(url) + "." + hash));
        }

        static async Task<byte[]> Keep(Task<byte[]> download, string cacheFile)
        {
            byte[] data = await download.ConfigureAwait(false);
            Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
            File.WriteAllBytes(cacheFile, data);
            return data;
        }

        async Task<byte[]> Fetch(string url, WWWForm form)
        {
            HttpResponseMessage response = form == null
                ? await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false)
                : await client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            long length = response.Content.Headers.ContentLength ?? 0;
            using (Stream body = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
            using (MemoryStream data = new MemoryStream())
            {
                byte[] buffer = new byte[8192];
                int n;
                while ((n = await body.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                {
                    data.Write(buffer, 0, n);
                    // Without a Content-Length header, progress stays 0 until the download ends.
                    if (length > 0) fraction = (float)data.Length / length;
                }
                return data.ToArray();
            }
        }

        public string url { get; private set; }

        public bool isDone { get { return request.IsCompleted; } }

        public override bool keepWaiting { get { return !isDone; } }

        public float progress { get { return isDone ? 1f : fraction; } }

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

        // The bundle in the downloaded bytes (see AssetBundle.cs), null while loading or after an error.
        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && isDone && error == null) bundle = new AssetBundle(text);
                return bundle;
            }
        }

        /// <summary>
        /// Empty: the request keeps running; Unity's Dispose aborts it.
        /// </summary>
        public void Dispose() { }
    }
}
