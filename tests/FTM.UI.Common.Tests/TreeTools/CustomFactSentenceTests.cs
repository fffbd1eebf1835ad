/*
 * Checks the custom fact sentence checker both through the tool's dialog, whose result lands in
 * the host's status text, and by calling its static methods directly. FindMissingBrackets returns
 * the unmatched fragment, or "" when every brace pairs. FindUnknownTags returns each unknown tag.
 */
using System.Windows.Forms;
using FTM.Host;
using Xunit;

namespace FTM.UI.Common.Tests.TreeTools
{
	[Collection("Tree file")]
	public class CustomFactSentenceTests
	{
		[Fact]
		public void AnOpenBraceAndAnUnknownTagAreReported()
		{
			using (MainForm host = HostJobs.OpenSample())
			{
				HostJobs.Run(host, "Custom fact sentence check",
					form =>
					{
						HostJobs.Find<TextBox>(form, "sentence").Text = "{Name} was {Job} and died {Date";
						HostJobs.Find<Button>(form, "check").PerformClick();
						return true;
					});
				// The status text reports both kinds of error from one check: the unclosed {Date
				// and the unknown {Job}.
				Assert.Equal("Sentence: missing bracket {Date; unknown tags {Job}", host.StatusText);
			}
		}

		[Theory]
		[InlineData("{Name and {Date}", "{Name")] // a second open before a close
		[InlineData("born in Paris}", "Paris}")] // a close with nothing open
		[InlineData("{Name} died {Date}", "")]
		public void MissingBrackets(string sentence, string reported)
		{
			Assert.Equal(reported, CustomFactSentenceInputErrorChecker.FindMissingBrackets(sentence));
		}

		[Fact]
		public void TagsMatchInAnyCaseAndAnUnknownOneIsListedEachTime()
		{
			// {name} and {PLACE} are accepted whatever their case. {Job} is reported once for each
			// time it appears, without merging the repeats.
			Assert.Equal(new[] { "{Job}", "{Job}" }, CustomFactSentenceInputErrorChecker.FindUnknownTags("{name} was {Job} in {PLACE}, {Job}"));
		}
	}
}
