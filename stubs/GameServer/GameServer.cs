// Stands in for the game's servers, as one small program on 127.0.0.1 that keeps what it is sent in
// memory: the web requests (CloudRoutes for the cloud save and login, then WebRoutes for the
// multiplayer ones) over HTTP, HomeNet's master server and session relay (SessionServer) and the
// chat rooms (ChatServer) over TCP. Tests start it in-process with Start and end it with Stop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public static class GameServer
{
	public const int defaultWebPort = 7780, defaultMasterPort = 7781, defaultChatPort = 7782;
	public static int webPort, masterPort;
	public static int[] chatPorts = new int[0];

	// Every route and every line of the sessions and chats is handled under this lock.
	internal static readonly object gate = new object();
	static HttpListener http;
	static readonly List<TcpListener> listeners = new List<TcpListener>();
	static readonly List<TcpClient> clients = new List<TcpClient>();

	/// <summary>
	/// Starts from empty data. Without chat ports, one room listens on defaultChatPort.
	/// </summary>
	public static void Start(int web, int master, params int[] chat)
	{
		Stop();
		webPort = web;
		masterPort = master;
		chatPorts = chat.Length > 0 ? chat : new int[] { defaultChatPort };
		CloudRoutes.Reset();
		WebRoutes.Reset();
		SessionServer.Reset();
		ChatServer.Reset();
		http = new HttpListener();
		http.Prefixes.Add("http://127.0.0.1:" + web + "/");
		http.Start();
		HttpListener h = http;
		Task.Run(() => ServeHttp(h));
		Listen(master, SessionServer.Handle, SessionServer.Leave);
		foreach (int port in chatPorts)
		{
			int room = port;
			Listen(port, (p, f) => ChatServer.Handle(room, p, f), p => ChatServer.Leave(room, p));
		}
	}

	public static void Stop()
	{
		if (http != null)
			http.Close();
		http = null;
		foreach (TcpListener l in listeners)
			l.Stop();
		listeners.Clear();
		lock (clients)
		{
			foreach (TcpClient c in clients)
				c.Close();
			clients.Clear();
		}
	}

	static async Task ServeHttp(HttpListener listener)
	{
		while (listener.IsListening)
		{
			HttpListenerContext c;
			try { c = await listener.GetContextAsync(); }
			catch (Exception) { return; }
			Dictionary<string, string> fields = new Dictionary<string, string>();
			ReadFields(c.Request.Url.Query.TrimStart('?'), fields);
			using (StreamReader r = new StreamReader(c.Request.InputStream))
				ReadFields(r.ReadToEnd(), fields);
			string path = c.Request.Url.AbsolutePath.Trim('/');
			string reply;
			lock (gate)
				reply = CloudRoutes.Handle(path, fields) ?? WebRoutes.Handle(path, fields);
			byte[] body = Encoding.UTF8.GetBytes(reply ?? "Not found: " + path);
			c.Response.StatusCode = reply == null ? 404 : 200;
			c.Response.ContentType = "text/plain; charset=utf-8";
			try { c.Response.OutputStream.Write(body, 0, body.Length); c.Response.Close(); }
			catch (Exception) { }
		}
	}

	// "a=1&b=x%20y" into the fields.
	static void ReadFields(string s, Dictionary<string, string> fields)
	{
		foreach (string kv in s.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = kv.IndexOf('=');
			string key = eq < 0 ? kv : kv.Substring(0, eq);
			fields[Uri.UnescapeDataString(key.Replace('+', ' '))] = eq < 0 ? string.Empty : Uri.UnescapeDataString(kv.Substring(eq + 1).Replace('+', ' '));
		}
	}

	// Each connection reads lines on a thread of its own; a line, and the end of the connection,
	// are handled under the lock.
	static void Listen(int port, Action<Peer, string[]> handle, Action<Peer> leave)
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, port);
		l.Start();
		listeners.Add(l);
		new Thread(() =>
		{
			while (true)
			{
				TcpClient c;
				try { c = l.AcceptTcpClient(); }
				catch (Exception) { return; }
				lock (clients)
					clients.Add(c);
				new Thread(() => Serve(c, handle, leave)) { IsBackground = true }.Start();
			}
		}) { IsBackground = true }.Start();
	}

	static void Serve(TcpClient c, Action<Peer, string[]> handle, Action<Peer> leave)
	{
		Peer p;
		// Stop may close the connection before it is served.
		try { p = new Peer(c); }
		catch (Exception) { return; }
		try
		{
			StreamReader r = new StreamReader(c.GetStream());
			string line;
			while ((line = r.ReadLine()) != null)
				lock (gate)
					handle(p, Peer.Split(line));
		}
		catch (Exception) { }
		lock (gate)
			leave(p);
		c.Close();
	}
}

/// <summary>
/// One TCP connection: a line is its fields, each escaped, joined by spaces.
/// </summary>
sealed class Peer
{
	readonly StreamWriter writer;
	public readonly string address;
	public SessionServer.Session session;
	public short id = -1;
	public bool accepted;
	// Name, account id, clan id and clan tag, as the player gave them.
	public string[] player = new string[0];

	public Peer(TcpClient c)
	{
		writer = new StreamWriter(c.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
		address = c.Client.RemoteEndPoint.ToString();
	}

	public void Send(params object[] fields)
	{
		string[] s = new string[fields.Length];
		for (int i = 0; i < s.Length; i++)
			s[i] = Uri.EscapeDataString(Convert.ToString(fields[i], System.Globalization.CultureInfo.InvariantCulture));
		try { writer.WriteLine(string.Join(" ", s)); }
		catch (Exception) { }
	}

	public static string[] Split(string line)
	{
		string[] f = line.Split(' ');
		for (int i = 0; i < f.Length; i++)
			f[i] = Uri.UnescapeDataString(f[i]);
		return f;
	}
}
