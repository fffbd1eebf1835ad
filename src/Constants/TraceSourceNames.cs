/*
 * Holds string name constants grouped by kind (trace sources, layout zones, state members and
 * commands), plus one enum of workspaces. Nothing here runs, and every member is a compile-time
 * constant. C# copies each value into any assembly that uses it, so a changed value only reaches
 * that assembly once it is rebuilt. StateMemberNames and CommandNames extend shared base classes,
 * so callers also reach the base members through them. Code that compares these strings sees the
 * value, not the member name, so the value is what must stay stable.
 */
namespace FTM.UI.Common.Constants
{
    /// <summary>
    /// Container for all FTM trace source names.
    /// </summary>
    public class TraceSourceNames
    {
        /// <summary>
        /// Each value here repeats its member name exactly, so a trace source name reads the same
        /// whether taken from the constant or from its text.
        /// </summary>
        public const string People = "People";
        public const string Places = "Places";
        public const string Media = "Media";
        public const string Sources = "Sources";
        public const string Publish = "Publish";
        public const string Research = "Research";
        public const string MiniNav = "MiniNav";
        public const string RelationshipCalculator = "RelationshipCalculator";
    }

    /// <summary>
    /// Container for all FTM zone names.
    /// </summary>
    public class ZoneNames
    {
        /// <summary>
        /// Values are lower camel case with a zone prefix, unlike the member names. The @ verbatim
        /// prefix changes nothing, because none of these strings holds a backslash or a quote.
        /// </summary>
        public const string ZoneButtons = @"zoneButtons";
        public const string ZoneCenter = @"zoneCenter";
        public const string ZoneMiniNav = @"zoneMiniNav";
        public const string ZoneBottom = @"zoneBottom";
        public const string ZoneTopRight = @"zoneTopRight";
        public const string ZoneBottomRight = @"zoneBottomRight";
    }

    /// <summary>
    /// Container for all FTM State member names.
    /// </summary>
    public class StateMemberNames : FTM.Shared.Constants.StateMemberNames
    {
        /// <summary>
        /// The class derives from the shared StateMemberNames, so these four names add to the
        /// shared set. A constant declared here with the same name as a base constant would hide
        /// the base one.
        /// </summary>
        public const string TreeDashBoardView = "TreeDashBoardView";            // For tracking the most recently used Tree Dashboard view.
        public const string HistoricalWeatherFact = "HistoricalWeatherFact";    // Retrieved from the properties file
        public const string ServerMaintenanceURL = "ServerMaintenanceURL";      // We need this information to redirect the URL to the server maintenance page
        public const string IsServerMaintenance = "IsServerMaintenance";      // Check whether the server is down or not.
    }

