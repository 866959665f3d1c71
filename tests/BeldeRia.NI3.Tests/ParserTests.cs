/*
 * Checks that Parser turns RSS 2.0, Atom and RDF documents into a Feed with its News items, that
 * each kind of failure leaves its own LastErrorCode, and that the asynchronous BeginGetContent
 * reports back exactly once. Parse writes a body into the fixture's feed folder and fetches it
 * over HTTP from the fixture's feed listener, so every test relies on the shared TestServers
 * instance. The constructor runs before each test, clearing Logic's static state and pointing the
 * proxy settings at the fixture. Single checks for no error before it takes the item, so a failed
 * parse shows up as its error code rather than as an empty list.
 */
using System;
using System.IO;
using System.Threading;
using BeldeRia.NI3.Client;
using BeldeRia.NI3.Objects;
using Xunit;

namespace NI3.Tests
{
	/// <summary>
	/// One TestServers instance is created for the class and handed to every test's constructor, so
	/// the feed folder and ports are shared across its tests.
	/// </summary>
	public class ParserTests : IClassFixture<TestServers>
	{
		private readonly TestServers _Servers;

		public ParserTests(TestServers servers)
		{
			_Servers = servers;
			Logic.Clear();
			servers.UseAsProxy();
		}

		/// <summary>
		/// Writes the body, fetches it synchronously and returns the parser even on failure, so
		/// callers can read either Feed or LastErrorCode.
		/// </summary>
		private Parser Parse(string file, string body)
		{
			File.WriteAllText(Path.Combine(_Servers.FeedFolder, file), body);
			Parser parser = new Parser();
			parser.Url = _Servers.FeedUrl(file);
			// GetContent blocks until the document is read, which the assertions that follow rely
			// on.
			parser.GetContent();
			return parser;
		}

		private static News Single(Parser parser)
		{
			Assert.Equal(ParserErrorCode.NoError, parser.LastErrorCode);
			// Assert.Single fails unless the list holds exactly one item, and returns that item.
			return Assert.Single(parser.Feed.NewsList.AllValues);
		}

		[Fact]
		public void RssAtomAndRdfGiveTheFeedAndEachItem()
		{
			Parser rss = Parse("rss.xml", "<rss version=\"2.0\"><channel><title>R</title><link>http://r.example/</link><description>R desc</description>"
				+ "<item><title>R1</title><link>http://r.example/1</link><description>R1 body</description><pubDate>Mon, 01 Jun 2026 10:00:00 GMT</pubDate>"
				+ "<category>Topic R</category><author>ann@r.example</author></item></channel></rss>");
			News item = Single(rss);
			// Feed.Url is expected to be the address that was requested, while SiteUrl comes from
			// the channel's own link element.
			Assert.Equal(new[] { "R", "http://r.example/", "R desc", _Servers.FeedUrl("rss.xml") }, new[] { rss.Feed.Title, rss.Feed.SiteUrl, rss.Feed.Description, rss.Feed.Url });
			Assert.Equal(new[] { "R1", "http://r.example/1", "R1 body", "Topic R", "ann@r.example" }, new[] { item.Title, item.Link, item.Content, item.Topic, item.Author });
			// Both sides go through DateTime.Parse of the same text, so they match whatever local
			// time zone the machine uses.
			Assert.Equal(DateTime.Parse("Mon, 01 Jun 2026 10:00:00 GMT"), item.DatePublished);
			Assert.True(item.IsNew);

			// The feed has a self link and a text/html alternate link, and SiteUrl is expected
			// from the alternate one; in the entry, the enclosure link is expected to be passed
			// over for the alternate link.
			Parser atom = Parse("atom.xml", "<feed xmlns=\"http://www.w3.org/2005/Atom\"><title>A</title><tagline>A desc</tagline>"
				+ "<link rel=\"self\" type=\"application/atom+xml\" href=\"http://a.example/feed\"/><link rel=\"alternate\" type=\"text/html\" href=\"http://a.example/\"/>"
				+ "<entry><title>A1</title><link rel=\"enclosure\" type=\"audio/mpeg\" href=\"http://a.example/1.mp3\"/><link rel=\"alternate\" type=\"text/html\" href=\"http://a.example/1\"/>"
				+ "<content>A1 body</content><summary>A1 sum</summary><issued>2026-06-01T10:00:00Z</issued><author><name>Bob</name></author></entry></feed>");
			item = Single(atom);
			Assert.Equal(new[] { "A", "http://a.example/", "A desc" }, new[] { atom.Feed.Title, atom.Feed.SiteUrl, atom.Feed.Description });
			// Content and summary are expected in separate fields, and the author comes from the
			// nested name element.
			Assert.Equal(new[] { "A1", "http://a.example/1", "A1 body", "A1 sum", "Bob" }, new[] { item.Title, item.Link, item.Content, item.Summary, item.Author });
			Assert.Equal(DateTime.Parse("2026-06-01T10:00:00Z"), item.DatePublished);

			// Links with neither rel nor type are expected to be taken as the site and item links.
			atom = Parse("untyped.xml", "<feed xmlns=\"http://www.w3.org/2005/Atom\"><title>U</title><link href=\"http://u.example/\"/>"
				+ "<entry><title>U1</title><link href=\"http://u.example/1\"/></entry></feed>");
			Assert.Equal("http://u.example/", atom.Feed.SiteUrl);
			Assert.Equal("http://u.example/1", Single(atom).Link);

			// In RDF the items sit beside the channel rather than inside it, and the date comes
			// from the dc:date element.
			Parser rdf = Parse("rdf.xml", "<rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\" xmlns=\"http://purl.org/rss/1.0/\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\">"
				+ "<channel rdf:about=\"http://d.example/\"><title>D</title><link>http://d.example/</link><description>D desc</description></channel>"
				+ "<item rdf:about=\"http://d.example/1\"><title>D1</title><link>http://d.example/1</link><description>D1 body</description><dc:date>2026-06-01T10:00:00Z</dc:date><author>Eve</author></item></rdf:RDF>");
			item = Single(rdf);
			Assert.Equal(new[] { "D", "http://d.example/", "D desc" }, new[] { rdf.Feed.Title, rdf.Feed.SiteUrl, rdf.Feed.Description });
			Assert.Equal(new[] { "D1", "http://d.example/1", "D1 body", "Eve" }, new[] { item.Title, item.Link, item.Content, item.Author });
			Assert.Equal(DateTime.Parse("2026-06-01T10:00:00Z"), item.DatePublished);
		}

