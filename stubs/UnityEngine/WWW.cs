// Stand-in for Unity's UnityEngine.WWW: fetches an http(s) URL in the background, or a file:// URL
// at once; `yield return www` waits until it is done.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();

		readonly Task fetch;
		byte[] data = new byte[0];
		string failure;

		public WWW(string url)
		{
			this.url = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string path = url.Substring("file://".Length);
				try { data = File.ReadAllBytes(path); }
				catch (Exception e) { failure = "Couldn't open file " + path + ": " + e.Message; }
				fetch = Task.CompletedTask;
			}
			else
				fetch = Task.Run(Get);
		}

		async Task Get()
		{
			try
			{
				using HttpResponseMessage response = await client.GetAsync(url);
				data = await response.Content.ReadAsByteArrayAsync();
				if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e) { failure = e.Message; }
		}

		public string url { get; }
		public bool isDone => fetch.IsCompleted;
		public override bool keepWaiting => !isDone;

		// Reading the results before the fetch is done waits for it.
		public byte[] bytes { get { fetch.Wait(); return data; } }
		public string text => new StreamReader(new MemoryStream(bytes)).ReadToEnd();
		public string error { get { fetch.Wait(); return failure; } }

		// A new texture sized from the downloaded image on each call, as in Unity.
		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}
		public Texture2D textureNonReadable => texture;

		public void Dispose() { }
	}
}
