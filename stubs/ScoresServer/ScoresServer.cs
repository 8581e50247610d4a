// Stand-in for the game's scores server (the four pages HSController calls): a plain HTTP server on 127.0.0.1 that keeps the scores of each table in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// Pages (any path ending with the page name, so "…/php/addscore.php?" works), all answered with
/// UTF-8 plain text:
/// - addscore.php?table=T&amp;id_player=P&amp;name=N&amp;score=S&amp;time=D&amp;hash=H: keeps the
///   player's best entry of table T (a higher score is better; on equal scores, a lower time);
///   answers "OK".
/// - display.php?table=T&amp;hash=H: the first ten entries of T.
/// - surroundingRank.php?table=T&amp;id_player=P&amp;hash=H: the entries from two ranks above P to two
///   ranks below (empty if P has no entry).
/// - grabRank.php?table=T&amp;id_player=P&amp;hash=H: P's own entry (empty if none).
/// An entry is one line "rank\tname\tscore\ttime" (rank from 1, score and time as posted).
/// The hash is not checked: its secret is the game's (a private field of HSController).
/// A request without its table or player answers 400; an unknown page 404.
/// </summary>
public sealed class ScoresServer : IDisposable
{
	sealed class Entry
	{
		public string id, name, scoreText, time;
		public double score, timeValue;
		public long order;
	}

	readonly object gate = new object();
	readonly Dictionary<string, List<Entry>> tables = new Dictionary<string, List<Entry>>();
	readonly List<string> requests = new List<string>();
	long posted;
	HttpListener listener;
	Thread loop;

	/// <summary>"http://127.0.0.1:port/" once started.</summary>
	public string BaseUrl { get; private set; }

	// The values for HSController's four URL fields (each ends with '?', as the client expects).
	public string AddScoreURL { get { return BaseUrl + "php/addscore.php?"; } }
	public string HighscoreURL { get { return BaseUrl + "php/display.php?"; } }
	public string SurroundingRankURL { get { return BaseUrl + "php/surroundingRank.php?"; } }
	public string GrabRankURL { get { return BaseUrl + "php/grabRank.php?"; } }

	/// <summary>Starts listening on 127.0.0.1 (a free port when port is 0); returns BaseUrl.</summary>
	public string Start(int port = 0)
	{
		if (listener != null) throw new InvalidOperationException("ScoresServer already started");
		for (int attempt = 0; ; attempt++)
		{
			int p = port != 0 ? port : FreePort();
			var l = new HttpListener();
			l.Prefixes.Add("http://127.0.0.1:" + p + "/");
			try
			{
				l.Start();
			}
			catch (HttpListenerException)
			{
				l.Close();
				if (port != 0 || attempt >= 4) throw;
				continue;
			}
			listener = l;
			BaseUrl = "http://127.0.0.1:" + p + "/";
			break;
		}
		loop = new Thread(Serve) { IsBackground = true, Name = "ScoresServer" };
		loop.Start();
		return BaseUrl;
	}

	public void Stop()
	{
		HttpListener l = listener;
		listener = null;
		if (l == null) return;
		try { l.Stop(); l.Close(); } catch (ObjectDisposedException) { }
		if (loop != null && loop != Thread.CurrentThread) loop.Join(2000);
		loop = null;
	}

	public void Dispose() { Stop(); }

	/// <summary>The path and query of every request received, in order.</summary>
	public string[] Requests()
	{
		lock (gate) return requests.ToArray();
	}

	static int FreePort()
	{
		var t = new TcpListener(IPAddress.Loopback, 0);
		t.Start();
		int p = ((IPEndPoint)t.LocalEndpoint).Port;
		t.Stop();
		return p;
	}

	void Serve()
	{
		HttpListener l = listener;
		while (l != null && l.IsListening)
		{
			HttpListenerContext ctx;
			try { ctx = l.GetContext(); }
			catch (Exception) { return; }
			try { Answer(ctx); }
			catch (Exception) { }
		}
	}

