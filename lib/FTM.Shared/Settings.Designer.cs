namespace FTM.Shared
{
	/// <summary>
	/// Program settings shared by the modules, kept per user by ApplicationSettingsBase.
	/// </summary>
	[global::System.Configuration.SettingsProvider(typeof(global::System.Configuration.LocalFileSettingsProvider))]
	public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
	{
		private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

		public static Settings Default
		{
			get { return defaultInstance; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool AutoBackup
		{
			get { return ((bool)(this["AutoBackup"])); }
			set { this["AutoBackup"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool AutoCheckForUpdates
		{
			get { return ((bool)(this["AutoCheckForUpdates"])); }
			set { this["AutoCheckForUpdates"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool AutoRINPersonEnabled
		{
			get { return ((bool)(this["AutoRINPersonEnabled"])); }
			set { this["AutoRINPersonEnabled"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool AutoRINUnionEnabled
		{
			get { return ((bool)(this["AutoRINUnionEnabled"])); }
			set { this["AutoRINUnionEnabled"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool AutoSearch
		{
			get { return ((bool)(this["AutoSearch"])); }
			set { this["AutoSearch"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool AutoSearchExcludeMemberTrees
		{
			get { return ((bool)(this["AutoSearchExcludeMemberTrees"])); }
			set { this["AutoSearchExcludeMemberTrees"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("224, 224, 224")]
		public global::System.Drawing.Color BackgroundPanel
		{
			get { return ((global::System.Drawing.Color)(this["BackgroundPanel"])); }
			set { this["BackgroundPanel"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("230, 120, 20")]
		public global::System.Drawing.Color ButtonOrangeDarkDark
		{
			get { return ((global::System.Drawing.Color)(this["ButtonOrangeDarkDark"])); }
			set { this["ButtonOrangeDarkDark"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("250, 165, 60")]
		public global::System.Drawing.Color ButtonOrangeDarkLight
		{
			get { return ((global::System.Drawing.Color)(this["ButtonOrangeDarkLight"])); }
			set { this["ButtonOrangeDarkLight"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("255, 200, 120")]
		public global::System.Drawing.Color ButtonOrangeLightDark
		{
			get { return ((global::System.Drawing.Color)(this["ButtonOrangeLightDark"])); }
			set { this["ButtonOrangeLightDark"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("255, 235, 200")]
		public global::System.Drawing.Color ButtonOrangeLightLight
		{
			get { return ((global::System.Drawing.Color)(this["ButtonOrangeLightLight"])); }
			set { this["ButtonOrangeLightLight"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool ChangeSpousalRelationshipStatus
		{
			get { return ((bool)(this["ChangeSpousalRelationshipStatus"])); }
			set { this["ChangeSpousalRelationshipStatus"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0")]
		public int ColorScheme
		{
			get { return ((int)(this["ColorScheme"])); }
			set { this["ColorScheme"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("240, 240, 240")]
		public global::System.Drawing.Color ControlColor
		{
			get { return ((global::System.Drawing.Color)(this["ControlColor"])); }
			set { this["ControlColor"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("200, 200, 200")]
		public global::System.Drawing.Color ControlDarkColor
		{
			get { return ((global::System.Drawing.Color)(this["ControlDarkColor"])); }
			set { this["ControlDarkColor"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("160, 160, 160")]
		public global::System.Drawing.Color ControlDarkDarkColor
		{
			get { return ((global::System.Drawing.Color)(this["ControlDarkDarkColor"])); }
			set { this["ControlDarkDarkColor"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("250, 250, 250")]
		public global::System.Drawing.Color ControlLightColor
		{
			get { return ((global::System.Drawing.Color)(this["ControlLightColor"])); }
			set { this["ControlLightColor"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0, 0, 0")]
		public global::System.Drawing.Color ControlTextColor
		{
			get { return ((global::System.Drawing.Color)(this["ControlTextColor"])); }
			set { this["ControlTextColor"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("96, 96, 96")]
		public global::System.Drawing.Color ControlTextSoft
		{
			get { return ((global::System.Drawing.Color)(this["ControlTextSoft"])); }
			set { this["ControlTextSoft"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool CropImages
		{
			get { return ((bool)(this["CropImages"])); }
			set { this["CropImages"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string CurrentProject
		{
			get { return ((string)(this["CurrentProject"])); }
			set { this["CurrentProject"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("d Mmm yyyy")]
		public string DateOutputFormatString
		{
			get { return ((string)(this["DateOutputFormatString"])); }
			set { this["DateOutputFormatString"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0")]
		public int DefaultWS
		{
			get { return ((int)(this["DefaultWS"])); }
			set { this["DefaultWS"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool DisplayFactMedia
		{
			get { return ((bool)(this["DisplayFactMedia"])); }
			set { this["DisplayFactMedia"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool DisplayFactNotes
		{
			get { return ((bool)(this["DisplayFactNotes"])); }
			set { this["DisplayFactNotes"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool DisplayFastFieldsForDescriptions
		{
			get { return ((bool)(this["DisplayFastFieldsForDescriptions"])); }
			set { this["DisplayFastFieldsForDescriptions"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool DisplayFastFieldsForMasterSources
		{
			get { return ((bool)(this["DisplayFastFieldsForMasterSources"])); }
			set { this["DisplayFastFieldsForMasterSources"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool DisplayFastFieldsForNames
		{
			get { return ((bool)(this["DisplayFastFieldsForNames"])); }
			set { this["DisplayFastFieldsForNames"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool DisplayFastFieldsForPlaces
		{
			get { return ((bool)(this["DisplayFastFieldsForPlaces"])); }
			set { this["DisplayFastFieldsForPlaces"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool DisplayImprobableDataWarnings
		{
			get { return ((bool)(this["DisplayImprobableDataWarnings"])); }
			set { this["DisplayImprobableDataWarnings"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool DisplayInformationalStatus
		{
			get { return ((bool)(this["DisplayInformationalStatus"])); }
			set { this["DisplayInformationalStatus"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool DisplayNonCriticalWarnings
		{
			get { return ((bool)(this["DisplayNonCriticalWarnings"])); }
			set { this["DisplayNonCriticalWarnings"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool DisplayUnrecognizedPlaceNameWarning
		{
			get { return ((bool)(this["DisplayUnrecognizedPlaceNameWarning"])); }
			set { this["DisplayUnrecognizedPlaceNameWarning"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool DoNotShowCompanionGuideOffer
		{
			get { return ((bool)(this["DoNotShowCompanionGuideOffer"])); }
			set { this["DoNotShowCompanionGuideOffer"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("Broadband")]
		public global::FTM.Shared.FileDownloader.DownloadConnectionSpeed DownloadConnectionSpeed
		{
			get { return ((global::FTM.Shared.FileDownloader.DownloadConnectionSpeed)(this["DownloadConnectionSpeed"])); }
			set { this["DownloadConnectionSpeed"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string ExcludedCountry
		{
			get { return ((string)(this["ExcludedCountry"])); }
			set { this["ExcludedCountry"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("128, 128, 128")]
		public global::System.Drawing.Color GrayTextColor
		{
			get { return ((global::System.Drawing.Color)(this["GrayTextColor"])); }
			set { this["GrayTextColor"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("80, 80, 80")]
		public global::System.Drawing.Color GrayTextColorDark
		{
			get { return ((global::System.Drawing.Color)(this["GrayTextColorDark"])); }
			set { this["GrayTextColorDark"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0")]
		public long GuidanceSettingShown
		{
			get { return ((long)(this["GuidanceSettingShown"])); }
			set { this["GuidanceSettingShown"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool IsFamilyPanelOpen
		{
			get { return ((bool)(this["IsFamilyPanelOpen"])); }
			set { this["IsFamilyPanelOpen"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool IsPeopleIndexOpen
		{
			get { return ((bool)(this["IsPeopleIndexOpen"])); }
			set { this["IsPeopleIndexOpen"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("1033")]
		public int LanguageLCID
		{
			get { return ((int)(this["LanguageLCID"])); }
			set { this["LanguageLCID"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool LargeFonts
		{
			get { return ((bool)(this["LargeFonts"])); }
			set { this["LargeFonts"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0")]
		public int LastUsedWS
		{
			get { return ((int)(this["LastUsedWS"])); }
			set { this["LastUsedWS"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool LDSSupport
		{
			get { return ((bool)(this["LDSSupport"])); }
			set { this["LDSSupport"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("700, 500")]
		public global::System.Drawing.Size MediaLinkToPersonPlaceDialogSize
		{
			get { return ((global::System.Drawing.Size)(this["MediaLinkToPersonPlaceDialogSize"])); }
			set { this["MediaLinkToPersonPlaceDialogSize"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0")]
		public int MergeDefault
		{
			get { return ((int)(this["MergeDefault"])); }
			set { this["MergeDefault"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool NameOptionsUseAKA
		{
			get { return ((bool)(this["NameOptionsUseAKA"])); }
			set { this["NameOptionsUseAKA"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool NameOptionsUseAKAAdditionalEntry
		{
			get { return ((bool)(this["NameOptionsUseAKAAdditionalEntry"])); }
			set { this["NameOptionsUseAKAAdditionalEntry"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool NameOptionsUseMarriedName
		{
			get { return ((bool)(this["NameOptionsUseMarriedName"])); }
			set { this["NameOptionsUseMarriedName"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool NameOptionsUseTitle
		{
			get { return ((bool)(this["NameOptionsUseTitle"])); }
			set { this["NameOptionsUseTitle"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string ProjectFolder
		{
			get { return ((string)(this["ProjectFolder"])); }
			set { this["ProjectFolder"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string PublishPrinterDriver
		{
			get { return ((string)(this["PublishPrinterDriver"])); }
			set { this["PublishPrinterDriver"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string SCldPD
		{
			get { return Unprotect((string)(this["SCldPD"])); }
			set { this["SCldPD"] = Protect(value); }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string SCldUN
		{
			get { return ((string)(this["SCldUN"])); }
			set { this["SCldUN"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool ShowBackupWarningDialog
		{
			get { return ((bool)(this["ShowBackupWarningDialog"])); }
			set { this["ShowBackupWarningDialog"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool ShowFamilySearchPossibleMatches
		{
			get { return ((bool)(this["ShowFamilySearchPossibleMatches"])); }
			set { this["ShowFamilySearchPossibleMatches"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool ShowFilterNotSaveDialog
		{
			get { return ((bool)(this["ShowFilterNotSaveDialog"])); }
			set { this["ShowFilterNotSaveDialog"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool ShowPersonTab
		{
			get { return ((bool)(this["ShowPersonTab"])); }
			set { this["ShowPersonTab"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool ShowSearchHelp
		{
			get { return ((bool)(this["ShowSearchHelp"])); }
			set { this["ShowSearchHelp"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool ShowStickyNotes
		{
			get { return ((bool)(this["ShowStickyNotes"])); }
			set { this["ShowStickyNotes"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool ShowSyncWeatherBadge
		{
			get { return ((bool)(this["ShowSyncWeatherBadge"])); }
			set { this["ShowSyncWeatherBadge"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("Warn")]
		public global::MyFamily.Shared.DataChecker.TextInQuotesWarning TextInQuotes
		{
			get { return ((global::MyFamily.Shared.DataChecker.TextInQuotesWarning)(this["TextInQuotes"])); }
			set { this["TextInQuotes"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("Warn")]
		public global::MyFamily.Shared.DataChecker.TitleInNameFactWarning TitleInNameFact
		{
			get { return ((global::MyFamily.Shared.DataChecker.TitleInNameFactWarning)(this["TitleInNameFact"])); }
			set { this["TitleInNameFact"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("255, 255, 225")]
		public global::System.Drawing.Color TreePersonHoverHints
		{
			get { return ((global::System.Drawing.Color)(this["TreePersonHoverHints"])); }
			set { this["TreePersonHoverHints"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool TreeVaultStoreCredentional
		{
			get { return ((bool)(this["TreeVaultStoreCredentional"])); }
			set { this["TreeVaultStoreCredentional"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool UseChromium
		{
			get { return ((bool)(this["UseChromium"])); }
			set { this["UseChromium"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool UseMediaCaptionInsteadOfFilename
		{
			get { return ((bool)(this["UseMediaCaptionInsteadOfFilename"])); }
			set { this["UseMediaCaptionInsteadOfFilename"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool UsePlaceAuthority
		{
			get { return ((bool)(this["UsePlaceAuthority"])); }
			set { this["UsePlaceAuthority"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool UseSystemColors
		{
			get { return ((bool)(this["UseSystemColors"])); }
			set { this["UseSystemColors"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0, 0, 0")]
		public global::System.Drawing.Color WindowTextColor
		{
			get { return ((global::System.Drawing.Color)(this["WindowTextColor"])); }
			set { this["WindowTextColor"] = value; }
		}
	}
}
