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
		readonly Task task;
		volatile bool done;
		byte[] data = new byte[0];
		string err;
		Dictionary<string, string> headersIn = new Dictionary<string, string>();

		public WWW(string url) : this(url, HttpMethod.Get, null, null) { }
		public WWW(string url, WWWForm form) : this(url, HttpMethod.Post, form.Content(), form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
			: this(url, postData == null ? HttpMethod.Get : HttpMethod.Post, postData == null ? null : new ByteArrayContent(postData), headers) { }

		WWW(string url, HttpMethod method, HttpContent content, Dictionary<string, string> headers)
		{
			this.url = url;
			var req = new HttpRequestMessage(method, url) { Content = content };
			if (content != null && content.Headers.ContentType == null)
				content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			if (headers != null)
				foreach (var h in headers)
				{
					if (content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
					{
						content.Headers.Remove(h.Key);
						content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
					else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			task = Send(req);
			lock (EngineHost.pendingRequests) EngineHost.pendingRequests.Add(task);
		}

		async Task Send(HttpRequestMessage req)
		{
			try
			{
				using (var resp = await client.SendAsync(req).ConfigureAwait(false))
				{
					var heads = new Dictionary<string, string>();
					heads["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
					foreach (var h in resp.Headers) heads[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (var h in resp.Content.Headers) heads[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					data = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					headersIn = heads;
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
		public int bytesDownloaded { get { return bytes.Length; } }
		public Dictionary<string, string> responseHeaders { get { return done ? headersIn : new Dictionary<string, string>(); } }
		public float progress { get { return done ? 1f : 0f; } }
		public float uploadProgress { get { return done ? 1f : 0f; } }
		public override bool keepWaiting { get { return !done; } }
		public void Dispose() { }

		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			var sb = new StringBuilder();
			foreach (byte b in e.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(b.ToString("X2"));
			}
			return sb.ToString();
		}
		public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
		public static string UnEscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			var bytes = new List<byte>();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '+') bytes.Add((byte)' ');
				else if (s[i] == '%' && i + 2 < s.Length + 0 && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2])) { bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16)); i += 2; }
				else bytes.AddRange(e.GetBytes(s[i].ToString()));
			}
			return e.GetString(bytes.ToArray());
		}
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		readonly List<Tuple<string, byte[], string, string>> files = new List<Tuple<string, byte[], string, string>>();
		readonly string boundary = "----" + Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			files.Add(Tuple.Create(fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
		}

		public Dictionary<string, string> headers
		{
			get
			{
				return new Dictionary<string, string> {
					{ "Content-Type", files.Count > 0 ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded" } };
			}
		}

		public byte[] data { get { return Content().ReadAsByteArrayAsync().Result; } }

		internal HttpContent Content()
		{
			if (files.Count == 0)
			{
				var sb = new StringBuilder();
				foreach (var f in fields) sb.Append(sb.Length > 0 ? "&" : "").Append(WWW.EscapeURL(f.Key)).Append('=').Append(WWW.EscapeURL(f.Value));
				var c = new ByteArrayContent(Encoding.UTF8.GetBytes(sb.ToString()));
				c.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				return c;
			}
			var m = new MultipartFormDataContent(boundary);
			foreach (var f in fields) m.Add(new StringContent(f.Value, Encoding.UTF8), "\"" + f.Key + "\"");
			foreach (var f in files)
			{
				var b = new ByteArrayContent(f.Item2);
				b.Headers.TryAddWithoutValidation("Content-Type", f.Item4);
				m.Add(b, "\"" + f.Item1 + "\"", "\"" + f.Item3 + "\"");
			}
			return m;
		}
	}
}
