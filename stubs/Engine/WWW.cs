// Stand-in for the engine's WWW (UnityEngine): loads a URL; a coroutine yields it until it is done.
// Forms the client builds:
//   file://<path>                   reads the file (done at once);
//   jar:file://<apk>!/<entry>        reads <entry> from the APK zip at <apk> (Application.dataPath; done at once);
//   http://... or https://...        GET on a background thread (done when the answer is in).
// Extra slashes after "file:" ("file:///" + "/abs/path") are folded into one leading '/'.
// error is null on success, else a message (missing file or entry, HTTP status >= 400, network failure).
// Each completed load logs one line: "WWW: <url> ok" or "WWW: <url> error: <message>".
// assetBundle reads the bytes in the stand-in bundle format (see AssetBundle.cs), once.
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		// Straight to the address (no proxy from the environment).
		private static readonly HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false });

		private readonly string requestUrl;
		private byte[] data;
		private string failure;
		private volatile bool done;
		private AssetBundle bundle;
		private bool bundleRead;

		public WWW(string url)
		{
			requestUrl = url;
			try
			{
				if (url == null)
				{
					Finish(null, "URL is null");
				}
				else if (url.StartsWith("jar:file:", StringComparison.OrdinalIgnoreCase))
				{
					ReadFromApk(url.Substring("jar:file:".Length));
				}
				else if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
				{
					string path = LocalPath(url.Substring("file:".Length));
					if (File.Exists(path))
					{
						Finish(File.ReadAllBytes(path), null);
					}
					else
					{
						Finish(null, "Couldn't open file " + path);
					}
				}
				else if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				{
					Task.Run(() => Download(url));
				}
				else
				{
					Finish(null, "Unsupported URL " + url);
				}
			}
			catch (Exception e)
			{
				Finish(null, e.Message);
			}
		}

		public override bool keepWaiting { get { return !done; } }

		public string error { get { return done ? failure : null; } }

		public string text
		{
			get
			{
				byte[] b = done ? data : null;
				if (b == null)
				{
					return "";
				}
				int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, start, b.Length - start);
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (!done || failure != null || data == null)
				{
					return null;
				}
				if (!bundleRead)
				{
					bundleRead = true;
					bundle = AssetBundle.CreateFromMemoryImmediate(data);
				}
				return bundle;
			}
		}

		private void Finish(byte[] result, string message)
		{
			data = result;
			failure = message;
			Debug.Log("WWW: " + requestUrl + (message == null ? " ok" : " error: " + message));
			done = true;
		}

		// "////data/x.apk" -> "/data/x.apk"; "///C:/x" -> "C:/x".
		private static string LocalPath(string rest)
		{
			string trimmed = rest.TrimStart('/');
			if (trimmed.Length >= 2 && trimmed[1] == ':')
			{
				return trimmed;
			}
			return "/" + trimmed;
		}

		private void ReadFromApk(string rest)
		{
			int bang = rest.IndexOf("!/", StringComparison.Ordinal);
			if (bang < 0)
			{
				Finish(null, "No '!/' in jar URL " + requestUrl);
				return;
			}
			string apk = LocalPath(rest.Substring(0, bang));
			string entryName = rest.Substring(bang + 2).TrimStart('/');
			if (!File.Exists(apk))
			{
				Finish(null, "Couldn't open file " + apk);
				return;
			}
			using (ZipArchive zip = ZipFile.OpenRead(apk))
			{
				ZipArchiveEntry entry = zip.GetEntry(entryName);
				if (entry == null)
				{
					Finish(null, "Couldn't open file " + entryName + " in " + apk);
					return;
				}
				using (Stream s = entry.Open())
				using (MemoryStream m = new MemoryStream())
				{
					s.CopyTo(m);
					Finish(m.ToArray(), null);
				}
			}
		}

		private void Download(string address)
		{
			try
			{
				using (HttpResponseMessage response = http.GetAsync(address).GetAwaiter().GetResult())
				{
					byte[] body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					int status = (int)response.StatusCode;
					Finish(body, status >= 400 ? status + " " + response.ReasonPhrase : null);
				}
			}
			catch (Exception e)
			{
				Finish(null, e.InnerException != null ? e.InnerException.Message : e.Message);
			}
		}
	}
}
