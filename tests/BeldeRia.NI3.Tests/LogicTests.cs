/*
 * Xunit checks of Logic and UILogic, whose lists and settings are static and shared. The
 * constructor clears Logic, gives it a fresh Guid and makes a new temp folder, so each test starts
 * empty. Helpers build categories, feeds and news through Logic's Add methods on the Latest view.
 * The tests drive .nix and .opml export and import, the HTML news page, logging, case-insensitive
 * lookup, cascading deletes, list trimming, feed moves, settings kept in the registry and the
 * language fallback. The settings test replaces UILogic.Settings at its end, and the log test
 * deletes its debug file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BeldeRia.NI3.Client;
using BeldeRia.NI3.Objects;
using BeldeRia.NI3.Plugin;
using Microsoft.Win32;
using Xunit;

namespace NI3.Tests
{
	public class LogicTests
	{
		private const NewsListView Latest = NewsListView.Latest;
		/// <summary>
		/// Xunit builds a new class instance for each test, so each test gets its own folder under
		/// the temp path.
		/// </summary>
		private readonly string _Folder = Path.Combine(Path.GetTempPath(), "ni3-logic-" + Guid.NewGuid().ToString("N"));

		public LogicTests()
		{
			Logic.Clear();
			Logic.Settings.Guid = Helper.GenerateUniqueGuid();
			Directory.CreateDirectory(_Folder);
		}

		/// <summary>
		/// Cat passes ID 0 and uses the category Logic returns, which for a name already present is
		/// the existing one.
		/// </summary>
		private static Category Cat(string name)
		{
			return Logic.AddCategory(new Category(0, name), Latest);
		}

		private static Feed AddFeed(string url, Category category)
		{
			Feed feed = new Feed(url);
			feed.Title = "Feed " + url;
			feed.SiteUrl = url + "/site";
			feed.IdCategory = category.ID;
			return Logic.AddFeed(feed, Latest);
		}

		/// <summary>
		/// The fixed dates carry seconds, so the .nix round trip can check that both dates survive
		/// to the second.
		/// </summary>
		private static News AddNews(Feed feed, string title, string content = "", string summary = "")
		{
			News news = new News();
			news.Title = title;
			news.Link = "http://n.example/" + title;
			news.Content = content;
			news.Summary = summary;
			news.DatePublished = new DateTime(2026, 6, 1, 10, 0, 0);
			news.DateReceived = new DateTime(2026, 6, 2, 11, 30, 15);
			news.IdFeed = feed.ID;
			return Logic.AddNews(news, Latest);
		}

		private static string[] Titles(NewsCollection news)
		{
			return news.AllValues.Select(n => n.Title).ToArray();
		}

		[Fact]
		public void NixExportAndImportKeepCategoriesFeedsAndNews()
		{
			Category tech = Cat("Tech");
			Cat("Empty");
			Feed feed = AddFeed("http://t.example/rss", tech);
			// IsNew is set on the object AddNews returned, after adding, so the later IsNew check
			// relies on that being the object Logic keeps.
			AddNews(feed, "kept", "body", "sum").IsNew = true;
			string file = Path.Combine(_Folder, "export.nix");
			Assert.True(Logic.ExportFile(file));

			// Clearing between export and import proves that everything asserted below came from
			// the file.
			Logic.Clear();
			Assert.True(Logic.ImportFile(file));
			// Empty has no feeds yet must still be written and read back, in its original order
			// after Tech.
			Assert.Equal(new[] { "Tech", "Empty" }, Logic.GetCategoryList(Latest).AllValues.Select(c => c.Name));
			Feed imported = Assert.Single(Logic.GetFeedList(Latest).AllValues);
			Assert.Equal(new[] { "Feed http://t.example/rss", "http://t.example/rss", "http://t.example/rss/site", "Tech" },
				new[] { imported.Title, imported.Url, imported.SiteUrl, Logic.GetCategory(imported.IdCategory, Latest).Name });
			News news = Assert.Single(Logic.GetNewsList(Latest).AllValues);
			Assert.Equal(new[] { "kept", "http://n.example/kept", "body", "sum" }, new[] { news.Title, news.Link, news.Content, news.Summary });
			Assert.Equal(new DateTime(2026, 6, 1, 10, 0, 0), news.DatePublished);
			Assert.Equal(new DateTime(2026, 6, 2, 11, 30, 15), news.DateReceived);
			Assert.True(news.IsNew);
			Assert.Equal(imported.ID, news.IdFeed);
		}

		[Fact]
		public void OpmlExportGoesThroughTheRelayItsImportTakesItOffAndOtherFilesAreRefused()
		{
			AddFeed("http://o.example/rss", Cat("Blogs"));
			string file = Path.Combine(_Folder, "export.opml");
			Assert.True(Logic.ExportFile(file));
			Assert.Contains("xmlUrl=\"http://my.rsscache.com/id" + Logic.Settings.Guid + "/o.example/rss\"", File.ReadAllText(file));

			Logic.Clear();
			// Import takes the relay prefix off again, so the stored Url is the plain one and the
			// category comes back by name.
			Assert.True(Logic.ImportFile(file));
			Feed feed = Assert.Single(Logic.GetFeedList(Latest).AllValues);
			Assert.Equal("http://o.example/rss", feed.Url);
			Assert.Equal("Blogs", Logic.GetCategory(feed.IdCategory, Latest).Name);

			string loose = Path.Combine(_Folder, "loose.opml");
			// This outline sits directly under body with no enclosing category outline, and its
			// feed is filed under a category named _Import.
			File.WriteAllText(loose, "<opml><body><outline title=\"Loose\" xmlUrl=\"http://l.example/rss\" /></body></opml>");
			Assert.True(Logic.ImportFile(loose));
			Assert.Equal("_Import", Logic.GetCategory(Logic.GetFeed("http://l.example/rss", Latest).IdCategory, Latest).Name);

			// loose.txt is never written, so this import fails on its extension or on the missing
			// file, while the .txt export both returns false and creates nothing.
			Assert.False(Logic.ImportFile(Path.Combine(_Folder, "loose.txt")));
			Assert.False(Logic.ExportFile(Path.Combine(_Folder, "export.txt")));
			Assert.False(File.Exists(Path.Combine(_Folder, "export.txt")));
		}

		[Fact]
		public void NewsPageListsNewestFirstWithTheSummaryWhereTheContentIsEmpty()
		{
			Feed feed = AddFeed("http://p.example/rss", Cat("Plugin"));
			AddNews(feed, "Older", "older body");
			// Content that is a single space counts as empty, so the page must show the summary in
			// its place.
			AddNews(feed, "Newer", " ", "newer summary");
			string page = Path.Combine(_Folder, "news.html");
			// The stylesheet is read from an xsl folder next to the test binaries.
			Assert.True(Logic.SaveAllNewsToHtml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "xsl", "rss2_en.xsl"), page));

			string html = File.ReadAllText(page);
			Assert.Contains("<h1>Latest news</h1>", html);
			// Singleline lets the dot cross line breaks. Both items were given the same dates by
			// AddNews, so the dates cannot decide that Newer comes before Older.
			Assert.Matches(new Regex("<a href=\"http://n.example/Newer\">Newer</a>.*newer summary.*<a href=\"http://n.example/Older\">Older</a>.*older body", RegexOptions.Singleline), html);

			// A title is text, a description is markup in which escaped text stays text.
			AddNews(feed, "Talk on <script>", "<p>Real <b>bold</b></p> and &lt;i&gt;");
			Assert.True(Logic.SaveAllNewsToHtml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "xsl", "rss2_en.xsl"), page));
			html = File.ReadAllText(page);
			Assert.Contains("Talk on &lt;script&gt;</a>", html);
			Assert.Contains("<p>Real <b>bold</b></p> and &lt;i&gt;", html);
		}

		[Fact]
		public void EachCollectionListsItsValuesAsText()
		{
			CategoryCollection categories = new CategoryCollection();
			categories.Add(new Category(1, "Category"));
			FeedCollection feeds = new FeedCollection();
			Feed feed = new Feed("http://f.example");
			feed.Title = "Feed";
			feeds.Add(feed);
			NewsCollection news = new NewsCollection();
			news.Add(new News { Title = "News" });
			LogCollection logs = new LogCollection();
			logs.Add(new Log(1, "Log", DateTime.Now, "Test", LogType.Debug));
			StyleCollection styles = new StyleCollection();
			styles.Add(new Style { NameEn = "Style" });

			// Assert.Single checks that each one-item collection gives exactly one string, the
			// text it was given.
			Assert.Equal(new[] { "Category", "Feed", "News", "Log", "Style" },
				new[] { categories.AllStringValues, feeds.AllStringValues, news.AllStringValues, logs.AllStringValues, styles.AllStringValues }.Select(v => Assert.Single(v)));
		}

		[Fact]
		public void LogsAreKeptOnlyWhileOnAndAppendedToTheDebugFileWhileSaving()
		{
			// EnableLogs is off after Clear, and AddDebugLog then keeps nothing.
			Logic.AddDebugLog("unseen", "Test", LogType.Debug);
			Assert.Empty(Logic.LogList.AllValues);

			Logic.Settings.EnableLogs = true;
			Logic.AddDebugLog("kept", "Test", LogType.Debug);
			Assert.Equal("kept", Logic.LogList[0].Description);

			// A unique file name under Application.StartupPath keeps repeated or parallel runs
			// from reading each other's lines.
			Logic.Settings.FILE_DEBUG = "ni3-test-debug-" + Guid.NewGuid().ToString("N") + ".txt";
			string file = Path.Combine(Application.StartupPath, Logic.Settings.FILE_DEBUG);
			Logic.Settings.SaveLogsToFile = true;
			Logic.AddDebugLog("first line", "Test", LogType.Debug);
			Logic.AddDebugLog("second line", "Test", LogType.Error);
			string[] lines = File.ReadAllLines(file);
			File.Delete(file);
			// The list holds three logs (kept, first line, second line), but the file holds only
			// the two added while SaveLogsToFile was on. Each line ends with [Type Source]
			// description.
			Assert.Equal(3, Logic.LogList.Count);
			Assert.Equal(2, lines.Length);
			Assert.EndsWith("[Debug Test] first line", lines[0]);
			Assert.EndsWith("[Error Test] second line", lines[1]);
		}

		[Fact]
		public void CategoriesAndFeedsAreFoundWhateverTheCaseAndAddedOnce()
		{
			Category news = Cat("News");
			// Lookup by name ignores case, and adding a name that differs only in case returns the
			// existing category instead of a second one.
			Assert.Same(news, Logic.GetCategory("NEWS", Latest));
			Assert.Same(news, Cat("news"));
			Feed feed = AddFeed("http://c.example/RSS", news);
			// Feed URLs also compare without regard to case, in the host as well as in the path.
			Assert.Same(feed, Logic.GetFeed("HTTP://C.EXAMPLE/rss", Latest));
			Assert.Same(feed, AddFeed("http://c.example/rss", news));
			Assert.Single(Logic.GetCategoryList(Latest).AllValues);
			Assert.Single(Logic.GetFeedList(Latest).AllValues);
		}

		[Fact]
		public void DeletingACategoryDeletesItsFeedsAndTheirNewsOnly()
		{
			Category gone = Cat("Gone");
			AddNews(AddFeed("http://g1.example", gone), "g1");
			AddNews(AddFeed("http://g2.example", gone), "g2");
			AddNews(AddFeed("http://k.example", Cat("Kept")), "k");

			// Deleting Gone must remove both of its feeds and their news, while Kept's feed and
			// news stay.
			Assert.True(Logic.DeleteCategory(gone.ID, Latest));
			Assert.Equal(new[] { "Kept" }, Logic.GetCategoryList(Latest).AllValues.Select(c => c.Name));
			Assert.Equal(new[] { "http://k.example" }, Logic.GetFeedList(Latest).AllValues.Select(f => f.Url));
			Assert.Equal(new[] { "k" }, Titles(Logic.GetNewsList(Latest)));
		}

		[Fact]
		public void VerifyNewsListLengthDropsTheOldestNewsFirst()
		{
			Feed feed = AddFeed("http://v.example", Cat("V"));
			foreach (string title in new[] { "1", "2", "3", "4" })
				AddNews(feed, title);
			// All four news share the same dates, and with a limit of 2 the two added first (1 and
			// 2) are the ones dropped.
			Logic.VerifyNewsListLength(Latest, 2);
			Assert.Equal(new[] { "3", "4" }, Titles(Logic.GetNewsList(Latest)));
			// The feed's own NewsList is trimmed as well; it is compared after Distinct.
			Assert.Equal(new[] { "3", "4" }, Titles(feed.NewsList).Distinct());
		}

		[Fact]
		public void UpdateFeedMovesAFeedToAnotherCategory()
		{
			Category from = Cat("From"), to = Cat("To");
			Feed feed = AddFeed("http://m.example", from);
			Feed changed = new Feed("http://m.example/new");
			// changed carries only the existing ID, and its URL differs. UpdateFeed must copy
			// title, URL and category into the stored feed and return that stored object, not
			// changed.
			changed.ID = feed.ID;
			changed.Title = "Moved";
			changed.IdCategory = to.ID;

			Assert.Same(feed, Logic.UpdateFeed(changed, Latest));
			Assert.Equal(new[] { "Moved", "http://m.example/new" }, new[] { feed.Title, feed.Url });
			Assert.Equal(to.ID, feed.IdCategory);
			// Moving takes the feed out of the old category's FeedList and puts it into the new
			// one's.
			Assert.Empty(from.FeedList.AllValues);
			Assert.Same(feed, Assert.Single(to.FeedList.AllValues));
		}

		[Fact]
		public void SettingsWindowPositionsAndTheScrambledProxyPasswordComeBackAfterSaveAndLoad()
		{
			// Both settings objects read and write this key under HKEY_CURRENT_USER, which only
			// this test uses.
			string path = @"Software\NI3 tests\Settings";
			Logic.Settings.APP_REGISTRY_PATH = path;
			Logic.Settings.UseProxy = true;
			Logic.Settings.ProxyPort = "3128";
			Logic.Settings.ProxyPassword = "p@ss word";
			Logic.Settings.NewsListMaxItems = 250;
			Logic.Settings.LastFeedIdReceived = 42;
			UILogic.Settings = new UISettings();
			UILogic.Settings.Language = AppLanguage.French;
			UILogic.Settings.FeedRefreshTimeInterval = 12;
			UILogic.Settings.ShowPopupWindow = true;
			UILogic.Settings.FeedWindowLocation = new Point(30, 40);
			// A negative coordinate checks that window positions come back with their sign.
			UILogic.Settings.PreferenceWindowLocation = new Point(-5, 7);
			Logic.SaveSettingsToDisk();
			UILogic.SaveSettingsToDisk();
			// The raw registry value is read so it can be compared with the clear text: the
			// password must be stored scrambled, yet load back as typed.
			string stored = (string)Registry.CurrentUser.OpenSubKey(path).GetValue("proxyPassword");

			// Clear resets Logic.Settings, so the registry path must be set again before loading.
			Logic.Clear();
			Logic.Settings.APP_REGISTRY_PATH = path;
			UILogic.Settings = new UISettings();
			Assert.True(Logic.LoadSettingsFromDisk());
			Assert.True(UILogic.LoadSettingsFromDisk());
			Assert.NotEqual("p@ss word", stored);
			Assert.Equal("p@ss word", Logic.Settings.ProxyPassword);
			Assert.True(Logic.Settings.UseProxy);
			Assert.Equal("3128", Logic.Settings.ProxyPort);
			Assert.Equal(250, Logic.Settings.NewsListMaxItems);
			Assert.Equal(42, Logic.Settings.LastFeedIdReceived);
			Assert.Equal(AppLanguage.French, UILogic.Settings.Language);
			Assert.Equal(12, UILogic.Settings.FeedRefreshTimeInterval);
			Assert.True(UILogic.Settings.ShowPopupWindow);
			Assert.Equal(new Point(30, 40), UILogic.Settings.FeedWindowLocation);
			Assert.Equal(new Point(-5, 7), UILogic.Settings.PreferenceWindowLocation);
			// A window position that was never set comes back as Point.Empty.
			Assert.Equal(Point.Empty, UILogic.Settings.FindFeedsWindowLocation);
			// Replacing UILogic.Settings keeps French and the other values set here from reaching
			// later tests.
			UILogic.Settings = new UISettings();
		}

		[Fact]
		public void ALanguageTheCodeDoesNotKnowFallsBackToEnglish()
		{
			UILogic.SetCurrentLanguage(AppLanguage.French);
			// 3 is cast to AppLanguage as a value the code does not handle. Setting it after
			// French shows that the fallback replaces the previous language instead of keeping it.
			UILogic.SetCurrentLanguage((AppLanguage)3);
			Assert.Equal(AppLanguage.English, UILogic.Settings.Language);
			// Text lookup follows the fallback as well, giving the English string for prefTitle.
			Assert.Equal("Preferences", UILogic.Text.Show("prefTitle"));
		}
	}
}
