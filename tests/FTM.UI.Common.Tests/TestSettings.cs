// The program has one open tree and one UI thread at a time (CommandManager.Current, the WinForms
// forms): its tests run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace FTM.UI.Common.Tests
{
	internal static class TestSettings
	{
		/// <summary>
		/// Windows of earlier tests leave pool threads waiting (a status banner's queue waits for a
		/// window that is gone): the pool makes new threads at once rather than one by one, so a
		/// later test's worker or awaited call does not wait for them.
		/// </summary>
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Initialize()
		{
			System.Threading.ThreadPool.SetMinThreads(64, 64);
		}
	}
}

namespace System.Runtime.CompilerServices
{
	/// <summary>The compiler's module initializer attribute, which .NET Framework lacks.</summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = false)]
	internal sealed class ModuleInitializerAttribute : Attribute
	{
	}
}
