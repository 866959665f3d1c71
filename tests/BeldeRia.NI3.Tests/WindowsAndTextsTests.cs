/*
 * Checks that UILogic gives each window's title in English and French and that its helpers open
 * every window and dispose of each one on close. The assembly attribute turns off parallel runs
 * for the whole test assembly, since these tests share static UILogic and Logic state and the
 * WinForms list of open forms.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BeldeRia.NI3.Plugin;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NI3.Tests
{
	public class WindowsAndTextsTests
	{
		[Fact]
		public void TextsComeBackInEnglishAndFrenchForEachWindow()
		{
			UILogic.SetCurrentLanguage(AppLanguage.English);
			Assert.Equal("Preferences", UILogic.Text.Show("prefTitle"));
			Assert.Equal("Add a feed", UILogic.Text.Show("feedTitleAdd"));
			Assert.Equal("Find Feeds", UILogic.Text.Show("findFeedsTitle"));

			UILogic.SetCurrentLanguage(AppLanguage.French);
			Assert.Equal("Préférences", UILogic.Text.Show("prefTitle"));
			Assert.Equal("Ajouter un fil", UILogic.Text.Show("feedTitleAdd"));
			Assert.Equal("Trouver des fils", UILogic.Text.Show("findFeedsTitle"));
			// English is restored so later tests do not read French texts.
			UILogic.SetCurrentLanguage(AppLanguage.English);
		}

		[Fact]
		public void EachWindowOpens()
		{
			UILogic.SetCurrentLanguage(AppLanguage.English);
			Assert.True(UILogic.OpenPreferencesWindow());
			Assert.True(UILogic.OpenFindFeedsWindow());
			Assert.True(UILogic.OpenFeedWindow());
			Assert.Contains(Application.OpenForms.Cast<Form>(), f => f.Text == "Preferences" && f.Visible);
			Assert.Contains(Application.OpenForms.Cast<Form>(), f => f.Text == "Find Feeds" && f.Visible);

			Assert.True(UILogic.CloseAllChildWindows());
			// Reads UILogic's private static window fields by reflection, expecting each form to
			// be disposed after CloseAllChildWindows.
			Assert.All(new[] { "_PreferencesWindow", "_FeedWindow", "_FindFeedsWindow" },
				window => Assert.True(((Form)typeof(UILogic).GetField(window, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).IsDisposed));
		}
	}
}