    /// <summary>
    /// Container for all FTM command names.
    /// </summary>
    public class CommandNames : FTM.Shared.Constants.CommandNames
    {
        /// <summary>
        /// This enum is nested in CommandNames but is not a string constant. With no explicit
        /// values, Tree is 0 and Person is 1, so reordering or inserting members changes the
        /// numbers behind any stored or compared value.
        /// </summary>
        public enum PeopleWorkspace
        {
            Tree,
            Person
        }
        /// <summary>
        /// From here on each command is a string, and most values repeat their member name. Checked
        /// one by one, no two string constants declared in this class share a value.
        /// OpenFtmDatabase is still a prefix of OpenFtmDatabaseNewWindow, so a match must compare
        /// whole strings.
        /// </summary>
        public const string OpenFtmDatabase = "OpenFtmDatabase";
        public const string OpenFtmDatabaseNewWindow = "OpenFtmDatabaseNewWindow";
        public const string OpenFtmDialog = "OpenFtmDialog";
        public const string OpenTreeDashBoard = "OpenTreeDashBoard";
        public const string FindOriginalTree = "FindOriginalTree";
        public const string HideTreeDashBoard = "HideTreeDashBoard";
        public const string CloseFtmDatabase = "CloseFtmDatabase";
        public const string BackupFtmDatabase = "BackupFtmDatabase";
        public const string RestoreFtmDatabase = "RestoreFtmDatabase";
        public const string PrivatizeFile = "PrivatizeFile";
        public const string CreateNewDatabase = "CreateNewDatabase";
        public const string ImportNewDatabase = "ImportNewDatabase";
        public const string DownloadNewDatabase = "DownloadNewDatabase";
        public const string CloudSync = "CloudSync"; // For Cloud downloads
        public const string DownloadFamilySearch = "DownloadFamilySearch"; // For direct import from FamilySearch
        /// <summary>
        /// Export, Merge and QuickMerge break the name-equals-value pattern because their values
        /// carry a File part. A text search for Export finds the member but not the value
        /// FileExport.
        /// </summary>
        public const string Export = "FileExport";
        public const string Merge = "FileMerge";
        public const string QuickMerge = "QuickFileMerge";
        public const string ImportBooks = "ImportBooks";
        public const string QuickFindDuplicatePeople = "QuickFindDuplicatePeople";
        public const string FindDuplicatePeople = "FindDuplicatePeople";
        public const string FindExactDuplicatePeople = "FindExactDuplicatePeople";
        public const string MergeDuplicateFacts = "MergeDuplicateFacts";
        public const string ManageTreeVault = "ManageTreeVault";
        public const string RegisterTreeVault = "RegisterTreeVault";
        public const string ManageTreeVaultSubscription = "ManageTreeVaultSubscription";
        public const string EnableTreeVault = "EnableTreeVault";
        public const string RegistrationWithFenbera = "RegistrationWithFenbera";
        public const string LoginWindowTreeVault = "LoginWindowTreeVault";
        public const string LogoutTreeVault = "LogoutTreeVault";
        public const string ConnectToFamilySearch = "ConnectToFamilySearch";
        /// <summary>
        /// To start instrumentation collection after backendsync completed.
        /// </summary>
        public const string InstrumentationOptInOut = "InstrumentationOptInOut";
        public const string UploadToFenbera = "UploadToFenbera";
        public const string DownloadFromFenbera = "DownloadFromFenbera";
        public const string InitialSyncToFenbera = "InitialSyncToFenbera";
        /// <summary>
        /// IncrementalSyncDown is a prefix of both the OnStartup and OnShutdown values. A
        /// StartsWith test for IncrementalSyncDown would therefore match all three, while an exact
        /// comparison keeps them apart.
        /// </summary>
        public const string IncrementalSyncDown = "IncrementalSyncDown";
        public const string IncrementalSyncDownOnStartup = "IncrementalSyncDownOnStartup";
        public const string IncrementalSyncDownOnShutdown = "IncrementalSyncDownOnShutdown";
        public const string UploadToFenberaPress = "UploadToFenberaPress";
        public const string RenameFtmDatabase = "RenameFtmDatabase";
        public const string DeleteFtmDatabase = "DeleteFtmDatabase";
        public const string Back = "Back";
        public const string Forward = "Forward";
        public const string ExitApplication = "ExitApplication";
        public const string Preferences = "Preferences";

        // Plan workspace
        public const string Plan_View = "Plan_View";
        /// <summary>
        /// View names nest by underscore: Plan_View, then Plan_View_Current, then
        /// Plan_View_Current_Tasks. Each longer value extends the text of the shorter one, so a
        /// deeper view keeps its parent as a prefix.
        /// </summary>
        public const string Plan_View_Current = "Plan_View_Current";
        public const string Plan_View_Current_Tasks = "Plan_View_Current_Tasks";

        /// <summary>
        /// People_ViewPerson_Facts, _SwitchToFacts, _Timeline and _Relationships all extend
        /// People_ViewPerson, whose own text begins with People_View. Places, Media, Sources and
        /// Publish repeat that shape with their own prefix.
        /// </summary>
        public const string People_View = "People_View";
        public const string People_ViewFamily = "People_ViewFamily";
        public const string People_ViewPerson = "People_ViewPerson";
        public const string People_ViewPerson_Facts = "People_ViewPerson_Facts";
        public const string People_ViewPerson_SwitchToFacts = "People_ViewPerson_SwitchToFacts";
        public const string People_ViewPerson_Timeline = "People_ViewPerson_Timeline";
        public const string People_ViewPerson_Relationships = "People_ViewPerson_Relationships";
        public const string Places_View = "Places_View";
        public const string Media_View = "Media_View";
        public const string Media_ViewCollection = "Media_ViewCollection";
        public const string Media_ViewDetails = "Media_ViewDetails";
        public const string Sources_View = "Sources_View";
        public const string Sources_View_AllSourceCitations = "Sources_View_AllSourceCitations";
        public const string Publish_View = "Publish_View";
        public const string Publish_ViewCollection = "Publish_ViewCollection";
        public const string Publish_ViewDetails = "Publish_ViewDetails";

