using System.Linq;
using Xunit;

namespace FTM.UI.Common.Tests
{
	/// <summary>The embedded browsers (job H5): how a script call is written.</summary>
	public class BrowserTests
	{
		/// <summary>The places browser's InvokeScript joins its arguments so: f('a',null,true).</summary>
		[Fact]
		public void PlacesBrowserScriptCallKeepsNullArgumentsInPlace()
		{
			object[] args = { "a", null, true };
			Assert.Equal("f('a',null,true)", "f(" + string.Join(",", args.Select(WebView2Helper.NormalizeParameterWithNull)) + ")");
		}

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
