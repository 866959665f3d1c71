// Stand-in for the two servers the plug-in talks to and that can't be had here: the web service at
// WebServicesProxy.Url (update check and feed directory, SOAP 1.1 with gzip bodies) and the feed
// cache relay at Settings.MY_RSSCACHE_URL. It listens on 127.0.0.1 as the HTTP proxy the plug-in
// sends its requests to, answers those two hosts itself from service-data.xml, and forwards any
// other GET as a plain proxy does. It fetches feeds directly, never through a proxy.
//   mono NI3Server.exe <port> [data file]
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using BeldeRia.NI3.Objects;

namespace NI3Server
{
	/// <summary>
	/// Each accepted connection is handled on a thread-pool thread. Handle reads the request line
	/// and headers byte by byte, answers an Expect header with 100 Continue, and reads a
	/// Content-Length or chunked body before it picks a handler by method and URL. A web service
	/// call is gunzipped and dispatched on the first element inside the SOAP Body: CheckUpdate by
	/// that name, and any other name as FindFeeds. The result is serialized into a matching
	/// Response envelope and gzipped back. Relay keeps the shared _Handed map under a lock and
	/// strips each item it has already returned for the same relay id and feed URL, so a repeat
	/// fetch carries only new items. Every reply closes the connection, and an exception is only
	/// printed, so the client may get no answer.
	/// </summary>
	public class Program
	{
		const string WebServiceUrl = "http://webservice.example/Logic.asmx";
		const string RelayHost = "my.rsscache.com";
		const string Ns = "http://belderia.com/";
		const int MaxFeedsFound = 20;

		static XmlDocument _Data = new XmlDocument();
		// Items already handed to each relay id for each feed.
		static Dictionary<string, HashSet<string>> _Handed = new Dictionary<string, HashSet<string>>();

