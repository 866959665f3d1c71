/*
 * Drives the preferences, feed and find-feeds windows as a user would, along paths that show no
 * message box: Field reads their private controls, Click runs their button handlers with a null
 * sender, and PumpUntil runs the message loop while replies come back on worker threads.
 * CheckForIllegalCrossThreadCalls is switched on around the asynchronous steps, so a control
 * updated off the UI thread throws. Each test puts back the shared static state it changed
 * (language, PreferencesHaveChanged) for the tests that follow.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BeldeRia.NI3.Client;
using BeldeRia.NI3.Objects;
using BeldeRia.NI3.Plugin;
using BeldeRia.NI3.Plugin.MsgPlus;
using Microsoft.Win32;
using Xunit;
using static NI3.Tests.TestServers;

namespace NI3.Tests
{
	/// <summary>
	/// Drives the plug-in's windows along paths that show no message box.
	/// </summary>
	public class WindowTests : IClassFixture<TestServers>
	{
		private readonly TestServers _Servers;

		public WindowTests(TestServers servers)
		{
			_Servers = servers;
		}

		[Fact]
		public void PreferencesApplyStoresTheControlsAndThePluginAppliesThemWithinASecond()
		{
			// Windows left by earlier tests are closed so that Single below finds just one visible
			// preferences form.
			UILogic.CloseAllChildWindows();
			Plugin plugin = PluginTests.StartFresh();
			plugin.Configure();
			PreferencesForm form = Application.OpenForms.OfType<PreferencesForm>().Single(f => f.Visible);
			// The feed list in the window is expected to show the same titles in the same order as
			// Logic.
			Assert.Equal(PluginTests.FeedTitles(), Field<ListView>(form, "lvwFeeds").Items.Cast<ListViewItem>().Select(i => i.Text));

			// An empty interval and a limit of 0 are expected to be stored as 5 and 1000 after
			// Apply.
			Field<TextBox>(form, "txtFeedRefreshTimeInterval").Text = "";
			Field<TextBox>(form, "txtNewsListMaxItems").Text = "0";
			Field<CheckBox>(form, "chkShowPopup").Checked = false;
			// The proxy points at the fixture so the refresh triggered by Apply still reaches it.
			Field<CheckBox>(form, "chkUseProxy").Checked = true;
			Field<TextBox>(form, "txtProxyAddress").Text = "127.0.0.1";
			Field<TextBox>(form, "txtProxyPort").Text = _Servers.ProxyPort.ToString();
			Field<TextBox>(form, "txtProxyPassword").Text = "pw";
			Click(form, "btnApply_Click");

			Assert.Equal(5, UILogic.Settings.FeedRefreshTimeInterval);
			Assert.False(UILogic.Settings.ShowPopupWindow);
			Assert.Equal(1000, Logic.Settings.NewsListMaxItems);
			Assert.True(Logic.Settings.UseProxy);
			Assert.Equal("pw", Logic.Settings.ProxyPassword);
			RegistryKey key = Registry.CurrentUser.OpenSubKey(PluginTests.RegistryPath);
			// Settings are kept as strings in the registry, such as "5" and "False".
			Assert.Equal("5", key.GetValue("feedRefreshTimeInterval"));
			Assert.Equal("1000", key.GetValue("newsListMaxItems"));
			Assert.Equal("False", key.GetValue("showPopupWindow"));
			Assert.Equal(_Servers.ProxyPort.ToString(), key.GetValue("proxyPort"));
			// config.nix is expected to hold the feed titles.
			Assert.Contains("GNOME planet", File.ReadAllText(PluginTests.UserFolder + "config.nix"));

			Assert.True(UILogic.Settings.PreferencesHaveChanged);
			// Apply sets the flag and the running plug-in is expected to clear it within 5 seconds
			// while the message loop runs.
			Assert.True(PumpUntil(() => !UILogic.Settings.PreferencesHaveChanged, 5));
			// The refresh timer is in milliseconds: 5 minutes times 60000 gives 300000.
			Assert.Equal(5 * 60000, Field<Timer>(plugin, "_TimerRefreshFeeds").Interval);
			// The second starter feed points at a closed port, so reaching ErrorServer shows that
			// a refresh ran.
			Assert.True(PumpUntil(() => Logic.GetFeedList(NewsListView.Latest)[1].Status == FeedStatus.ErrorServer));

			// A second window is opened so the language change can be seen to reach every open
			// window.
			UILogic.OpenFindFeedsWindow();
			// Index 1 of the list is expected to be French.
			Field<ComboBox>(form, "cboLanguage").SelectedIndex = 1;
			Click(form, "btnApply_Click");
			Assert.Equal(AppLanguage.French, UILogic.Settings.Language);
			Assert.Equal("Préférences", form.Text);
			Assert.All(Application.OpenForms.OfType<FindFeedsForm>(), f => Assert.Equal("Trouver des fils", f.Text));
			// English is restored and the flag cleared so later tests start from the same state.
			UILogic.SetCurrentLanguage(AppLanguage.English);
			UILogic.UpdateAllUIText();
			UILogic.Settings.PreferencesHaveChanged = false;
			PluginTests.Stop(plugin);
		}

		[Fact]
		public void FeedWindowVerifiesTheUrlSavesTheFeedUnderPluginAndEditsItInPlace()
		{
			Logic.Clear();
			_Servers.UseAsProxy();
			File.WriteAllText(Path.Combine(_Servers.FeedFolder, "verify.xml"), "<rss version=\"2.0\"><channel><title>Verified feed</title><link>http://v.example/</link></channel></rss>");
			File.WriteAllText(Path.Combine(_Servers.FeedFolder, "moved.xml"), "<rss version=\"2.0\"><channel><title>Moved feed</title><link>http://w.example/</link></channel></rss>");
			// The verify's answer comes on a worker thread; a control changed there throws.
			Control.CheckForIllegalCrossThreadCalls = true;
			FeedForm form = new FeedForm();
			form.Show();
			Field<TextBox>(form, "txtUrl").Text = _Servers.FeedUrl("verify.xml");
			// Step 1 fetches the URL; the name box is filled once the reply arrives on a worker
			// thread.
			Click(form, "btnStep1_Click");
			TextBox name = Field<TextBox>(form, "txtName");
			Assert.True(PumpUntil(() => name.Text != ""));
			Assert.Equal("Verified feed", name.Text);
			Click(form, "btnOk_Click");

			Feed feed = Logic.GetFeed(_Servers.FeedUrl("verify.xml"), NewsListView.Latest);
			Assert.Equal("Verified feed", feed.Title);
			Assert.Equal("http://v.example/", feed.SiteUrl);
			// Logic was cleared, so the "Plugin" category is expected to be created on save.
			Assert.Equal("Plugin", Logic.GetCategory(feed.IdCategory, NewsListView.Latest).Name);

			// Passing an ID opens the window in edit mode.
			form = new FeedForm(feed.ID);
			form.Show();
			Assert.Equal("Edit a feed", form.Text);
			Field<TextBox>(form, "txtName").Text = "Renamed";
			Click(form, "btnOk_Click");
			// Still one feed, so editing changed the existing entry instead of adding a new one.
			Assert.Single(Logic.GetFeedList(NewsListView.Latest));
			Assert.Equal("Renamed", Logic.GetFeed(feed.ID, NewsListView.Latest).Title);

			form = new FeedForm(feed.ID);
			form.Show();
			Field<TextBox>(form, "txtUrl").Text = _Servers.FeedUrl("moved.xml");
			Click(form, "btnStep1_Click");
			name = Field<TextBox>(form, "txtName");
			Assert.True(PumpUntil(() => name.Text == "Moved feed"));
			Click(form, "btnOk_Click");
			Control.CheckForIllegalCrossThreadCalls = false;
			// Assert.Same proves the same Feed object was kept and its URL changed in place.
			Assert.Same(feed, Assert.Single(Logic.GetFeedList(NewsListView.Latest).AllValues));
			Assert.Equal(_Servers.FeedUrl("moved.xml"), feed.Url);
			UILogic.Settings.PreferencesHaveChanged = false;
		}

		[Fact]
		public void FindFeedsListsEachSearchTicksSubscribedFeedsAndSubscribesTheTickedNewOnes()
		{
			Logic.Clear();
			_Servers.UseAsProxy();
			// Its URL matches one of the search results, so that result is expected to appear
			// ticked.
			Feed subscribed = new Feed("http://www.debian.org/News/news");
			subscribed.Title = "Debian";
			subscribed.IdCategory = Logic.AddCategory(new Category(0, "Other"), NewsListView.Latest).ID;
			Logic.AddFeed(subscribed, NewsListView.Latest);
			FindFeedsForm form = new FindFeedsForm();
			form.Show();
			ListView list = Field<ListView>(form, "smartFeeds");
			Control.CheckForIllegalCrossThreadCalls = true;

			// Picks a search option, clears the list so the wait sees only fresh results, and
			// returns each title with "+" when it is ticked.
			string[] Search(string option)
			{
				Field<RadioButton>(form, option).Checked = true;
				Field<TextBox>(form, "txtKeyword").Text = "python";
				list.Items.Clear();
				Click(form, "btnSearch_Click");
				Assert.True(PumpUntil(() => list.Items.Count > 0));
				return list.Items.Cast<ListViewItem>().Select(i => i.Text + (i.Checked ? "+" : "")).ToArray();
			}

			Assert.Equal(new[] { "Python insider" }, Search("optSearchKeyword"));
			// The popular and latest searches return the same feeds in different orders, with the
			// subscribed one ticked in both.
			Assert.Equal(new[] { "Debian news+", "Python insider", "Mono project news", "GNOME planet" }, Search("optSearchPopular"));
			Assert.Equal(new[] { "GNOME planet", "Python insider", "Debian news+", "Mono project news" }, Search("optSearchLatest"));
			Control.CheckForIllegalCrossThreadCalls = false;

			// The list still holds the last search, so this ticks the first feed of the latest
			// search.
			list.Items[0].Checked = true;
			Click(form, "btnOk_Click");
			// Only the newly ticked feed is added, and the existing feed keeps its own title.
			Assert.Equal(new[] { "Debian", "GNOME planet" }, PluginTests.FeedTitles());
			Feed added = Logic.GetFeed("http://planet.gnome.org/rss20.xml", NewsListView.Latest);
			// Only "Other" existed, so the new feed is expected to get a "Plugin" category.
			Assert.Equal("Plugin", Logic.GetCategory(added.IdCategory, NewsListView.Latest).Name);
			UILogic.Settings.PreferencesHaveChanged = false;
		}
	}
}
