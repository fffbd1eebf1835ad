using Xunit;

namespace FTM.UI.Common.Tests
{
	/// <summary>The embedded browsers: how a script call is written.</summary>
	public class BrowserTests
	{
		[Fact]
		public void ScriptArgumentsAreScriptLiterals()
		{
			Assert.Equal("'a\\u0027b'", WebView2Helper.NormalizeParameter("a'b"));
			Assert.Equal("true", WebView2Helper.NormalizeParameter(true));
			Assert.Equal("1.5", WebView2Helper.NormalizeParameter(1.5));
			Assert.Null(WebView2Helper.NormalizeParameter(null));
		}
	}
}
