// Stand-in for the Unity engine (UnityEngine.WWW): a real HTTP GET on a background task; a coroutine waits on it until done.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

		volatile bool done;
		string err;
		byte[] data = new byte[0];

		public string url { get; private set; }

		public WWW(string url)
		{
			this.url = url;
			Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage r = await client.GetAsync(url).ConfigureAwait(false))
					{
						data = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
					}
				}
				catch (Exception e)
				{
					err = e is TaskCanceledException ? "Request timeout" : e.Message;
				}
				done = true;
			});
		}

		public bool isDone { get { return done; } }
		public string error { get { return done ? err : null; } }
		public byte[] bytes { get { return done ? data : new byte[0]; } }
		public string text { get { return done ? Encoding.UTF8.GetString(data) : ""; } }
		public override bool keepWaiting { get { return !done; } }

		/// <summary>
		/// Does nothing here, so the request keeps running; in Unity, Dispose aborts a download
		/// that is still in progress.
		/// </summary>
		public void Dispose() { }

		public static string EscapeURL(string s)
		{
			if (s == null) return null;
			return Uri.EscapeDataString(s).Replace("%20", "+");
		}
	}
}
