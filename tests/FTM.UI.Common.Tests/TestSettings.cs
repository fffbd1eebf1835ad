using System.Linq;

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
			// Each run starts from the settings' defaults, as on a new machine: the hosts the tests
			// close save the settings the tests change (a sort column, a language).
			foreach (System.Configuration.ApplicationSettingsBase settings in new Module(null).Settings.Append(FTM.Shared.Settings.Default))
				foreach (System.Configuration.SettingsProperty property in settings.Properties)
					if (!property.IsReadOnly)
						settings[property.Name] = new System.Configuration.SettingsPropertyValue(property).PropertyValue;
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
