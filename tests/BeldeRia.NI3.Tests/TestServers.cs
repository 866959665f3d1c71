using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BeldeRia.NI3.Client;

namespace NI3.Tests
{
	/// <summary>
	/// Starts stubs/NI3Server (the web service and relay stand-in) on a free local port, and a
	/// folder of feed files served over HTTP on another.
	/// </summary>
	public sealed class TestServers : IDisposable
	{
		public readonly int ProxyPort = FreePort();
		public readonly int FeedPort = FreePort();
		public readonly string FeedFolder = Path.Combine(Path.GetTempPath(), "ni3-feeds-" + Guid.NewGuid().ToString("N"));
		private readonly Process _Server;
		private readonly HttpListener _Feeds = new HttpListener();
		private readonly IWebProxy _DefaultProxy = WebRequest.DefaultWebProxy;

		public TestServers()
		{
			Directory.CreateDirectory(FeedFolder);
			_Feeds.Prefixes.Add("http://127.0.0.1:" + FeedPort + "/");
			_Feeds.Start();
			new Thread(ServeFeeds) { IsBackground = true }.Start();

			_Server = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NI3Server.exe") + "\" " + ProxyPort)
				{ UseShellExecute = false, RedirectStandardOutput = true });
			_Server.StandardOutput.ReadLine();
			new Thread(() => _Server.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
		}

		/// <summary>
		/// Points the plug-in's own proxy setting at the stand-in.
		/// </summary>
		public void UseAsProxy()
		{
			Logic.Settings.UseProxy = true;
			Logic.Settings.ProxyAddress = "127.0.0.1";
			Logic.Settings.ProxyPort = ProxyPort.ToString();
		}

		public string FeedUrl(string file)
		{
			return "http://127.0.0.1:" + FeedPort + "/" + file;
		}

		private void ServeFeeds()
		{
			while (_Feeds.IsListening)
			{
				HttpListenerContext context;
				try { context = _Feeds.GetContext(); }
				catch (Exception) { return; }
				string file = Path.Combine(FeedFolder, context.Request.Url.AbsolutePath.TrimStart('/'));
				if (File.Exists(file))
				{
					byte[] body = File.ReadAllBytes(file);
					context.Response.ContentType = "text/xml";
					context.Response.OutputStream.Write(body, 0, body.Length);
				}
				else
					context.Response.StatusCode = 404;
				context.Response.Close();
			}
		}

		public static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>
		/// Runs the WinForms message loop of this thread until the condition holds.
		/// </summary>
		public static bool PumpUntil(Func<bool> condition, int seconds = 30)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!condition() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return condition();
		}

		/// <summary>
		/// Reads a private field of a window or of the plug-in.
		/// </summary>
		public static T Field<T>(object target, string name)
		{
			return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}

		/// <summary>
		/// Runs a window's event handler, as a click on that control does.
		/// </summary>
		public static void Click(object target, string handler)
		{
			target.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { null, EventArgs.Empty });
		}

		public void Dispose()
		{
			WebRequest.DefaultWebProxy = _DefaultProxy;
			_Feeds.Close();
			if (!_Server.HasExited)
				_Server.Kill();
			Directory.Delete(FeedFolder, true);
		}
	}
}