	void Answer(HttpListenerContext ctx)
	{
		string path = ctx.Request.Url.AbsolutePath;
		Dictionary<string, string> q = Query(ctx.Request.Url.Query);
		lock (gate) requests.Add(ctx.Request.Url.PathAndQuery);

		int status = 200;
		string body;
		string page = path.Substring(path.LastIndexOf('/') + 1);
		string table, id;
		q.TryGetValue("table", out table);
		q.TryGetValue("id_player", out id);

		if (page != "addscore.php" && page != "display.php" && page != "surroundingRank.php" && page != "grabRank.php")
		{ status = 404; body = "no page " + page; }
		else if (string.IsNullOrEmpty(table)) { status = 400; body = "missing table"; }
		else if (page != "display.php" && string.IsNullOrEmpty(id)) { status = 400; body = "missing id_player"; }
		else
		{
			lock (gate)
			{
				if (page == "addscore.php") body = Add(table, id, q);
				else body = Read(page, table, id);
			}
		}

		byte[] bytes = Encoding.UTF8.GetBytes(body);
		ctx.Response.StatusCode = status;
		ctx.Response.ContentType = "text/plain; charset=utf-8";
		ctx.Response.ContentLength64 = bytes.Length;
		ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
		ctx.Response.OutputStream.Close();
	}

	string Add(string table, string id, Dictionary<string, string> q)
	{
		var e = new Entry { id = id, order = posted++ };
		q.TryGetValue("name", out e.name);
		q.TryGetValue("score", out e.scoreText);
		q.TryGetValue("time", out e.time);
		e.name = e.name ?? "";
		e.scoreText = e.scoreText ?? "0";
		e.time = e.time ?? "";
		e.score = Number(e.scoreText, 0);
		e.timeValue = Number(e.time, double.MaxValue);

		List<Entry> list;
		if (!tables.TryGetValue(table, out list)) tables[table] = list = new List<Entry>();
		int old = list.FindIndex(x => x.id == id);
		if (old >= 0)
		{
			if (Compare(list[old], e) <= 0) return "OK";
			list.RemoveAt(old);
		}
		list.Add(e);
		list.Sort(Compare);
		return "OK";
	}

	string Read(string page, string table, string id)
	{
		List<Entry> list;
		if (!tables.TryGetValue(table, out list)) list = new List<Entry>();
		var sb = new StringBuilder();
		if (page == "display.php")
		{
			for (int i = 0; i < list.Count && i < 10; i++) sb.Append(Line(list, i)).Append('\n');
			return sb.ToString();
		}
		int at = list.FindIndex(x => x.id == id);
		if (at < 0) return "";
		if (page == "grabRank.php") return Line(list, at);
		for (int i = Math.Max(0, at - 2); i <= Math.Min(list.Count - 1, at + 2); i++) sb.Append(Line(list, i)).Append('\n');
		return sb.ToString();
	}

	// Best first: higher score, then lower time, then the earlier post.
	static int Compare(Entry a, Entry b)
	{
		int c = b.score.CompareTo(a.score);
		if (c == 0) c = a.timeValue.CompareTo(b.timeValue);
		if (c == 0) c = a.order.CompareTo(b.order);
		return c;
	}

	static string Line(List<Entry> list, int i)
	{
		Entry e = list[i];
		return (i + 1) + "\t" + e.name + "\t" + e.scoreText + "\t" + e.time;
	}

	// The client writes floats in its own culture: "10.5" or "10,5".
	static double Number(string s, double otherwise)
	{
		double v;
		return double.TryParse(s.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : otherwise;
	}

	static Dictionary<string, string> Query(string query)
	{
		var d = new Dictionary<string, string>();
		if (string.IsNullOrEmpty(query)) return d;
		foreach (string part in query.TrimStart('?').Split('&'))
		{
			if (part.Length == 0) continue;
			int eq = part.IndexOf('=');
			string k = WebUtility.UrlDecode(eq < 0 ? part : part.Substring(0, eq));
			string v = eq < 0 ? "" : WebUtility.UrlDecode(part.Substring(eq + 1));
			d[k] = v;
		}
		return d;
	}
}