		public static void Main(string[] args)
		{
			WebRequest.DefaultWebProxy = null;
			_Data.Load(args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "service-data.xml"));
			TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
			listener.Start();
			Console.WriteLine("NI3Server listening on 127.0.0.1:" + args[0]);
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				ThreadPool.QueueUserWorkItem(delegate { Handle(client); });
			}
		}

		static void Handle(TcpClient client)
		{
			using (client)
			{
				NetworkStream stream = client.GetStream();
				try
				{
					string[] requestLine = ReadLine(stream).Split(' ');
					Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					for (string line = ReadLine(stream); line != ""; line = ReadLine(stream))
						headers[line.Substring(0, line.IndexOf(':'))] = line.Substring(line.IndexOf(':') + 1).Trim();
					if (headers.ContainsKey("Expect"))
						Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
					byte[] body = ReadBody(stream, headers);
					Uri url = new Uri(requestLine[1]);

					if (requestLine[0] == "POST" && url.GetLeftPart(UriPartial.Path) == WebServiceUrl)
						Answer(stream, 200, "text/xml; charset=utf-8", Gzip(Encoding.UTF8.GetBytes(WebService(Gunzip(body)))));
					else if (requestLine[0] == "GET" && url.Host == RelayHost)
						Answer(stream, 200, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(Relay(url.PathAndQuery)));
					else if (requestLine[0] == "GET")
						Forward(stream, url);
					else
						Answer(stream, 405, "text/plain", Encoding.UTF8.GetBytes("Method not allowed"));
				}
				catch (Exception ex)
				{
					Console.WriteLine("NI3Server: " + ex.Message);
				}
			}
		}

		#region Web service

		static string WebService(string request)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(request);
			XmlElement call = (XmlElement)doc.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/")[0].FirstChild;
			object result;
			if (call.LocalName == "CheckUpdate")
				result = CheckUpdate(Arg(call, "product"), Arg(call, "version"));
			else
				result = FindFeeds((WebServiceFindFeedsType)Enum.Parse(typeof(WebServiceFindFeedsType), Arg(call, "type")), Arg(call, "keyword"), int.Parse(Arg(call, "lastIdFeed")));
			Console.WriteLine("NI3Server: web service " + call.LocalName);

			StringWriter writer = new StringWriter();
			using (XmlWriter xml = XmlWriter.Create(writer, new XmlWriterSettings { OmitXmlDeclaration = true }))
				new XmlSerializer(result.GetType(), new XmlRootAttribute(call.LocalName + "Result") { Namespace = Ns }).Serialize(xml, result);
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
				+ "<" + call.LocalName + "Response xmlns=\"" + Ns + "\">" + writer + "</" + call.LocalName + "Response></soap:Body></soap:Envelope>";
		}

		static string Arg(XmlElement call, string name)
		{
			XmlNode node = call.GetElementsByTagName(name, Ns)[0];
			return node == null ? "" : node.InnerText;
		}

		static ResponseCheckUpdate CheckUpdate(string product, string version)
		{
			ResponseCheckUpdate response = new ResponseCheckUpdate();
			XmlElement known = (XmlElement)_Data.SelectNodes("/service/product").Cast<XmlElement>().FirstOrDefault(p => p.GetAttribute("tag") == product);
			if (known == null)
			{
				response.ErrorCode = WebServiceErrorCode.UnknownProduct;
				return response;
			}
			response.Product = product;
			response.LatestVersion = known.GetAttribute("latestVersion");
			response.NewerVersionAvailable = string.CompareOrdinal(response.LatestVersion, version) > 0;
			response.FileDownloadUrl = known.GetAttribute("fileDownloadUrl");
			response.WebDownloadPage = known.GetAttribute("webDownloadPage");
			return response;
		}

		static ResponseFindFeeds FindFeeds(WebServiceFindFeedsType type, string keyword, int lastIdFeed)
		{
			IEnumerable<XmlElement> feeds = _Data.SelectNodes("/service/feed").Cast<XmlElement>();
			Func<XmlElement, int> id = f => int.Parse(f.GetAttribute("id"));
			switch (type)
			{
				case WebServiceFindFeedsType.MostPopular:
					feeds = feeds.OrderByDescending(f => int.Parse(f.GetAttribute("popularity")));
					break;
				case WebServiceFindFeedsType.SearchByKeyword:
					feeds = feeds.Where(f => (f.GetAttribute("title") + "\n" + f.GetAttribute("description")).IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0);
					break;
				case WebServiceFindFeedsType.LatestAddedSinceId:
					feeds = feeds.Where(f => id(f) > lastIdFeed).OrderByDescending(id);
					break;
				default:
					feeds = feeds.OrderByDescending(id);
					break;
			}
			ResponseFindFeeds response = new ResponseFindFeeds();
			response.FeedList = new FeedCollection();
			foreach (XmlElement f in feeds.Take(MaxFeedsFound))
			{
				Feed feed = new Feed(f.GetAttribute("url"));
				feed.ID = id(f);
				feed.Title = f.GetAttribute("title");
				feed.SiteUrl = f.GetAttribute("siteUrl");
				feed.Description = f.GetAttribute("description");
				response.FeedList.Add(feed);
			}
			return response;
		}

		#endregion

		#region Feed cache relay

		static string Relay(string path)
		{
			Match match = Regex.Match(path, "^/id([0-9a-fA-F]{32})/(.+)$");
			if (!match.Success)
				return ErrorFeed("RSScache Service Error");
			string feedUrl = "http://" + match.Groups[2].Value;
			Console.WriteLine("NI3Server: relay " + feedUrl);

			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			try
			{
				using (WebClient web = new WebClient())
					doc.LoadXml(web.DownloadString(feedUrl));
			}
			catch (WebException)
			{
				return ErrorFeed("Problem Accessing This Feed");
			}
			catch (XmlException)
			{
				return ErrorFeed("Feed Format Is Not Supported");
			}

			string itemTag = doc.DocumentElement.LocalName == "feed" ? "entry" : "item";
			if (doc.DocumentElement.LocalName != "rss" && doc.DocumentElement.LocalName != "feed" && doc.DocumentElement.LocalName != "RDF")
				return ErrorFeed("Feed Format Is Not Supported");

			lock (_Handed)
			{
				string key = match.Groups[1].Value.ToLower() + " " + feedUrl;
				if (!_Handed.ContainsKey(key))
					_Handed[key] = new HashSet<string>();
				foreach (XmlElement item in doc.GetElementsByTagName("*").Cast<XmlElement>().Where(e => e.LocalName == itemTag).ToList())
				{
					// An item counts as already handed only when its whole OuterXml matches, so an
					// item whose text changed in any way is passed on again.
					if (!_Handed[key].Add(item.OuterXml))
						item.ParentNode.RemoveChild(item);
				}
			}
			return doc.OuterXml;
		}

		static string ErrorFeed(string title)
		{
			return "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>" + title + "</title><item><title>" + title + "</title></item></channel></rss>";
		}

		#endregion

		#region HTTP

		static void Forward(NetworkStream stream, Uri url)
		{
			HttpWebResponse response;
			try
			{
				response = (HttpWebResponse)WebRequest.Create(url).GetResponse();
			}
			catch (WebException ex)
			{
				response = ex.Response as HttpWebResponse;
				if (response == null)
				{
					Answer(stream, 502, "text/plain", Encoding.UTF8.GetBytes(ex.Message));
					return;
				}
			}
			using (response)
			using (MemoryStream body = new MemoryStream())
			{
				response.GetResponseStream().CopyTo(body);
				Answer(stream, (int)response.StatusCode, response.ContentType, body.ToArray());
			}
		}

		static void Answer(NetworkStream stream, int status, string contentType, byte[] body)
		{
			Write(stream, "HTTP/1.1 " + status + " " + (status == 200 ? "OK" : "Error") + "\r\nContent-Type: " + contentType
				+ "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
			stream.Write(body, 0, body.Length);
		}

		static void Write(NetworkStream stream, string text)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}

		static string ReadLine(Stream stream)
		{
			StringBuilder line = new StringBuilder();
			for (int b = stream.ReadByte(); b != '\n'; b = stream.ReadByte())
			{
				if (b < 0)
					throw new IOException("Connection closed");
				if (b != '\r')
					line.Append((char)b);
			}
			return line.ToString();
		}

		static byte[] ReadBody(Stream stream, Dictionary<string, string> headers)
		{
			MemoryStream body = new MemoryStream();
			if (headers.ContainsKey("Content-Length"))
				ReadExactly(stream, body, int.Parse(headers["Content-Length"]));
			else if (headers.ContainsKey("Transfer-Encoding"))
			{
				for (int size = Convert.ToInt32(ReadLine(stream).Split(';')[0], 16); size > 0; size = Convert.ToInt32(ReadLine(stream).Split(';')[0], 16))
				{
					ReadExactly(stream, body, size);
					ReadLine(stream);
				}
				ReadLine(stream);
			}
			return body.ToArray();
		}

		static void ReadExactly(Stream stream, MemoryStream into, int count)
		{
			byte[] buffer = new byte[count];
			for (int read = 0, n; read < count; read += n)
			{
				n = stream.Read(buffer, read, count - read);
				if (n == 0)
					throw new IOException("Connection closed");
			}
			into.Write(buffer, 0, count);
		}

		static byte[] Gzip(byte[] data)
		{
			MemoryStream output = new MemoryStream();
			using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
				gzip.Write(data, 0, data.Length);
			return output.ToArray();
		}

		static string Gunzip(byte[] data)
		{
			using (StreamReader reader = new StreamReader(new GZipStream(new MemoryStream(data), CompressionMode.Decompress), Encoding.UTF8))
				return reader.ReadToEnd();
		}

		#endregion
	}
}