		[Fact]
		public void EachFailureGivesItsErrorCode()
		{
			// One parser is reused, so each GetContent call has to overwrite the previous
			// LastErrorCode.
			Parser parser = new Parser();
			parser.Url = "";
			parser.GetContent();
			Assert.Equal(ParserErrorCode.URLEmpty, parser.LastErrorCode);

			// FreePort returns a port that has just been released, so the connection is refused
			// and the download fails.
			parser.Url = "http://127.0.0.1:" + TestServers.FreePort() + "/gone.xml";
			parser.GetContent();
			Assert.Equal(ParserErrorCode.ErrorDownloading, parser.LastErrorCode);

			Assert.Equal(ParserErrorCode.ErrorLoadingXml, Parse("text.xml", "this is not XML").LastErrorCode);
			// Well-formed XML with an unrecognised root element is expected to give EntryUnknown,
			// not ErrorLoadingXml.
			Assert.Equal(ParserErrorCode.EntryUnknown, Parse("page.xml", "<html><body>a page</body></html>").LastErrorCode);
		}

		[Fact]
		public void BeginGetContentCallsBackOnceEvenWhenTheHandlerThrowsOrTheRequestCannotStart()
		{
			File.WriteAllText(Path.Combine(_Servers.FeedFolder, "once.xml"), "<rss version=\"2.0\"><channel><title>O</title></channel></rss>");
			Parser parser = new Parser();
			parser.Url = _Servers.FeedUrl("once.xml");
			int calls = 0;
			// The handler throws on purpose; the test checks that this exception does not lead to
			// a second callback.
			parser.GetContentCompleted += (ok, response) => { Interlocked.Increment(ref calls); throw new InvalidOperationException("handler"); };
			parser.BeginGetContent();
			// Waits up to 20 seconds for the first callback.
			Assert.True(SpinWait.SpinUntil(() => calls > 0, 20000));
			// The half-second pause gives any second callback time to arrive before the count is
			// checked.
			Thread.Sleep(500);
			Assert.Equal(1, calls);
			Assert.Equal(ParserErrorCode.NoError, parser.LastErrorCode);

			// A parser with no handler subscribed must complete without throwing.
			new Parser { Url = _Servers.FeedUrl("once.xml") }.BeginGetContent();
			parser = new Parser();
			parser.Url = "feed://o.example/rss";
			bool? success = null;
			parser.GetContentCompleted += (ok, response) => success = ok;
			parser.BeginGetContent();
			// Assert.False on a bool? fails on null, so it also proves the handler ran with false
			// before BeginGetContent returned, with no wait.
			Assert.False(success);
			Assert.Equal(ParserErrorCode.ErrorDownloading, parser.LastErrorCode);
		}
	}
}
