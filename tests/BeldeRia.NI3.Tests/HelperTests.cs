/*
 * Xunit checks of Helper's string routines on their edges. They cover the scramble round trip at
 * zero, odd and even length, the relay URL built from Logic.Settings.Guid and its removal, and the
 * rules for URL prefixes, case-insensitive replacement, file extensions and digit-only text.
 */
using BeldeRia.NI3.Client;
using Xunit;

namespace NI3.Tests
{
	public class HelperTests
	{
		[Fact]
		public void ScrambledTextOfOddAndEvenLengthComesBack()
		{
			foreach (string text in new[] { "", "a", "odd", "even", "p@ss word!" })
			{
				string scrambled = Helper.EncryptString(text);
				Assert.Equal(text.Length, scrambled.Length);
				Assert.Equal(text, Helper.DecryptString(scrambled));
			}
			// A round trip alone would also pass if the text came back unchanged, so this checks
			// that even-length text really is altered.
			Assert.NotEqual("even", Helper.EncryptString("even"));
		}

		[Fact]
		public void TheRelayFormAndItsAlternativeComeOffAgain()
		{
			// Clear runs first because UrlWithMyRssCache reads the shared static
			// Logic.Settings.Guid, which LogicTests also changes.
			Logic.Clear();
			Logic.Settings.Guid = Helper.GenerateUniqueGuid();
			string relayed = Helper.UrlWithMyRssCache("http://r.example/feed?x=1");
			Assert.Equal("http://my.rsscache.com/id" + Logic.Settings.Guid + "/r.example/feed?x=1", relayed);
			Assert.Equal("http://r.example/feed?x=1", Helper.UrlWithoutMyRssCache(relayed));
			Assert.Equal("http://r.example/feed", Helper.UrlWithoutMyRssCache("my.rsscache.com/r.example/feed"));
			Assert.Equal("http://r.example/feed", Helper.UrlWithoutMyRssCache("r.example/feed"));
		}

		[Fact]
		public void UrlTextAndFileNameRulesOnTheirEdges()
		{
			Assert.Equal("http://a.example", Helper.VerifyHttpUrl("a.example"));
			Assert.Equal("HTTP://a.example", Helper.VerifyHttpUrl("HTTP://a.example"));
			Assert.Equal("https://a.example", Helper.VerifyHttpUrl("https://a.example"));
			Assert.Equal("a.b.cd", Helper.VerifyHttpUrl("a.b.cd"));

			Assert.Equal("Hello There and There", Helper.InsensitiveCaseReplace("Hello World and wORLD", "world", "There"));
			Assert.Equal("1 <FEED> 2", Helper.InsensitiveCaseReplace("1 <feed> 2", "<Feed>", "<FEED>"));

			Assert.True(Helper.CheckFileExtension("list.OPML", "opml"));
			// A name that is only the extension, such as .nix, is refused, and so is a name where
			// the extension is followed by another.
			Assert.False(Helper.CheckFileExtension(".nix", "nix"));
			Assert.False(Helper.CheckFileExtension("list.opml.txt", "opml"));

			Assert.True(Helper.IsNumber("0123"));
			Assert.True(Helper.IsNumber(""));
			Assert.False(Helper.IsNumber("12a"));
			Assert.False(Helper.IsNumber("-1"));
		}
	}
}