        // Research
        public const string Research_View = "Research_View";

        // Tree Sharing
        public const string TreeSharing_View = "TreeSharing_View";
        /// <summary>
        /// Every tree sharing value starts with TreeSharing_ followed by a single segment, so these
        /// five do not nest inside one another the way the Plan and People views do.
        /// </summary>
        public const string TreeSharing_Prospects = "TreeSharing_Prospects";
        public const string TreeSharing_Guests = "TreeSharing_Guests";
        public const string TreeSharing_Invitation = "TreeSharing_Invitation";
        public const string TreeSharing_Match = "TreeSharing_Match";
        public const string TreeSharing_StickyNotes = "TreeSharing_StickyNotes";

        /// <summary>
        /// Member name and value differ here: ActivateMoreLink holds ViewMoreLink. Code comparing
        /// against the text must therefore use this constant rather than the member name.
        /// </summary>
        public const string ActivateMoreLink = "ViewMoreLink";
        public const string AddFather = "AddFather";
        public const string AddMother = "AddMother";
        public const string AddSpouse = "AddSpouse";
        public const string AddChild = "AddChild";
        /// <summary>
        /// The member name and the value are spelled differently. The value AddUnrelatedPerson is
        /// what any comparison sees, and renaming the member alone leaves it unchanged.
        /// </summary>
        public const string AddUnreleatedPerson = "AddUnrelatedPerson";
        public const string SetAsHomePerson = "SetAsHomePerson";
        public const string SetAsYourself = "SetAsYourself";
        public const string SelectHomePerson = "SelectHomePerson";
        public const string IndexOfIndividuals = "IndexOfIndividuals";
        public const string AttachSpouse = "AttachSpouse";
        public const string AttachFather = "AttachFather";
        public const string AttachMother = "AttachMother";
        public const string AttachChild = "AttachChild";
        public const string DetachPerson = "DetachPerson";
        public const string AddNewPicture = "AddNewPicture";
        public const string LinkToExistingPicture = "LinkToExistingPicture";
        public const string AddOrLinkToExistingPicture = "AddOrLinkToExistingPicture";
        public const string ViewPicture = "ViewPicture";
        public const string DoNotShowPicture = "DoNotShowPicture";
        public const string RefreshThumbnail = "RefreshThumbnail";
        public const string EditPicture = "EditPicture";
        public const string EditRelationship = "EditRelationship";
        public const string DeletePersonSilent = "DeletePersonSilent";
        public const string DeleteSelectedPersons = "DeleteSelectedPersons";
        public const string DeleteSelectedPersonsSilent = "DeleteSelectedPersonsSilent";
        public const string ConvertNames = "ConvertNames";
        public const string SortChildrenByBirth = "SortChildrenByBirth";
        public const string SortRelationships = "SortRelationships";
        public const string EditManageFacts = "EditManageFacts";
        public const string LaunchManageHistoricalEvents = "LaunchManageHistoricalEvents";
        public const string LaunchRelationshipCalculator = "LaunchRelationshipCalculator";
        public const string LaunchAgeCalculator = "LaunchAgeCalculator";
        public const string LaunchSoundexCalculator = "LaunchSoundexCalculator";
        /// <summary>
        /// These four Launch values use verbatim @ strings. They still compare equal to the same
        /// text written without @, since none of them contains an escape.
        /// </summary>
        public const string LaunchBackupDialog = @"LaunchBackupDialog";
        public const string LaunchUserInfoDialog = @"LaunchUserInfoDialog";
        public const string LaunchFileCompacter = @"LaunchFileCompacter";
        public const string LaunchFileStatisticsDialog = @"LaunchFileStatisticsDialog";
        public const string SourceDeleteSource = "SourceDeleteSource";
        public const string SourceDeleteMultipleSources = "SourceDeleteMultipleSources";
        public const string AddPlace = "AddPlace";
        public const string AddPersonBookmark = "AddPersonBookmark";
        public const string DeletePersonBookmark = "DeletePersonBookmark";
        public const string MergeIndividuals = "MergeIndividuals";
        public const string ExportBranch = "ExportBranch";

