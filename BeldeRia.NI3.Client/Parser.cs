using System;
using System.Xml;
using System.Net;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using BeldeRia.NI3.Objects;

namespace BeldeRia.NI3.Client
{
	/// <summary>
	/// Response to the GetContentCompleted event.
	/// </summary>
	[Serializable()]
	public class ResponseParserGetContent
	{
		/// <summary>
		/// Parser object.
		/// </summary>
		public Parser Parser;
	}

	/// <summary>
	/// Web feed parser for parsing RSS/RDF and Atom XML files.
	/// </summary>
	public class Parser 
	{
		// variables //

		private string _Url;
		private ParserErrorCode _LastErrorCode;
		private string _LastErrorMessage;
		private Feed _Feed;
		private HttpWebRequest _WebRequest;
		/// <summary>
		/// These fields are cleared by Reset at the start of each fetch, so one Parser holds the
		/// result of at most one fetch at a time.
		/// </summary>
		private XmlDocument _XmlDocument = null;

		// object handling //

		/// <summary>
		/// Constructs a Parser object.
		/// </summary>
		public Parser()
		{
			_WebRequest = null;
			Reset();
		}

		// properties //

		/// <summary>
		/// Gets/sets the URL of the feed.
		/// </summary>
		public string Url
		{
			get { return _Url; }
			set { _Url = value; }
		}

		/// <summary>
		/// Returns the code of the last error.
		/// </summary>
		public ParserErrorCode LastErrorCode
		{
			get { return _LastErrorCode; }
		}

		/// <summary>
		/// Returns the message of the last error.
		/// </summary>
		public string LastErrorMessage
		{
			get { return _LastErrorMessage; }
		}

		/// <summary>
		/// Returns a Feed structure for the parsed feed.
		/// </summary>
		public Feed Feed
		{
			get { return _Feed; }
		}

		// events //

		/// <summary>
		/// Fires when the BeginGetContent method has completed.
		/// </summary>
		public event GetContentEventHandler GetContentCompleted;

		// functions //

		/// <summary>
		/// Downloads and retrieves the feed specified with ParserURL.
		/// </summary>
		public void GetContent()
		{
			HttpWebRequest request = null;
			WebResponse response = null;
			Stream stream = null;

			try
			{
				// reset stuff
				Reset();

				// verify url
				if (Url == "")
				{
					// Only the empty string is rejected here. A null Url fails in
					// WebRequest.Create and is reported as ErrorDownloading.
					_LastErrorCode = ParserErrorCode.URLEmpty;
					_LastErrorMessage = "URL is empty";
					return;
				}

				request = (HttpWebRequest)WebRequest.Create(Url);
                request.UserAgent = "News Interceptor/" + Logic.Settings.APP_VERSION + " (http://www.feedclient.example)";

                // web proxy
                if (Client.Logic.Settings.UseProxy)
                    request.Proxy = Helper.GetProxyObject();

				// response
				response = request.GetResponse();
				stream = response.GetResponseStream();

				// LoadContent closes the stream itself. The response is closed in finally.
				LoadContent(stream);
			}
			catch (Exception e)
			{
				// save error code
				_LastErrorCode = ParserErrorCode.ErrorDownloading;
				_LastErrorMessage = e.Message;
			}
			finally
			{
				if (response != null)
					response.Close();
			}
		}

		/// <summary>
		/// Asynchronously downloads and retrieves the feed specified with ParserURL.
		/// </summary>
		public void BeginGetContent()
		{
			try
			{
				// reset stuff
				Reset();

				// verify url
				if (Url == "")
				{
					_LastErrorCode = ParserErrorCode.URLEmpty;
					_LastErrorMessage = "URL is empty";
					// In this path GetContentCompleted is not raised.
					return;
				}

				_WebRequest = (HttpWebRequest)WebRequest.Create(Url);
				_WebRequest.UserAgent = "News Interceptor/" + Logic.Settings.APP_VERSION + " (http://www.feedclient.example)";
                
                // web proxy
				if (Client.Logic.Settings.UseProxy)
                    _WebRequest.Proxy = Client.Helper.GetProxyObject();

				// response
				_WebRequest.BeginGetResponse(new AsyncCallback(GetContentCallback), null);
			}
			catch (Exception e)
			{
				// save error code
				_LastErrorCode = ParserErrorCode.ErrorDownloading;
				_LastErrorMessage = e.Message;

				// fire callback, since a request that cannot be started never calls back
				ResponseParserGetContent response = new ResponseParserGetContent();
				response.Parser = this;
				if (GetContentCompleted != null)
					GetContentCompleted(false, response);
			}
		}

