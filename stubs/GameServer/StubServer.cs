// Stands in for the game's server and the Gallerex platform server: a plain HTTP server on
// 127.0.0.1 answering each API path with the common reply fields and the reply file for that path,
// and the files the replies point at (patch zips, images) from the same folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	/// <summary>One request the server received.</summary>
	public class StubRequest
	{
		public string Method;
		public string Path;
		public string Query;
		public string Body;
	}

	/// <summary>
	/// Answers "/a/b/c/..." with replies/a/b/c.json (the longest path prefix that has a file, looked
	/// up in replies/ and then replies/gallerex/; a prefix without its SESSION@TOKEN segment too,
	/// replies/a/b/1.json for "/a/b/S@T/1"), with RESULT, CURRENT_TIME and
	/// ACCESS_TOKEN_REGEN added where the file does not give them, and "{server}" in it replaced by
	/// the server's own address (a patch or image URL). A file of another kind at the exact path
	/// (replies/patch/p1.zip for "/patch/p1.zip") is answered as it is, with its content type.
	/// </summary>
	public class StubServer
	{
		readonly int port;
		readonly string repliesDir;
		HttpListener listener;
		Thread thread;
		readonly List<StubRequest> requests = new List<StubRequest>();
		readonly Dictionary<string, string> replyOverrides = new Dictionary<string, string>();
		readonly Dictionary<string, int> statusOverrides = new Dictionary<string, int>();
		int tokenCount;

		/// <param name="port">0 picks a free port.</param>
		/// <param name="repliesDir">null: the replies folder that the build copies beside this assembly.</param>
		public StubServer(int port = 0, string repliesDir = null)
		{
			this.port = port;
			if (repliesDir == null) {
				// The build copies the folder beside the assembly, as replies/ or GameServer/replies/.
				repliesDir = Path.Combine(AppContext.BaseDirectory, "replies");
				if (!Directory.Exists(repliesDir)) {
					repliesDir = Path.Combine(AppContext.BaseDirectory, "GameServer", "replies");
				}
			}
			this.repliesDir = repliesDir;
			GallerexPlatform.RepliesPath = repliesDir;
		}

		public int Port { get; private set; }

		/// <summary>http://127.0.0.1:PORT (no trailing slash): the game's server setting.</summary>
		public string Url { get { return "http://127.0.0.1:" + Port; } }

		/// <summary>A copy of the requests received so far, oldest first.</summary>
		public List<StubRequest> Requests
		{
			get { lock (requests) { return new List<StubRequest>(requests); } }
		}

		/// <summary>Answers the path prefix with this JSON in place of its reply file.</summary>
		public void SetReply(string pathPrefix, string json)
		{
			lock (replyOverrides) { replyOverrides[pathPrefix.Trim('/')] = json; }
		}

		/// <summary>Answers the path prefix with this HTTP status and no body.</summary>
		public void SetStatus(string pathPrefix, int status)
		{
			lock (statusOverrides) { statusOverrides[pathPrefix.Trim('/')] = status; }
		}

		/// <summary>Drops every SetReply and SetStatus override.</summary>
		public void ClearOverrides()
		{
			lock (replyOverrides) { replyOverrides.Clear(); }
			lock (statusOverrides) { statusOverrides.Clear(); }
		}

		public void Start()
		{
			Port = port;
			if (Port == 0) {
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				Port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			listener = new HttpListener();
			listener.Prefixes.Add(Url + "/");
			listener.Start();
			thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
			thread.Start();
			Console.WriteLine("GameServer: listening on " + Url);
		}

		public void Stop()
		{
			if (listener == null) {
				return;
			}
			listener.Stop();
			listener.Close();
			listener = null;
			thread.Join(1000);
		}

		void Serve()
		{
			while (listener != null && listener.IsListening) {
				HttpListenerContext context;
				try {
					context = listener.GetContext();
				} catch (Exception) {
					return;
				}
				try {
					Answer(context);
				} catch (Exception e) {
					Console.WriteLine("GameServer: " + e.Message);
					try { context.Response.Abort(); } catch (Exception) { }
				}
			}
		}

		void Answer(HttpListenerContext context)
		{
			HttpListenerRequest req = context.Request;
			string body = string.Empty;
			if (req.HasEntityBody) {
				using (StreamReader reader = new StreamReader(req.InputStream, req.ContentEncoding)) {
					body = reader.ReadToEnd();
				}
			}
			StubRequest entry = new StubRequest {
				Method = req.HttpMethod,
				Path = req.Url.AbsolutePath,
				Query = req.Url.Query,
				Body = body,
			};
			lock (requests) { requests.Add(entry); }
			Console.WriteLine("GameServer: " + entry.Method + " " + entry.Path + entry.Query + (body.Length > 0 ? " " + (body.Length > 200 ? body.Substring(0, 200) + "..." : body) : string.Empty));

			string path = Uri.UnescapeDataString(entry.Path).Trim('/');
			HttpListenerResponse res = context.Response;
			int status;
			if (Find(statusOverrides, path, out status)) {
				res.StatusCode = status;
				res.Close();
				return;
			}
			string file = DataFile(path);
			if (file != null) {
				Send(res, File.ReadAllBytes(file), ContentType(file));
				return;
			}
			string json;
			if (!Find(replyOverrides, path, out json)) {
				json = GallerexPlatform.Reply(entry) ?? ReplyFile(path);
			}
			if (json == null) {
				res.StatusCode = 404;
				res.Close();
				return;
			}
			Send(res, Encoding.UTF8.GetBytes(Reply(json)), "application/json; charset=utf-8");
		}

		static void Send(HttpListenerResponse res, byte[] bytes, string contentType)
		{
			res.StatusCode = 200;
			res.ContentType = contentType;
			res.ContentLength64 = bytes.Length;
			res.OutputStream.Write(bytes, 0, bytes.Length);
			res.Close();
		}

		/// <summary>The file under replies/ at the exact path, when it is not a JSON reply; else null.</summary>
		string DataFile(string path)
		{
			string ext = Path.GetExtension(path);
			if (ext.Length == 0 || ext == ".json") {
				return null;
			}
			string file = Path.Combine(repliesDir, path.Replace('/', Path.DirectorySeparatorChar));
			return File.Exists(file) ? file : null;
		}

		static string ContentType(string file)
		{
			switch (Path.GetExtension(file).ToLowerInvariant()) {
			case ".zip": return "application/zip";
			case ".png": return "image/png";
			default: return "application/octet-stream";
			}
		}

		static bool Find<T>(Dictionary<string, T> table, string path, out T value)
		{
			lock (table) {
				foreach (string prefix in Prefixes(path)) {
					if (table.TryGetValue(prefix, out value)) {
						return true;
					}
				}
			}
			value = default(T);
			return false;
		}

		/// <summary>"a/S@T/c" → "a/S@T/c", "a/c", "a/S@T", "a", "a": each prefix, then the same
		/// without its SESSION@TOKEN segment, whose token changes on every request.</summary>
		static IEnumerable<string> Prefixes(string path)
		{
			string[] parts = path.Split('/');
			for (int n = parts.Length; n > 0; n--) {
				yield return string.Join("/", parts, 0, n);
				yield return string.Join("/", parts.Take(n).Where(p => !p.Contains('@')));
			}
		}

		string ReplyFile(string path)
		{
			foreach (string prefix in Prefixes(path)) {
				foreach (string dir in new[] { repliesDir, Path.Combine(repliesDir, "gallerex") }) {
					string file = Path.Combine(dir, prefix.Replace('/', Path.DirectorySeparatorChar) + ".json");
					if (File.Exists(file)) {
						return File.ReadAllText(file);
					}
				}
			}
			return null;
		}

		/// <summary>The common fields are added to a JSON object reply that lacks them.</summary>
		string Reply(string json)
		{
			json = json.Replace("{server}", Url);
			JsonNode node = JsonNode.Parse(json);
			JsonObject obj = node as JsonObject;
			if (obj == null) {
				return json;
			}
			if (!obj.ContainsKey("RESULT")) {
				obj["RESULT"] = 1;
			}
			if (!obj.ContainsKey("CURRENT_TIME")) {
				obj["CURRENT_TIME"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			}
			if (!obj.ContainsKey("ACCESS_TOKEN_REGEN")) {
				obj["ACCESS_TOKEN_REGEN"] = "token" + Interlocked.Increment(ref tokenCount);
			}
			return obj.ToJsonString();
		}
	}
}