        public const string FsLogout = "FsLogout";
        public const string Login = "Login";
        public const string DashboardOptions = "DashboardOptions";
        public const string CheckForWebUpdate = "CheckForWebUpdate";
        public const string LaunchGettingStartedTutorial = "LaunchGettingStartedTutorial";
        public const string LaunchTechSupport = "LaunchTechSupport";
        public const string LaunchTreeVault = "LaunchTreeVault";
        public const string LaunchTreeVaultSettings = "LaunchTreeVaultSettings";
        public const string TreeVaultRegistrationConnected = "TreeVaultRegistrationConnected";
        public const string ActivateSubscription = "ActivateSubscription";
        /// <summary>
        /// The value begins with a capital RE while the member is spelled Reupload. An ordinal,
        /// case-sensitive comparison against ReuploadToTreeVault would not match, so the value must
        /// be used through the constant.
        /// </summary>
        public const string ReuploadToTreeVault = @"REUploadToTreeVault";

        public const string TV2WelcomeWizardDialog = "TV2WelcomeWizardDialog";
        public const string Undo = "Undo";
        public const string Redo = "Redo";
        public const string FindReplace = "FindReplace";
        public const string FindIndividual = "FindIndividual";
        public const string GlobalSpellCheck = "GlobalSpellCheck";
        public const string UnlinkTrees = "UnlinkTrees";
        public const string SyncOptions = "SyncOptions";
        public const string ShowSyncIsInvalidDialog = "ShowSyncIsInvalidDialog";
        public const string ShowPrintOptions = "ShowPrintOptions";
        public const string FamilySearchConnectPerson = "FamilySearchConnectPerson";
        public const string FamilySearchDisconnectPerson = "FamilySearchDisconnectPerson";
        public const string FamilySearchViewPersonDetails = "FamilySearchViewPersonDetails";
        public const string FamilySearchViewPersonOrdinances = "FamilySearchViewPersonOrdinances";
        public const string FamilySearchAddRelatives = "FamilySearchAddRelatives";
        public const string FamilySearchComparePersonDetails = "FamilySearchComparePersonDetails";
        public const string FamilySearchUpdateOrdinances = "FamilySearchUpdateOrdinances";
        public const string ViewFamilySearchOrdinanceRequest = "ViewFamilySearchOrdinanceRequest";
        public const string ViewFamilySearchOrdinanceMenuRequest = "ViewFamilySearchOrdinanceMenuRequest";
        public const string FamilySearchSignOut = "FamilySearchSignOut";
        public const string ViewFamilySearchPersonHint = "ViewFamilySearchPersonHint";
        public const string UnMatchPerson = "UnMatchPerson";
        public const string MatchPerson = "MatchPerson";
        /// <summary>
        /// The four cloud values share the JaltalorCloud prefix, and CreateBackup is a prefix of
        /// CreateBackupFileName. A prefix test for the backup command would also accept the file
        /// name command.
        /// </summary>
        public const string JaltalorCloudDownloadTree = "JaltalorCloudDownloadTree";
        public const string JaltalorCloudSyncNow = "JaltalorCloudSyncNow";
        public const string JaltalorCloudCreateBackup = "JaltalorCloudCreateBackup";
        public const string JaltalorCloudCreateBackupFileName = "JaltalorCloudCreateBackupFileName";
        // DNA commands from JaltaLor
        public const string DnaGetMatches = "DnaGetMatches";
        public const string DnaGetKit = "DnaGetKit";
        public const string DnaGetCc7 = "DnaGetCc7";

        public const string UserDecisionRequired = "UserDecisionRequired";

        public const string InviteGuestIntro = "InviteGuestIntro";
        /// <summary>
        /// ShowInviteGuestIntro ends with the full text of InviteGuestIntro, so a suffix or
        /// contains test for the shorter value also matches the longer one.
        /// </summary>
        public const string ShowInviteGuestIntro = "ShowInviteGuestIntro";
        public const string OpenResourceCenter = "OpenResourceCenter";
        // To open the Co-Pilot 2024 tooltip box
        public const string OpenCoPilot2024 = "OpenCoPilot2024";

        // enable the disable the master UI in MiniFTM mode
        public const string EnableUI = "EnableUI";
        /// <summary>
        /// This is the last constant of the class. A command added after it keeps the rule that its
        /// value differs from every value above and from any same-named base member it would
        /// otherwise hide.
        /// </summary>
        public const string DisableUI = "DisableUI";

    }
}
