/*
 * Collects mail for the tests. The constructor starts listening and launches a thread that serves
 * one connection at a time. For each connection it appends every command line and DATA line to one
 * string until QUIT, then stores that string. Mails copies the list under the lock that Serve
 * uses, and Dispose stops the listener, which makes the blocking accept throw and ends Serve.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GaldaVia.DalreNo.Backup.Tests
{
	/// <summary>
	/// SMTP listener on 127.0.0.1 port 25 that keeps each mail it gets: the
	/// envelope commands and the data, as received.
	/// </summary>
	internal class SmtpListener : IDisposable
	{
		private TcpListener _listener = new TcpListener(IPAddress.Loopback, 25);
		private List<string> _mails = new List<string>();

		public SmtpListener()
		{
			_listener.Start();
			new Thread(Serve).Start();
		}

		public List<string> Mails
		{
			// Returns a copy, so callers can read it while Serve is still adding mails.
			get { lock (_mails) { return new List<string>(_mails); } }
		}

		private void Serve()
		{
			try
			{
				while (true)
				{
					using (TcpClient client = _listener.AcceptTcpClient())
					{
						StreamReader reader = new StreamReader(client.GetStream());
						StreamWriter writer = new StreamWriter(client.GetStream());
						writer.AutoFlush = true;
						writer.Write("220 test\r\n");
						string mail = "";
						string line;
						while ((line = reader.ReadLine()) != null && line != "QUIT")
						{
							mail += line + "\n";
							if (line == "DATA")
							{
								writer.Write("354 go on\r\n");
								// Lines up to the lone "." that ends DATA get no reply; the 250
								// below then answers the whole message.
								while ((line = reader.ReadLine()) != ".")
									mail += line + "\n";
							}
							writer.Write("250 ok\r\n");
						}
						writer.Write("221 bye\r\n");
						lock (_mails) { _mails.Add(mail); }
					}
				}
			}
			catch (SocketException)
			{
				// the listener was stopped
			}
		}

		public void Dispose()
		{
			_listener.Stop();
		}
	}
}
