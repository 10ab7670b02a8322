// Stand-in for Unity's WWW, WWWForm and AssetBundle: real HTTP through System.Net.Http; the coroutine runner polls isDone.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Sends a GET, or a POST of a form's URL-encoded fields, in the background; isDone, error,
	/// text and assetBundle read the finished task, and a failed status or an exception is kept as
	/// the error.
	/// </summary>
	public class WWWForm
	{
		List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		// The fields, URL-encoded.
		public byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, string> f in fields)
				{
					if (sb.Length > 0)
					{
						sb.Append('&');
					}
					sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = "application/x-www-form-urlencoded";
				return h;
			}
		}
	}

	// A downloaded bundle: a JSON object of named assets, each in the prefab form of Resources.
	public class AssetBundle : Object
	{
		JsonElement assets;

		internal static AssetBundle Read(byte[] data)
		{
			try
			{
				JsonElement root = JsonDocument.Parse(data).RootElement;
				return root.ValueKind == JsonValueKind.Object ? new AssetBundle { assets = root } : null;
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			JsonElement asset;
			return assets.TryGetProperty(name, out asset) ? (T)Loader.Pick(Loader.Build(asset, name, null), typeof(T)) : null;
		}
	}

	public class WWW
	{
		static readonly HttpClient client = new HttpClient();
		Task<byte[]> task;
		string failure;

		public WWW(string url) : this(url, null)
		{
		}

		public WWW(string url, WWWForm form)
		{
			task = Fetch(url, form);
		}

		async Task<byte[]> Fetch(string address, WWWForm form)
		{
			try
			{
				HttpResponseMessage r;
				if (form == null)
				{
					r = await client.GetAsync(address).ConfigureAwait(false);
				}
				else
				{
					ByteArrayContent content = new ByteArrayContent(form.data);
					content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
					r = await client.PostAsync(address, content).ConfigureAwait(false);
				}
				byte[] body = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				if (!r.IsSuccessStatusCode)
				{
					failure = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
				return body;
			}
			catch (Exception e)
			{
				failure = e.Message;
				return new byte[0];
			}
		}

		/// <summary>
		/// Unlike Unity, the version is ignored and nothing is cached, so each call downloads anew.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public bool isDone { get { return task.IsCompleted; } }
		public string error { get { return isDone ? failure : null; } }
		public string text { get { return isDone ? Encoding.UTF8.GetString(task.Result) : ""; } }

		public AssetBundle assetBundle { get { return isDone && failure == null ? AssetBundle.Read(task.Result) : null; } }
	}
}