		/// <summary>
		/// Callback for the GetContent function of the parser.
		/// </summary>
		/// <param name="res">Response performed by the BeginGetResponse function.</param>
		private void GetContentCallback(IAsyncResult res)
		{
			ResponseParserGetContent response = new ResponseParserGetContent();
			WebResponse webResponse = null;
			Stream stream = null;
			bool notified = false;
			
			try
			{
				// save call
				response.Parser = this;

				// response
				webResponse = _WebRequest.EndGetResponse(res);
				stream = webResponse.GetResponseStream();

				// LoadContent records its own errors without throwing, so success=true here only
				// means the download worked. Callers must also check LastErrorCode.
				LoadContent(stream);

				// fire callback
				notified = true;
				if (GetContentCompleted != null)
					GetContentCompleted(true, response);
			}
			catch (Exception e)
			{
				// a handler's own exception is no download error, and it has had its callback
				if (notified)
					return;

				// save error code
				_LastErrorCode = ParserErrorCode.ErrorDownloading;
				_LastErrorMessage = e.Message;

				// fire callback
				if (GetContentCompleted != null)
					GetContentCompleted(false, response);
			}
			finally
			{
				if (webResponse != null)
					webResponse.Close();
			}
		}

		/// <summary>
		/// Loads XML content into the parser to retrieve the feed info.
		/// </summary>
		/// <param name="stream">A stream containing the XML content.</param>
		private void LoadContent(Stream stream)
		{
			try
			{
				// create document
				_XmlDocument = new XmlDocument();
				// With no resolver, external DTDs and entities are not fetched while the document
				// loads.
				_XmlDocument.XmlResolver = null;

				// load document
				_XmlDocument.Load(stream);

				// parse
				_Feed = new Feed();
				// LoadFeedInfo calls Reset on a root-node failure, which sets _Feed back to null.
				// Feed may be null when LastErrorCode is EntryUnknown.
				if (!LoadFeedInfo())
				{
					_LastErrorCode = ParserErrorCode.EntryUnknown;
					_LastErrorMessage = "Unsupported XML format";
				}
				else
				{
					_Feed.Status = FeedStatus.Idle;
				}
			}
			catch (Exception e)
			{
				// save error code
				_LastErrorCode = ParserErrorCode.ErrorLoadingXml;
				_LastErrorMessage = e.Message;
			}
			finally
			{
				if (stream != null)
					stream.Close();
			}
		}

		/// <summary>
		/// Reset all variables to original values.
		/// </summary>
		private void Reset()
		{
			_XmlDocument = null;
			_Feed = null;
			_LastErrorCode = ParserErrorCode.NoError;
			_LastErrorMessage = "";
		}

		/// <summary>
		/// Loads information about the loaded feed.
		/// </summary>
		private bool LoadFeedInfo()
		{
			XmlNode node;

			try
			{
				// rss/rdf ?
				node = _XmlDocument.GetElementsByTagName("rss").Item(0);
				if (node != null)
				{
					_Feed.FeedFormat = "rss";

					if (!LoadRootNode(node, "item"))
					{
						Reset();
						return false;
					}
					
					return true;
				}

				node = _XmlDocument.GetElementsByTagName("feed").Item(0);
				if (node != null)
				{
					_Feed.FeedFormat = "atom";

					if (!LoadRootNode(node, "entry"))
					{
						Reset();
						return false;
					}

					return true;
				}

				// This matches the qualified name literally, so it depends on the document using
				// the "rdf" prefix.
				node = _XmlDocument.GetElementsByTagName("rdf:RDF").Item(0);
				if (node != null)
				{
					_Feed.FeedFormat = "rdf:RDF";

					if (!LoadRootNode(node, "item"))
					{
						Reset();
						return false;
					}

					return true;
				}

				// unsupported xml
				return false;
			}
			catch
			{
				return false;
			}
		}

        /// <summary>
        /// Loads an XML root node (like rss, feed, rdf:RDF).
        /// </summary>
        /// <param name="root">The root node of the XML document.</param>
        /// <param name="itemTag">The item child node tag to find inside the specified root node.</param>
		private bool LoadRootNode(XmlNode root, string itemTag)
		{
			XmlNodeList nodeList;
			
			try
			{
				// check version (atom doesnt have a version attribute)
				if (root.Attributes.GetNamedItem("version") != null)
				{
					_Feed.FeedVersion = root.Attributes.GetNamedItem("version").Value;
					if (_Feed.FeedVersion == "")
						return false;
				}

				// feed
				RetrieveFeedFromXml(root);
				_Feed.Url = Url;

				// news list
				nodeList = _XmlDocument.GetElementsByTagName(itemTag);
				for (int i=0; i<nodeList.Count; i++)
				{
					RetrieveNewsFromXml(nodeList.Item(i));
				}
			}
			catch
			{
				return false;
			}

			return true;
		}

