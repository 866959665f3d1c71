/*
 * Drives the Plugin object through the calls its host makes (Initialize, Uninitialize,
 * GetPublishCommandInfo, ParseCommand) and checks the first-start import, what a restart reads
 * back, the command names in each language and the handling of typed commands. StartFresh wipes
 * the registry key and the per-user folder and records the install folder before Start, and Stop
 * ends each run. The static helpers are also used by the window tests. All the state checked lives
 * in the static Logic and UILogic, so these tests depend on the assembly-level attribute that
 * turns off parallel test runs.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using BeldeRia.NI3.Client;
using BeldeRia.NI3.Objects;
using BeldeRia.NI3.Plugin;
using BeldeRia.NI3.Plugin.MsgPlus;
using Microsoft.Win32;
using Xunit;

namespace NI3.Tests
{
	/// <summary>
	/// Drives Plugin as the host does, in the tests' own home (tests.runsettings): the registry and
	/// the per-user folder start fresh, and the system's default proxy points at the stand-in.
	/// </summary>
	public class PluginTests : IClassFixture<TestServers>
	{
		public const string RegistryPath = @"Software\BeldeRia Technologies\News Interceptor 3 Plugin for MsgPlus";
		/// <summary>
		/// The path ends in '/', so file names are appended to it directly, as in UserFolder +
		/// "news.html".
		/// </summary>
		public static readonly string UserFolder = Helper.GetUserApplicationDataPath() + "BeldeRia Technologies/News Interceptor 3 Plugin for MsgPlus/";

		public PluginTests(TestServers servers)
		{
			// Sets the process-wide default proxy; TestServers.Dispose restores the proxy that was
			// in place before.
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + servers.ProxyPort);
		}

		/// <summary>
		/// Clears what an earlier run left, records the plug-in folder as the installer does, and
		/// starts the plug-in as the host does.
		/// </summary>
		internal static Plugin StartFresh()
		{
			// The false argument means a missing key is not an error.
			Registry.CurrentUser.DeleteSubKeyTree(RegistryPath, false);
			if (Directory.Exists(UserFolder))
				Directory.Delete(UserFolder, true);
			RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath);
			// The key's default value holds the test output folder with any trailing '/' trimmed.
			key.SetValue("", AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'));
			key.SetValue("refreshFeedsOnStartup", "False");
			Plugin plugin = Start();
			// The starter feeds are moved to a local port where nothing answers, so a refresh stays on this machine.
			foreach (Feed feed in Logic.GetFeedList(NewsListView.Latest).AllValues)
				feed.Url = "http://127.0.0.1:" + TestServers.FreePort() + "/" + feed.ID;
			return plugin;
		}

		internal static Plugin Start()
		{
			Plugin plugin = new Plugin();
			// Initialize is expected to return true; the assertion fails the test if start-up is
			// refused.
			Assert.True(plugin.Initialize(3, "user@example.com", new MessengerAPI.MessengerClass()));
			return plugin;
		}

		internal static void Stop(Plugin plugin)
		{
			plugin.Uninitialize();
		}

		internal static string[] FeedTitles()
		{
			FeedCollection feeds = Logic.GetFeedList(NewsListView.Latest);
			// Reads by index, not AllValues, so the titles come back in the collection's order.
			return Enumerable.Range(0, feeds.Count).Select(i => feeds[i].Title).ToArray();
		}

		[Fact]
		public void FirstStartImportsTheStarterSubscriptionsAndTheNextStartFindsFeedsAndSettingsAgain()
		{
			Plugin plugin = StartFresh();
			// The per-user folder is expected to lie under the roaming application-data folder.
			Assert.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), UserFolder);
			Assert.Equal(new[] { "Debian news", "GNOME planet" }, FeedTitles());
			// The first starter feed is expected to be filed under a category named "Plugin".
			Assert.Equal("Plugin", Logic.GetCategory(Logic.GetFeedList(NewsListView.Latest)[0].IdCategory, NewsListView.Latest).Name);
			Assert.False(Logic.Settings.FirstTimeRun);
			Assert.Equal(100, Logic.Settings.NewsListMaxItems);

			// Changes a feed, a UI setting, a secret and reads the Guid, so the restart can show
			// that each one was stored.
			Logic.DeleteFeed(Logic.GetFeedList(NewsListView.Latest)[0].ID, NewsListView.Latest);
			UILogic.Settings.FeedRefreshTimeInterval = 7;
			Logic.Settings.ProxyPassword = "s3cret";
			string guid = Logic.Settings.Guid;
			Stop(plugin);
			// After Stop the in-memory feed list is empty, so anything Start finds next has to
			// come from storage.
			Assert.Empty(Logic.GetFeedList(NewsListView.Latest));

			plugin = Start();
			Assert.Equal(new[] { "GNOME planet" }, FeedTitles());
			Assert.Equal(7, UILogic.Settings.FeedRefreshTimeInterval);
			Assert.Equal("s3cret", Logic.Settings.ProxyPassword);
			Assert.Equal(guid, Logic.Settings.Guid);
			Stop(plugin);
		}

		[Fact]
		public void CommandsArePublishedWithTheirNamesInEachLanguage()
		{
			// No Initialize call is made, so the command info must be available before start-up.
			Plugin plugin = new Plugin();
			// ref arguments must be assigned first; the same three variables are overwritten on
			// each call.
			string name = "", value = "", help = "";
			UILogic.SetCurrentLanguage(AppLanguage.English);
			// Indices 1 to 4 give "value name" pairs, the typed command followed by its label.
			string[] english = Enumerable.Range(1, 4).Select(i => { plugin.GetPublishCommandInfo(i, ref name, ref value, ref help); return value + " " + name; }).ToArray();
			UILogic.SetCurrentLanguage(AppLanguage.French);
			plugin.GetPublishCommandInfo(2, ref name, ref value, ref help);
			// English is restored before the assertions, so a failed check does not leave later
			// tests in French.
			UILogic.SetCurrentLanguage(AppLanguage.English);

			Assert.Equal(new[] { "xNI3refresh Refresh the feeds", "xNI3pref Preferences", "xNI3add Add a feed", "xNI3news Show the news" }, english);
			Assert.Equal("xNI3pref Préférences", value + " " + name);
		}

		[Fact]
		public void ParseCommandTakesThePluginsCommandsAndLeavesOtherText()
		{
			Plugin plugin = StartFresh();
			string result = "";
			// Matching ignores case ("/XNI3Refresh" is accepted), while the check on 232 shows the
			// leading slash is required.
			Assert.True(plugin.ParseCommand("/XNI3Refresh", "", null, ref result));
			// The second starter feed points at a closed port, so it ends in ErrorServer; the
			// message loop is pumped while the refresh runs.
			Assert.True(TestServers.PumpUntil(() => Logic.GetFeedList(NewsListView.Latest)[1].Status == FeedStatus.ErrorServer));
			Assert.True(plugin.ParseCommand("/xni3pref", "", null, ref result));
			Assert.True(plugin.ParseCommand("/xni3add", "", null, ref result));
			Assert.Contains(Application.OpenForms.Cast<Form>(), f => f is PreferencesForm && f.Visible);
			Assert.Contains(Application.OpenForms.Cast<Form>(), f => f is FeedForm && f.Visible && f.Text == "Add a feed");
			Assert.False(plugin.ParseCommand("/hello", "", null, ref result));
			Assert.False(plugin.ParseCommand("xni3add", "", null, ref result));
			Stop(plugin);
		}

		[Fact]
		public void NewsCommandWritesTheNewsPageFromTheNewsHeld()
		{
			Plugin plugin = StartFresh();
			// The news item is added directly through Logic, with no refresh.
			News news = new News();
			news.Title = "Held news";
			news.Link = "http://a.example/held";
			news.Content = "held content";
			// IdFeed is set to an existing feed's ID so the item belongs to a subscribed feed.
			news.IdFeed = Logic.GetFeedList(NewsListView.Latest)[0].ID;
			Logic.AddNews(news, NewsListView.Latest);

			string result = "";
			// The page is written, then the desktop's browser is asked to open it, which a machine may lack.
			try
			{
				Assert.True(plugin.ParseCommand("/xni3news", "", null, ref result));
			}
			catch (Win32Exception)
			{
			}
			// The page is read whether or not the browser could be started.
			string page = File.ReadAllText(UserFolder + "news.html");
			Assert.Contains("<a href=\"http://a.example/held\">Held news</a>", page);
			Assert.Contains("held content", page);
			Stop(plugin);
		}
	}
}
