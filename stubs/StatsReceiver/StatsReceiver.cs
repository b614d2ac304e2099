// Stand-in for the statistics server the game's Analytics posts to (a form post of "type",
// "header" and "msg" per row): a small HTTP listener on 127.0.0.1 that answers every post with
// 200 and keeps each posted form.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public sealed class StatsReceiver : IDisposable {
	/// <summary>One posted form: its fields in the order they came.</summary>
	public sealed class Row {
		public readonly List<KeyValuePair<string, string>> fields;
		public Row(List<KeyValuePair<string, string>> fields) { this.fields = fields; }
		public string this[string name] => fields.FirstOrDefault(f => f.Key == name).Value;

		/// <summary>The row's type and each header column with its value.</summary>
		public override string ToString() {
			string[] header = (this["header"] ?? "").Split('\t');
			string[] msg = (this["msg"] ?? "").Split('\t');
			var columns = header.Select((h, i) => h + "=" + (i < msg.Length ? msg[i] : "")).Where(c => c != "=");
			return this["type"] + ": " + string.Join(" | ", columns);
		}
	}

	readonly HttpListener listener = new HttpListener();
	readonly List<Row> rows = new List<Row>();
	readonly Thread thread;

	public int port { get; }
	public string Url => "http://127.0.0.1:" + port + "/analytics.php";

	/// <summary>Called on the listener's thread for each row as it arrives.</summary>
	public event Action<Row> Received;

	/// <summary>The rows received so far.</summary>
	public Row[] Rows { get { lock (rows) return rows.ToArray(); } }

	StatsReceiver(int port) {
		this.port = port;
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		thread = new Thread(Serve) { IsBackground = true, Name = "StatsReceiver" };
		thread.Start();
	}

	/// <summary>Listens on 127.0.0.1 at the port, or at a free one for port 0.</summary>
	public static StatsReceiver Start(int port) {
		if (port == 0) {
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		return new StatsReceiver(port);
	}

	/// <summary>Waits (real time) until at least count rows have come in.</summary>
	public bool WaitFor(int count, TimeSpan timeout) {
		DateTime end = DateTime.UtcNow + timeout;
		while (Rows.Length < count) {
			if (DateTime.UtcNow > end) return false;
			Thread.Sleep(20);
		}
		return true;
	}

	void Serve() {
		while (listener.IsListening) {
			HttpListenerContext context;
			try { context = listener.GetContext(); } catch (Exception) { return; }
			try {
				string body;
				using (var reader = new StreamReader(context.Request.InputStream)) body = reader.ReadToEnd();
				var row = new Row(Parse(body));
				lock (rows) rows.Add(row);
				Received?.Invoke(row);
				context.Response.StatusCode = 200;
				byte[] ok = System.Text.Encoding.ASCII.GetBytes("OK");
				context.Response.OutputStream.Write(ok, 0, ok.Length);
			} catch (Exception) {
				context.Response.StatusCode = 500;
			} finally {
				context.Response.Close();
			}
		}
	}

	/// <summary>An application/x-www-form-urlencoded body.</summary>
	static List<KeyValuePair<string, string>> Parse(string body) {
		var fields = new List<KeyValuePair<string, string>>();
		foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
			int eq = pair.IndexOf('=');
			string key = eq < 0 ? pair : pair.Substring(0, eq);
			string value = eq < 0 ? "" : pair.Substring(eq + 1);
			fields.Add(new KeyValuePair<string, string>(Decode(key), Decode(value)));
		}
		return fields;
	}

	static string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

	public void Dispose() {
		try { listener.Stop(); listener.Close(); } catch (Exception) { }
	}
}
