namespace FTM.UI.Common
{
	using Microsoft.Practices.CompositeUI;
	using Microsoft.Practices.ObjectBuilder;
	using Microsoft.Practices.SmartClient.Library;
	using FTM.UI.Common.Properties;

	/// <summary>
	/// Initializes the composite UI module when loaded.
	/// </summary>
	public class Module :
		MyModule
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FTM.UI.Common.Module"/> class.
		/// </summary>
		/// <param name="rootWorkItem">
		/// The root work item of the activity.
		/// </param>
		/// <remarks>
		/// Marking this constructor with an attribute and requesting the root work item as a parameter
		/// allows the construction of the module to result in running a controller.
		/// A module can have more than one constructor.  If so, then any constructor marked with the
		/// <see cref="InjectionConstructorAttribute"/> is considered the constructor used to
		/// instantiate the module.
		/// </remarks>
		[InjectionConstructor]
		public Module(
			[ServiceDependency] WorkItem rootWorkItem)
			: base(rootWorkItem)
		{
		}

		/// <summary>
		/// Called by composite UI framework to load the module.
		/// </summary>
		/// <remarks>
		/// The module loading infrastructure of the composite UI application block provides an
		/// extension point to configure workspaces, operation handlers, work item types,
		/// services, and event handlers for the types discovered in the module assembly.
		/// </remarks>
		public override void Load()
		{
			base.Load();
			// The controller work item is a child of the root work item and is run at once, so it
			// lives as long as the root.
			this._rootWorkItem.WorkItems.AddNew<ControlledWorkItem<ModuleController>>().Run();
		}
		public override System.Configuration.ApplicationSettingsBase[] Settings
		{
			get
			{
				// Settings this module hands to the base class; a settings class left out of this
				// array is not among the module's settings.
				return new System.Configuration.ApplicationSettingsBase[] { Common.Properties.Settings.Default, Common.Properties.DateSettings.Default };
			}
		}
	}
}
