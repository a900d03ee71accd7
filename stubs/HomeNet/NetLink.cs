// Stands in for HomeNet's transport: one TCP connection to the game server stand-in, carrying
// lines of escaped fields joined by spaces. It connects, writes and reads on threads of its own;
// each line read, then null when the connection ends, goes to the handler on that thread.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace HomeNet
{
	internal sealed class NetLink
	{
		readonly TcpClient client = new TcpClient();
		readonly BlockingCollection<string> outbox = new BlockingCollection<string>();

		public NetLink(string host, int port, Action<string[]> onLine)
		{
			Task.Run(() =>
			{
				try
				{
					client.Connect(host, port);
					NetworkStream stream = client.GetStream();
					Task.Run(() =>
					{
						try
						{
							StreamWriter w = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
							foreach (string line in outbox.GetConsumingEnumerable())
								w.WriteLine(line);
						}
						catch (Exception) { }
					});
					StreamReader r = new StreamReader(stream);
					string read;
					while ((read = r.ReadLine()) != null)
					{
						string[] f = read.Split(' ');
						for (int i = 0; i < f.Length; i++)
							f[i] = Uri.UnescapeDataString(f[i]);
						onLine(f);
					}
				}
				catch (Exception) { }
				Close();
				onLine(null);
			});
		}

		public void Send(params object[] fields)
		{
			string[] s = new string[fields.Length];
			for (int i = 0; i < s.Length; i++)
				s[i] = Uri.EscapeDataString(Convert.ToString(fields[i], CultureInfo.InvariantCulture));
			try { outbox.Add(string.Join(" ", s)); }
			catch (InvalidOperationException) { }
		}

		public void Close()
		{
			outbox.CompleteAdding();
			client.Close();
		}
	}
}