        /// <summary>
        /// Retrieves feed information from an XML node.
        /// </summary>
        /// <param name="root">XML node.</param>
		private bool RetrieveFeedFromXml(XmlNode root)
		{
			string[] toFind = null;
			XmlNode node;
			XmlDocument document = new XmlDocument();
			int index = 0;

			try
			{
				// The node is copied into its own document so that tag searches are limited to
				// this subtree.
				document.LoadXml(root.OuterXml);

                //get info
                switch (_Feed.FeedFormat)
                {
                    case "rss":
                        toFind = new string[] { "title", "description", "language", "webMaster", "link" };
                        break;
                    case "atom":
                        toFind = new string[] { "title", "tagline", "xml:lang", "atom:email", "link" };
                        break;
                    case "rdf:RDF":
                        toFind = new string[] { "title", "description", "dc:language", "dc:creator", "link" };
                        break;
                }

				// feed title
				node = document.GetElementsByTagName(toFind[0]).Item(0);
				if (node != null)
					_Feed.Title = node.InnerText;

				// feed description
				node = document.GetElementsByTagName(toFind[1]).Item(0);
				if (node != null)
					_Feed.Description = node.InnerText;

				// feed language
				node = document.GetElementsByTagName(toFind[2]).Item(0);
				if (node != null)
					_Feed.Language = node.InnerText;

				// feed email
				node = document.GetElementsByTagName(toFind[3]).Item(0);
				if (node != null)
					_Feed.Email = node.InnerText;

				// feed siteurl
				node = document.GetElementsByTagName(toFind[4]).Item(0);
                if (node != null)
                {
                    if (_Feed.FeedFormat == "atom")
                    {
                        // atom has multiple links (alternate, enclosure), find the alternate
                        index = 1;
                        // Links are walked in document order until the first "text/html" one or the
                        // first one without a "type" attribute.
                        while (node != null && node.Attributes.GetNamedItem("type") != null && node.Attributes.GetNamedItem("type").Value != "text/html")
                            node = document.GetElementsByTagName(toFind[4]).Item(index++);
                        if (node != null)
                            _Feed.SiteUrl = node.Attributes.GetNamedItem("href").Value;
                    }
                    else
                    {
                        _Feed.SiteUrl = node.InnerText;
                    }
                }
			}
			catch
			{
				return false;
			}

			return true;
		}

        /// <summary>
        /// Retrieves news/item information from an XML node.
        /// </summary>
        /// <param name="root">XML node.</param>
		private bool RetrieveNewsFromXml(XmlNode root)
		{
			News news = new News();
			string[] toFind = null;
			XmlDocument document = new XmlDocument();
			XmlNode node;
			int index = 0;

			try
			{
				// Tag searches run on a copy of this item, so same-named tags elsewhere in the
				// feed are not matched.
				document.LoadXml(root.OuterXml);

                //get info
                switch (_Feed.FeedFormat)
                {
                    case "rss":
                        toFind = new string[] { "title", "link", "description", "content:encoded", "pubDate", "category", "author" };
                        break;
                    case "atom":
                        // An empty tag name marks a field this format does not supply, and that
                        // field is skipped below.
                        toFind = new string[] { "title", "link", "content", "summary", "issued", "", "name" };
                        break;
                    case "rdf:RDF":
                        toFind = new string[] { "title", "link", "description", "", "dc:date", "", "author" };
                        break;
                }

				// title
				node = document.GetElementsByTagName(toFind[0]).Item(0);
				if (node != null)
					news.Title = node.InnerText;

				// link
				node = document.GetElementsByTagName(toFind[1]).Item(0);
                if (node != null)
                {
                    if (_Feed.FeedFormat == "atom")
                    {
                        // atom has multiple links (alternate, enclosure), find the alternate
                        index = 1;
                        // The same "type" attribute rule applies as for the feed link.
                        while (node != null && node.Attributes.GetNamedItem("type") != null && node.Attributes.GetNamedItem("type").Value != "text/html")
                            node = document.GetElementsByTagName(toFind[1]).Item(index++);
                        if (node != null)
                            news.Link = node.Attributes.GetNamedItem("href").Value;
                    }
                    else
                    {
                        news.Link = node.InnerText;
                    }
                }

				// description
				node = document.GetElementsByTagName(toFind[2]).Item(0);
				if (node != null)
					news.Content = node.InnerText;

				// summary
				if (toFind[3] != "")
				{
					node = document.GetElementsByTagName(toFind[3]).Item(0);
					if (node != null)
						news.Summary = node.InnerText;
				}

				// publish date
				if (toFind[4] != "")
				{
					node = document.GetElementsByTagName(toFind[4]).Item(0);
					if (node != null)
					{
						try
						{
							news.DatePublished = DateTime.Parse(node.InnerText);
						}
						catch { }
					}
				}

				// category
				if (toFind[5] != "")
				{
					node = document.GetElementsByTagName(toFind[5]).Item(0);
					if (node != null)
						news.Topic = node.InnerText;
				}

				// author
				if (toFind[6] != "")
				{
					node = document.GetElementsByTagName(toFind[6]).Item(0);
					if (node != null)
						news.Author = node.InnerText;
				}

				news.DateReceived = DateTime.Now;
				news.IsNew = true;
				// ID is the position in this parse's list, so it is unique only within one Feed.
				news.ID = _Feed.NewsList.Count;
				
				_Feed.NewsList.Add(news);
			}
			catch
			{
				return false;
			}

			return true;
		}
	}
}
