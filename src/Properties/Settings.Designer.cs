namespace FTM.UI.Common.Properties
{
	/// <summary>
	/// User settings of the module, kept per user by ApplicationSettingsBase.
	/// </summary>
	[global::System.Configuration.SettingsProvider(typeof(global::System.Configuration.LocalFileSettingsProvider))]
	internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
	{
		private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

		public static Settings Default
		{
			get { return defaultInstance; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string ChangeLogHistoryRecordGroup
		{
			get { return ((string)(this["ChangeLogHistoryRecordGroup"])); }
			set { this["ChangeLogHistoryRecordGroup"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("400")]
		public int FindPlaceDialogHeight
		{
			get { return ((int)(this["FindPlaceDialogHeight"])); }
			set { this["FindPlaceDialogHeight"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("500")]
		public int FindPlaceDialogWidth
		{
			get { return ((int)(this["FindPlaceDialogWidth"])); }
			set { this["FindPlaceDialogWidth"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0")]
		public int LinksSortColumn
		{
			get { return ((int)(this["LinksSortColumn"])); }
			set { this["LinksSortColumn"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string PeopleCollectionListViewColumnWidths
		{
			get { return ((string)(this["PeopleCollectionListViewColumnWidths"])); }
			set { this["PeopleCollectionListViewColumnWidths"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool PeopleIndexColorCoding
		{
			get { return ((bool)(this["PeopleIndexColorCoding"])); }
			set { this["PeopleIndexColorCoding"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("1")]
		public int PeopleIndexData
		{
			get { return ((int)(this["PeopleIndexData"])); }
			set { this["PeopleIndexData"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool PeopleIndexDataYearOnly
		{
			get { return ((bool)(this["PeopleIndexDataYearOnly"])); }
			set { this["PeopleIndexDataYearOnly"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool PeopleIndexFSID
		{
			get { return ((bool)(this["PeopleIndexFSID"])); }
			set { this["PeopleIndexFSID"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool PeopleIndexHints
		{
			get { return ((bool)(this["PeopleIndexHints"])); }
			set { this["PeopleIndexHints"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool PeopleIndexStickyNotes
		{
			get { return ((bool)(this["PeopleIndexStickyNotes"])); }
			set { this["PeopleIndexStickyNotes"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0")]
		public int TaskSortColumn
		{
			get { return ((int)(this["TaskSortColumn"])); }
			set { this["TaskSortColumn"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string TaskTabViewColumnWidths
		{
			get { return ((string)(this["TaskTabViewColumnWidths"])); }
			set { this["TaskTabViewColumnWidths"] = value; }
		}
	}
}
