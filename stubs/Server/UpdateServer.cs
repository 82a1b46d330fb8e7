// Stand-in for the game's resource update server: static files from a root folder over HTTP/1.1 on
// 127.0.0.1 (GET and HEAD, Content-Length, `Range: bytes=N-` answered 206, 404 for missing files).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Server
{
	public class UpdateServer
	{
		private string mRoot;
		private TcpListener mListener;
		private Thread mThread;

		/// <summary>port 0 picks a free port; Port tells which after Start.</summary>
		public UpdateServer(string root, int port)
		{
			mRoot = Path.GetFullPath(root);
			Port = port;
		}

		public int Port;
		public string Root { get { return mRoot; } }

		public void Start()
		{
			mListener = new TcpListener(IPAddress.Loopback, Port);
			mListener.Start();
			Port = ((IPEndPoint)mListener.LocalEndpoint).Port;
			mThread = new Thread(AcceptLoop);
			mThread.IsBackground = true;
			mThread.Start();
		}

		public void Stop()
		{
			if (mListener != null)
				mListener.Stop();
			mListener = null;
		}

		private void AcceptLoop()
		{
			TcpListener listener = mListener;
			while (true)
			{
				TcpClient client;
				try
				{
					client = listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}
				Thread t = new Thread(() => Serve(client));
				t.IsBackground = true;
				t.Start();
			}
		}

		/// <summary>One request per connection; the answer closes it.</summary>
		private void Serve(TcpClient client)
		{
			try
			{
				using (client)
				{
					NetworkStream net = client.GetStream();
					string head = ReadHead(net);
					if (head == null)
						return;
					string[] lines = head.Split(new string[] { "\r\n" }, StringSplitOptions.None);
					string[] request = lines[0].Split(' ');
					string method = request[0];
					string path = request.Length > 1 ? request[1] : "/";
					string range = null;
					for (int i = 1; i < lines.Length; i++)
					{
						int colon = lines[i].IndexOf(':');
						if (colon > 0 && lines[i].Substring(0, colon).Trim().Equals("Range", StringComparison.OrdinalIgnoreCase))
							range = lines[i].Substring(colon + 1).Trim();
					}
					Answer(net, method, path, range);
				}
			}
			catch (IOException)
			{
				// The client may close early (the updater aborts its length probe mid-body).
			}
			catch (SocketException)
			{
			}
		}

		private static string ReadHead(NetworkStream net)
		{
			MemoryStream buf = new MemoryStream();
			int b;
			while ((b = net.ReadByte()) != -1)
			{
				buf.WriteByte((byte)b);
				long n = buf.Length;
				if (n >= 4)
				{
					byte[] a = buf.GetBuffer();
					if (a[n - 4] == '\r' && a[n - 3] == '\n' && a[n - 2] == '\r' && a[n - 1] == '\n')
						return Encoding.ASCII.GetString(a, 0, (int)n - 4);
				}
			}
			return null;
		}

		private void Answer(NetworkStream net, string method, string path, string range)
		{
			bool head = method == "HEAD";
			if (method != "GET" && !head)
			{
				Console.WriteLine("update: " + method + " " + path + " 405");
				WriteHead(net, "405 Method Not Allowed", 0, null);
				return;
			}
			string file = MapPath(path);
			if (file == null || !File.Exists(file))
			{
				Console.WriteLine("update: " + method + " " + path + " 404");
				WriteHead(net, "404 Not Found", 0, null);
				return;
			}
			byte[] data = File.ReadAllBytes(file);
			long start = 0;
			long end = data.Length - 1;
			string status = "200 OK";
			string contentRange = null;
			if (range != null && range.StartsWith("bytes=", StringComparison.OrdinalIgnoreCase))
			{
				string[] parts = range.Substring(6).Split('-');
				start = long.Parse(parts[0]);
				if (parts.Length > 1 && parts[1].Length > 0)
					end = Math.Min(end, long.Parse(parts[1]));
				if (start >= data.Length)
				{
					Console.WriteLine("update: " + method + " " + path + " " + range + " 416");
					WriteHead(net, "416 Range Not Satisfiable", 0, "bytes */" + data.Length);
					return;
				}
				status = "206 Partial Content";
				contentRange = "bytes " + start + "-" + end + "/" + data.Length;
			}
			long count = end - start + 1;
			Console.WriteLine("update: " + method + " " + path + (range != null ? " " + range : "") + " " + status.Substring(0, 3) + " " + count + " bytes");
			WriteHead(net, status, count, contentRange);
			if (!head)
				net.Write(data, (int)start, (int)count);
			net.Flush();
		}

		/// <summary>URL path to a file under the root; null when it would leave the root.</summary>
		private string MapPath(string urlPath)
		{
			int q = urlPath.IndexOfAny(new char[] { '?', '#' });
			if (q >= 0)
				urlPath = urlPath.Substring(0, q);
			string rel = Uri.UnescapeDataString(urlPath).TrimStart('/');
			string full = Path.GetFullPath(Path.Combine(mRoot, rel));
			if (!full.StartsWith(mRoot.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.Ordinal))
				return null;
			return full;
		}

		private static void WriteHead(NetworkStream net, string status, long length, string contentRange)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("HTTP/1.1 ").Append(status).Append("\r\n");
			sb.Append("Content-Type: application/octet-stream\r\n");
			sb.Append("Content-Length: ").Append(length).Append("\r\n");
			sb.Append("Accept-Ranges: bytes\r\n");
			if (contentRange != null)
				sb.Append("Content-Range: ").Append(contentRange).Append("\r\n");
			sb.Append("Connection: close\r\n\r\n");
			byte[] b = Encoding.ASCII.GetBytes(sb.ToString());
			net.Write(b, 0, b.Length);
		}
	}
}
