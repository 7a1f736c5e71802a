// Stands in for the game's feedback mail server, on 127.0.0.1: a small SMTP listener with STARTTLS
// (a self-signed certificate for 127.0.0.1, made once and trusted for the current user) and AUTH
// LOGIN/PLAIN taking any account; each message is written as a .eml file into the mail folder.
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Server
{
	sealed class MailServer : IDisposable
	{
		const string CertificateSubject = "CN=Content server stand-in";
		static readonly Lazy<X509Certificate2> Certificate = new Lazy<X509Certificate2>(TrustedCertificate);
		static int _mailCount;
		readonly TcpListener _listener;
		readonly string _folder;

		public MailServer(int port, string folder)
		{
			_folder = folder;
			_ = Certificate.Value;
			_listener = new TcpListener(IPAddress.Loopback, port);
			_listener.Start();
			_ = Task.Run(() => ContentServer.Serve(_listener.AcceptTcpClientAsync, Talk));
		}

		public void Dispose()
		{
			_listener.Stop();
		}

		void Talk(TcpClient client)
		{
			using (client)
			{
				try
				{
					Stream stream = client.GetStream();
					StreamReader reader = new StreamReader(stream);
					StreamWriter writer = Writer(stream);
					writer.Write("220 127.0.0.1 ESMTP\r\n");
					bool secure = false;
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						string[] words = line.Split(' ');
						switch (words[0].ToUpperInvariant())
						{
							case "EHLO":
							case "HELO":
								writer.Write("250-127.0.0.1\r\n" + (secure ? "" : "250-STARTTLS\r\n") + "250 AUTH LOGIN PLAIN\r\n");
								break;
							case "STARTTLS":
								writer.Write("220 Ready to start TLS\r\n");
								SslStream ssl = new SslStream(stream);
								ssl.AuthenticateAsServer(Certificate.Value);
								reader = new StreamReader(ssl);
								writer = Writer(ssl);
								secure = true;
								break;
							case "AUTH":
								bool login = words[1].Equals("LOGIN", StringComparison.OrdinalIgnoreCase);
								if (words.Length < 3)
								{
									writer.Write(login ? "334 VXNlcm5hbWU6\r\n" : "334 \r\n");
									reader.ReadLine();
								}
								if (login)
								{
									writer.Write("334 UGFzc3dvcmQ6\r\n");
									reader.ReadLine();
								}
								writer.Write("235 Authenticated\r\n");
								break;
							case "DATA":
								writer.Write("354 End with <CRLF>.<CRLF>\r\n");
								StringBuilder message = new StringBuilder();
								while ((line = reader.ReadLine()) != null && line != ".")
									message.Append(line.StartsWith(".") ? line.Substring(1) : line).Append("\r\n");
								Directory.CreateDirectory(_folder);
								File.WriteAllText(Path.Combine(_folder, DateTime.Now.ToString("yyyyMMdd-HHmmss-") + Interlocked.Increment(ref _mailCount) + ".eml"), message.ToString());
								writer.Write("250 Queued\r\n");
								break;
							case "QUIT":
								writer.Write("221 Bye\r\n");
								return;
							// Here any other command is answered 250, including one this listener
							// does not know. An SMTP server that follows RFC 5321 answers an
							// unrecognised command with 500.
							default: // MAIL, RCPT, RSET, NOOP
								writer.Write("250 OK\r\n");
								break;
						}
					}
				}
				catch (Exception)
				{
					// the client went away
				}
			}
		}

		static StreamWriter Writer(Stream stream)
		{
			return new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true };
		}

		/// <summary>The certificate kept in the user's store (made on the first start), with its
		/// public part in the user's trusted roots so that a client's default check accepts it.</summary>
		static X509Certificate2 TrustedCertificate()
		{
			X509Certificate2 certificate = null;
			using (X509Store my = new X509Store(StoreName.My, StoreLocation.CurrentUser))
			{
				my.Open(OpenFlags.ReadWrite);
				foreach (X509Certificate2 found in my.Certificates)
					if (found.Subject == CertificateSubject && found.HasPrivateKey && found.NotAfter > DateTime.Now.AddDays(1))
						certificate = found;
				if (certificate == null)
				{
					using (RSA rsa = RSA.Create(2048))
					{
						CertificateRequest request = new CertificateRequest(CertificateSubject, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
						SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
						names.AddIpAddress(IPAddress.Loopback);
						request.CertificateExtensions.Add(names.Build());
						request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
						using (X509Certificate2 made = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(5)))
							certificate = X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null, X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable);
					}
					my.Add(certificate);
				}
			}
			using (X509Store root = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
			{
				root.Open(OpenFlags.ReadWrite);
				root.Add(X509CertificateLoader.LoadCertificate(certificate.RawData));
			}
			return certificate;
		}
	}
}
