/*
 * Exercises WebServicesLogic's update check and feed search against the fixture's server process,
 * reached through the proxy settings that UseAsProxy writes, and a ParserManager refresh of a feed
 * list through that same proxy. The constructor runs before each test and resets Logic, the proxy,
 * a new Guid and a 100-item news limit. Every call completes asynchronously: the helpers block on
 * a ManualResetEvent set by the completion handler, or pump the message loop until
 * ManagerCompleted fires.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using BeldeRia.NI3.Client;
using BeldeRia.NI3.Objects;
using Xunit;

namespace NI3.Tests
{
	public class WebServiceAndRelayTests : IClassFixture<TestServers>
	{
		private readonly TestServers _Servers;

		public WebServiceAndRelayTests(TestServers servers)
		{
			_Servers = servers;
			Logic.Clear();
			servers.UseAsProxy();
			Logic.Settings.Guid = Helper.GenerateUniqueGuid();
			Logic.Settings.NewsListMaxItems = 100;
		}

		/// <summary>
		/// Subscribes before calling, so a fast reply is not missed, and waits up to 20 seconds.
		/// </summary>
		private static ResponseCheckUpdate CheckUpdate(string product, string version)
		{
			ResponseCheckUpdate result = null;
			ManualResetEvent done = new ManualResetEvent(false);
			WebServicesLogic ws = new WebServicesLogic();
			// If ok is false the assertion throws before done.Set, so the wait on 417 times out
			// and fails the test.
			ws.CheckUpdateCompleted += (ok, response) => { Assert.True(ok); result = response; done.Set(); };
			ws.CheckUpdate(product, version);
			Assert.True(done.WaitOne(20000));
			return result;
		}

		[Fact]
		public void CheckUpdateOffersANewerVersionOnlyToOlderOnesAndKnowsItsProducts()
		{
			// "3.0b4" is older than the latest version, "3.0b5", so an update is offered; asking
			// with "3.0b5" itself gets none.
			ResponseCheckUpdate older = CheckUpdate("NI3PMP", "3.0b4");
			Assert.Equal(WebServiceErrorCode.NoError, older.ErrorCode);
			Assert.True(older.NewerVersionAvailable);
			Assert.Equal("3.0b5", older.LatestVersion);
			Assert.StartsWith("http://", older.WebDownloadPage);

			Assert.False(CheckUpdate("NI3PMP", "3.0b5").NewerVersionAvailable);
			Assert.Equal(WebServiceErrorCode.UnknownProduct, CheckUpdate("NoSuchProduct", "1.0").ErrorCode);
		}

		[Fact]
		public void FindFeedsByKeywordMatchesTitleOrDescriptionWhateverTheCase()
		{
			ResponseFindFeeds result = null;
			ManualResetEvent done = new ManualResetEvent(false);
			WebServicesLogic ws = new WebServicesLogic();
			ws.FindFeedsCompleted += (ok, response) => { Assert.True(ok); result = response; done.Set(); };
			// The upper-case keyword still finds a feed whose title is in mixed case.
			ws.FindFeeds(WebServiceFindFeedsType.SearchByKeyword, "PYTHON", 0);
			Assert.True(done.WaitOne(20000));

			Assert.Equal(WebServiceErrorCode.NoError, result.ErrorCode);
			Assert.Single(result.FeedList);
			Assert.Equal("Python insider", result.FeedList[0].Title);
			Assert.Equal("http://blog.python.org/feeds/posts/default", result.FeedList[0].Url);
		}

		[Fact]
		public void EachCallTellsItsHandlerOnceAndNeedsNone()
		{
			// Logging is on, so exceptions thrown by handlers show up in Logic.LogList.
			Logic.Settings.EnableLogs = true;
			// Calls with no handler subscribed must run without throwing.
			new WebServicesLogic().CheckUpdate("NI3PMP", "3.0b4");
			new WebServicesLogic().FindFeeds(WebServiceFindFeedsType.MostPopular, "", 0);
			int calls = 0;
			WebServicesLogic ws = new WebServicesLogic();
			ws.CheckUpdateCompleted += (ok, response) => { Interlocked.Increment(ref calls); throw new InvalidOperationException("handler"); };
			ws.FindFeedsCompleted += (ok, response) => { Interlocked.Increment(ref calls); throw new InvalidOperationException("handler"); };
			ws.CheckUpdate("NI3PMP", "3.0b4");
			ws.FindFeeds(WebServiceFindFeedsType.MostPopular, "", 0);

			// Waits for two log entries ending in ": handler", one per throwing handler; the count
			// of 2 then shows that neither handler ran twice.
			Assert.True(SpinWait.SpinUntil(() => Logic.LogList.AllValues.Count(l => l.Description.EndsWith(": handler")) == 2, 20000));
			Assert.Equal(2, calls);
		}

		/// <summary>
		/// {0} takes the item elements.
		/// </summary>
		private const string Rss = "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>A</title>{0}</channel></rss>";

		private static string Item(string title)
		{
			return "<item><title>" + title + "</title><link>http://a.example/" + title + "</link></item>";
		}

		/// <summary>
		/// Runs one refresh pass on a single thread with a handler on each event and returns the
		/// number of new items found.
		/// </summary>
		private int Refresh(FeedCollection feeds = null)
		{
			ParserManager manager = new ParserManager();
			bool completed = false;
			manager.MaxNumberThreads = 1;
			manager.FeedStarted += (ok, feed) => { };
			manager.FeedParsed += (ok, feed) => { };
			manager.ManagerCompleted += ok => completed = true;
			manager.AddFeedList(feeds ?? Logic.GetFeedList(NewsListView.Latest));
			manager.StartParsingFeeds();
			Assert.True(TestServers.PumpUntil(() => completed));
			return manager.TotalNewsFound;
		}

		[Fact]
		public void RefreshThroughTheRelayAddsEachItemOnceAndMarksAnUnreachableFeed()
		{
			File.WriteAllText(Path.Combine(_Servers.FeedFolder, "a.xml"), string.Format(Rss, Item("A1") + Item("A2")));
			File.WriteAllText(Path.Combine(_Servers.FeedFolder, "b.xml"),
				"<feed xmlns=\"http://www.w3.org/2005/Atom\"><title>B</title><entry><title>B1</title><link type=\"text/html\" href=\"http://b.example/1\"/></entry></feed>");
			Category category = Logic.AddCategory(new Category(0, "Plugin"), NewsListView.Latest);
			foreach (string url in new[] { _Servers.FeedUrl("a.xml"), _Servers.FeedUrl("b.xml"), "http://127.0.0.1:" + TestServers.FreePort() + "/none.xml",
				"https://127.0.0.1:" + TestServers.FreePort() + "/secure.xml", "feed://127.0.0.1/scheme.xml" })
			{
				Feed feed = new Feed(url);
				feed.Title = url;
				feed.IdCategory = category.ID;
				Logic.AddFeed(feed, NewsListView.Latest);
			}

			// The first pass finds A1, A2 and B1, so 3.
			Assert.Equal(3, Refresh());
			// Unchanged feeds add nothing, so items already held are not counted again.
			Assert.Equal(0, Refresh());
			// A3 is put first in the feed, but only it is new, so 1.
			File.WriteAllText(Path.Combine(_Servers.FeedFolder, "a.xml"), string.Format(Rss, Item("A3") + Item("A1") + Item("A2")));
			Assert.Equal(1, Refresh());

			NewsCollection news = Logic.GetNewsList(NewsListView.Latest);
			Assert.Equal(4, news.Count);
			// A3 is expected at index 3, after the items already held, not in the order the feed
			// lists them.
			Assert.Equal("A3", news[3].Title);
			Feed unreachable = Logic.GetFeedList(NewsListView.Latest)[2];
			Assert.Equal(FeedStatus.ErrorServer, unreachable.Status);
			// Index 2 is the closed-port feed.
			Assert.Equal(ParserErrorCode.ErrorDownloading, unreachable.LastErrorCode);
			Assert.Equal(FeedStatus.Idle, Logic.GetFeedList(NewsListView.Latest)[0].Status);
			Assert.Equal(FeedStatus.ErrorServer, Logic.GetFeedList(NewsListView.Latest)[3].Status);

			// A feed that left the list while it was parsed still ends the refresh.
			FeedCollection gone = new FeedCollection();
			// The listener ignores the query string, so a.xml is served, but the feed was never
			// added to Logic, so nothing is counted.
			gone.Add(new Feed(_Servers.FeedUrl("a.xml") + "?gone"));
			Assert.Equal(0, Refresh(gone));
		}
	}
}
