using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraPrinting;
using FTM.UI.Common.CEF;
using GoogleContacts;
using NetSpell.SpellChecker;
using NetSpell.SpellChecker.Forms;
using Xunit;

namespace FTM.UI.Common.Tests
{
	/// <summary>The stand-ins of stubs/ do their work as the library calls them.</summary>
	public class StandInTests
	{
		[Fact]
		public void PrintingSystemExportsItsPagesToRtf()
		{
			var printingSystem = new PrintingSystemBase();
			printingSystem.Pages.Add("Smith {family}\nJosé");
			printingSystem.Pages.Add("Page two");
			string path = Path.GetTempFileName();
			try
			{
				printingSystem.ExportToRtf(path);
				Assert.Equal(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Times New Roman;}}\f0\fs24 Smith \{family\}\par Jos\u233?\page Page two}",
					File.ReadAllText(path));
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void SpellCheckerReadsTheShippedDictionary()
		{
			// As ProgramSettingsView sets it up, with this platform's separator.
			var spelling = new Spelling();
			spelling.Dictionary.DictionaryFile = "en-US.dic";
			spelling.Dictionary.DictionaryFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dic");
			using (var form = new OptionForm(ref spelling))
			{
				Assert.True(form.Enabled);
			}
			Assert.True(spelling.TestWord("Family"));
			Assert.False(spelling.TestWord("famly"));
			spelling.Dispose();
		}

		[Fact]
		public void OptionFormThrowsWithoutItsDictionary()
		{
			var spelling = new Spelling();
			spelling.Dictionary.DictionaryFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Assert.ThrowsAny<IOException>(() => new OptionForm(ref spelling));
		}

		[Fact]
		public void GoogleSignInTakesTheCodeOfTheLocalRedirect()
		{
			var google = new GoogleServices();
			Uri page = null;
			google.LoginUserCheckAsync((getUri, redirectUri) =>
			{
				page = getUri(4501);
				return page.Query.Split('&')[0].Substring("?code=".Length);
			}, () => { }, default).Wait();
			Assert.Equal("localhost", page.Host);
			Assert.Equal(4501, page.Port);
			Assert.True(google.IsLoggedIn);
			Assert.NotNull(google.Contacts);
			google.Logout(default).Wait();
			Assert.False(google.IsLoggedIn);
			Assert.Null(google.Contacts);
		}

		[Fact]
		public void GoogleSignInGivenUpLeavesNoOneSignedIn()
		{
			var google = new GoogleServices();
			google.LoginUserCheckAsync((getUri, redirectUri) => null, () => { }, default).Wait();
			Assert.False(google.IsLoggedIn);
		}

		[Fact]
		public void BrowserRaisesItsEventsInOrderAndShowsTheAddress()
		{
			var events = new List<string>();
			using (var form = new Form())
			{
				var browser = new CEFWebBrowser { Dock = DockStyle.Fill };
				form.Controls.Add(browser);
				browser.Initialized += (s, e) =>
				{
					events.Add("Initialized");
					browser.Navigate("https://example.com/tree");
					events.Add("Navigate returned");
				};
				browser.Navigating += (s, e) => events.Add("Navigating " + e.Url);
				browser.DocumentCompleted += (s, e) =>
				{
					events.Add("DocumentCompleted " + e.Url + " " + ((CefBrowserDocumentCompletedEventArgs)e).IsBadRequest);
					form.Close();
				};
				Application.Run(form);
				Assert.Equal("https://example.com/tree", browser.Text);
			}
			Assert.Equal(new[]
			{
				"Initialized",
				"Navigating https://example.com/tree",
				"Navigate returned",
				"DocumentCompleted https://example.com/tree False",
			}, events);
		}
	}
}
