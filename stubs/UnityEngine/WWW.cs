// Stands in for the Unity engine.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	// Real HTTP on a background task; the frame loop sees isDone, and a coroutine yielding it waits.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		volatile bool done;
		byte[] data = new byte[0];
		string err;

		public WWW(string url) : this(url, HttpMethod.Get, null, null) { }
		public WWW(string url, WWWForm form) : this(url, HttpMethod.Post, form.Content(), null) { }
		// A POST of raw bytes; without a Content-Type header it goes as a form, as Unity sends it.
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
			: this(url, HttpMethod.Post, new ByteArrayContent(postData ?? new byte[0]), headers) { }

		WWW(string url, HttpMethod method, HttpContent content, Dictionary<string, string> headers)
		{
			this.url = url;
			var req = new HttpRequestMessage(method, url) { Content = content };
			if (headers != null)
				foreach (var h in headers)
					if (content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
					{
						content.Headers.Remove(h.Key);
						content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
					else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
			if (content != null && content.Headers.ContentType == null)
				content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			var task = Send(req);
			lock (EngineHost.pendingRequests) EngineHost.pendingRequests.Add(task);
		}

		async Task Send(HttpRequestMessage req)
		{
			try
			{
				using (var resp = await client.SendAsync(req).ConfigureAwait(false))
				{
					data = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e) { err = (e.InnerException ?? e).Message; }
			finally { req.Dispose(); done = true; }
		}

		public string url { get; private set; }
		public bool isDone { get { return done; } }
		public string error { get { return done ? err : null; } }
		public byte[] bytes { get { return done ? data : new byte[0]; } }
		public string text { get { return done ? Encoding.UTF8.GetString(data) : ""; } }
		public override bool keepWaiting { get { return !done; } }
		/// <summary>
		/// Does nothing in this stub, so the request runs on to its end; Unity's Dispose aborts a
		/// download still in progress and frees the object.
		/// </summary>
		public void Dispose() { }

		// UTF-8, form style: letters, digits and -_.* stay, a space becomes '+', the rest %XX.
		public static string EscapeURL(string s)
		{
			if (s == null) return null;
			var sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(b.ToString("X2"));
			}
			return sb.ToString();
		}
		public static string UnEscapeURL(string s)
		{
			if (s == null) return null;
			var bytes = new List<byte>();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '+') bytes.Add((byte)' ');
				else if (s[i] == '%' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2])) { bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16)); i += 2; }
				else bytes.AddRange(Encoding.UTF8.GetBytes(s[i].ToString()));
			}
			return Encoding.UTF8.GetString(bytes.ToArray());
		}
	}

	// Sent url-encoded, as Unity sends a form without binary data.
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

		internal HttpContent Content()
		{
			var sb = new StringBuilder();
			foreach (var f in fields) sb.Append(sb.Length > 0 ? "&" : "").Append(WWW.EscapeURL(f.Key)).Append('=').Append(WWW.EscapeURL(f.Value));
			return new ByteArrayContent(Encoding.UTF8.GetBytes(sb.ToString()));
		}
	}
}
