// Stands in for the game's content server, on 127.0.0.1: "?ac=NAME" answers data/NAME.json (the
// server's envelope), /files/NAME serves the pictures and the update package from data/files (with
// Range, for resumed downloads), "?ac=getcakecode" hands out promotion codes; the feedback mail goes
// to MailServer. It runs as a console program and, through Start, inside the tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Server
{
	public sealed class ContentServer : IDisposable
	{
		static readonly string DataFolder = Path.Combine(AppContext.BaseDirectory, "data");
		/// <summary>Salt of the promotion-code token, the one the game adds.</summary>
		const string TokenSalt = "abc-letters-zcode-2017";
		readonly HttpListener _http = new HttpListener();
		readonly MailServer _mail;
		readonly string _host;
		readonly Dictionary<string, string> _codes = new Dictionary<string, string>();

		ContentServer(int httpPort, int smtpPort, string mailFolder)
		{
			_host = "127.0.0.1:" + httpPort;
			_http.Prefixes.Add("http://" + _host + "/");
			_http.Start();
			_mail = new MailServer(smtpPort, mailFolder);
			_ = Task.Run(() => Serve(_http.GetContextAsync, Answer));
		}

		/// <summary>Listens on 127.0.0.1 (HTTP and SMTP) until disposed.</summary>
		public static IDisposable Start(int httpPort, int smtpPort, string mailFolder)
		{
			return new ContentServer(httpPort, smtpPort, mailFolder);
		}

		public void Dispose()
		{
			_http.Close();
			_mail.Dispose();
		}

		/// <summary>Arguments: HTTP port, SMTP port, mail folder; the ports default to Config.txt's.</summary>
		public static void Main(string[] args)
		{
			int httpPort = 18090, smtpPort = 18025;
			string config = Path.Combine(AppContext.BaseDirectory, "Config.txt");
			if (File.Exists(config))
			{
				using (JsonDocument json = JsonDocument.Parse(File.ReadAllText(config)))
				{
					httpPort = new Uri(json.RootElement.GetProperty("HttpURLHead").GetString()).Port;
					smtpPort = int.Parse(json.RootElement.GetProperty("MailPort").ToString());
				}
			}
			if (args.Length > 0)
				httpPort = int.Parse(args[0]);
			if (args.Length > 1)
				smtpPort = int.Parse(args[1]);
			string mailFolder = Path.GetFullPath(args.Length > 2 ? args[2] : "mail");
			using (Start(httpPort, smtpPort, mailFolder))
			{
				Console.WriteLine("content server on http://127.0.0.1:" + httpPort + "/, feedback mail on 127.0.0.1:" + smtpPort + " into " + mailFolder);
				Thread.Sleep(Timeout.Infinite);
			}
		}

		/// <summary>Hands each accepted request or connection to handle on a worker until the listener closes.</summary>
		internal static async Task Serve<T>(Func<Task<T>> accept, Action<T> handle)
		{
			while (true)
			{
				T next;
				try
				{
					next = await accept();
				}
				catch (Exception)
				{
					return; // closed
				}
				_ = Task.Run(() => handle(next));
			}
		}

		void Answer(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			try
			{
				string ac = request.QueryString["ac"];
				string file = ac == null ? null : Path.Combine(DataFolder, Path.GetFileName(ac) + ".json");
				if (request.Url.AbsolutePath.StartsWith("/files/"))
					SendFile(request, response, Path.Combine(DataFolder, "files", Path.GetFileName(request.Url.AbsolutePath)));
				else if (ac == "getcakecode")
					SendText(response, 200, PromotionCode(request.QueryString["device_id"], request.QueryString["timestamp"], request.QueryString["token"]));
				else if (file != null && File.Exists(file))
					SendText(response, 200, File.ReadAllText(file).Replace("{host}", _host));
				else
					SendText(response, 404, "{\"code\":\"404\"}");
				response.Close();
			}
			catch (Exception)
			{
				response.Abort(); // the client went away
			}
		}

		/// <summary>The token is MD5(device id + time stamp + salt); one code per device: 200 the first
		/// time, 4002 with the same code after, 104 for a bad token.</summary>
		string PromotionCode(string deviceId, string timeStamp, string token)
		{
			string expected = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(deviceId + timeStamp + TokenSalt)));
			if (string.IsNullOrEmpty(deviceId) || !expected.Equals(token, StringComparison.OrdinalIgnoreCase))
				return "{\"result\":\"104\"}";
			string result = "4002", code;
			lock (_codes)
			{
				if (!_codes.TryGetValue(deviceId, out code))
				{
					result = "200";
					code = RandomNumberGenerator.GetString("ABCDEFGHJKLMNPQRSTUVWXYZ23456789", 8);
					_codes[deviceId] = code;
				}
			}
			return "{\"result\":\"" + result + "\",\"code\":\"" + code + "\"}";
		}

		static void SendText(HttpListenerResponse response, int status, string text)
		{
			byte[] body = Encoding.UTF8.GetBytes(text);
			response.StatusCode = status;
			response.ContentType = "application/json; charset=utf-8";
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
		}

		/// <summary>"Range: bytes=N-" answers 206 with the rest from N (416 when N is the end or past it).</summary>
		static void SendFile(HttpListenerRequest request, HttpListenerResponse response, string path)
		{
			if (!File.Exists(path))
			{
				response.StatusCode = 404;
				return;
			}
			using (FileStream file = File.OpenRead(path))
			{
				long from = 0, length = file.Length;
				string range = request.Headers["Range"];
				response.AddHeader("Accept-Ranges", "bytes");
				if (range != null && range.StartsWith("bytes="))
				{
					from = long.Parse(range.Substring(6).Split('-')[0]);
					if (from >= length)
					{
						response.StatusCode = 416;
						response.AddHeader("Content-Range", "bytes */" + length);
						return;
					}
					response.StatusCode = 206;
					response.AddHeader("Content-Range", "bytes " + from + "-" + (length - 1) + "/" + length);
				}
				response.ContentType = path.EndsWith(".png") ? "image/png" : "application/vnd.android.package-archive";
				response.ContentLength64 = length - from;
				file.Position = from;
				file.CopyTo(response.OutputStream);
			}
		}
	}
}
