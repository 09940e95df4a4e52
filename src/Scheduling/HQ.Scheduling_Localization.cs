namespace HQ.Scheduling {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class SchedulingLocalization {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SchedulingLocalization() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("HQ.Scheduling.SchedulingLocalization", typeof(SchedulingLocalization).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string s_ActualShifts {
            get {
                return ResourceManager.GetString("s_ActualShifts", resourceCulture);
            }
        }
        
        internal static string s_AddGuard {
            get {
                return ResourceManager.GetString("s_AddGuard", resourceCulture);
            }
        }
        
        internal static string s_AddGuardTitle {
            get {
                return ResourceManager.GetString("s_AddGuardTitle", resourceCulture);
            }
        }
        
        internal static string s_AddrListed {
            get {
                return ResourceManager.GetString("s_AddrListed", resourceCulture);
            }
        }
        
        internal static string s_AllClients {
            get {
                return ResourceManager.GetString("s_AllClients", resourceCulture);
            }
        }
        
        internal static string s_AllContracts {
            get {
                return ResourceManager.GetString("s_AllContracts", resourceCulture);
            }
        }
        
        internal static string s_AllDivisions {
            get {
                return ResourceManager.GetString("s_AllDivisions", resourceCulture);
            }
        }
        
        internal static string s_ASAdded {
            get {
                return ResourceManager.GetString("s_ASAdded", resourceCulture);
            }
        }
        
        internal static string s_ASUpdated {
            get {
                return ResourceManager.GetString("s_ASUpdated", resourceCulture);
            }
        }
        
        internal static string s_Authorization {
            get {
                return ResourceManager.GetString("s_Authorization", resourceCulture);
            }
        }
        
        internal static string s_Cancel {
            get {
                return ResourceManager.GetString("s_Cancel", resourceCulture);
            }
        }
        
        internal static string s_CancelAllAssignments {
            get {
                return ResourceManager.GetString("s_CancelAllAssignments", resourceCulture);
            }
        }
        
        internal static string s_CancelAllAssignmentsTitle {
            get {
                return ResourceManager.GetString("s_CancelAllAssignmentsTitle", resourceCulture);
            }
        }
        
        internal static string s_CancelAllAssingments {
            get {
                return ResourceManager.GetString("s_CancelAllAssingments", resourceCulture);
            }
        }
        
        internal static string s_CancelAssignmentConf {
            get {
                return ResourceManager.GetString("s_CancelAssignmentConf", resourceCulture);
            }
        }
        
        internal static string s_Cancelled {
            get {
                return ResourceManager.GetString("s_Cancelled", resourceCulture);
            }
        }
        
        internal static string s_CancelShift {
            get {
                return ResourceManager.GetString("s_CancelShift", resourceCulture);
            }
        }
        
        internal static string s_CancelShiftConf {
            get {
                return ResourceManager.GetString("s_CancelShiftConf", resourceCulture);
            }
        }
        
        internal static string s_CancelShiftConfTitle {
            get {
                return ResourceManager.GetString("s_CancelShiftConfTitle", resourceCulture);
            }
        }
        
        internal static string s_CancOrRestoreTitle {
            get {
                return ResourceManager.GetString("s_CancOrRestoreTitle", resourceCulture);
            }
        }
        
        internal static string s_CannotAssignEmp {
            get {
                return ResourceManager.GetString("s_CannotAssignEmp", resourceCulture);
            }
        }
        
        internal static string s_CannotCancelAssignment {
            get {
                return ResourceManager.GetString("s_CannotCancelAssignment", resourceCulture);
            }
        }
        
        internal static string s_CannotCancelShift {
            get {
                return ResourceManager.GetString("s_CannotCancelShift", resourceCulture);
            }
        }
        
        internal static string s_CannotClearAssignment {
            get {
                return ResourceManager.GetString("s_CannotClearAssignment", resourceCulture);
            }
        }
        
        internal static string s_CannotConfAssignment {
            get {
                return ResourceManager.GetString("s_CannotConfAssignment", resourceCulture);
            }
        }
        
        internal static string s_CannotSave {
            get {
                return ResourceManager.GetString("s_CannotSave", resourceCulture);
            }
        }
        
        internal static string s_ChangeTimesConf {
            get {
                return ResourceManager.GetString("s_ChangeTimesConf", resourceCulture);
            }
        }
        
        internal static string s_ChangeTimesConfTitle {
            get {
                return ResourceManager.GetString("s_ChangeTimesConfTitle", resourceCulture);
            }
        }
        
        internal static string s_Clear {
            get {
                return ResourceManager.GetString("s_Clear", resourceCulture);
            }
        }
        
        internal static string s_ClearAllAssignments {
            get {
                return ResourceManager.GetString("s_ClearAllAssignments", resourceCulture);
            }
        }
        
        internal static string s_ClearLC {
            get {
                return ResourceManager.GetString("s_ClearLC", resourceCulture);
            }
        }
        
        internal static string s_ClearShift {
            get {
                return ResourceManager.GetString("s_ClearShift", resourceCulture);
            }
        }
        
        internal static string s_Confirm {
            get {
                return ResourceManager.GetString("s_Confirm", resourceCulture);
            }
        }
        
        internal static string s_ConfirmAssignmentConf {
            get {
                return ResourceManager.GetString("s_ConfirmAssignmentConf", resourceCulture);
            }
        }
        
        internal static string s_ConfirmAssignmentConfTitle {
            get {
                return ResourceManager.GetString("s_ConfirmAssignmentConfTitle", resourceCulture);
            }
        }
        
        internal static string s_Conflict {
            get {
                return ResourceManager.GetString("s_Conflict", resourceCulture);
            }
        }
        
        internal static string s_ConflictApp {
            get {
                return ResourceManager.GetString("s_ConflictApp", resourceCulture);
            }
        }
        
        internal static string s_ConflictAvailability {
            get {
                return ResourceManager.GetString("s_ConflictAvailability", resourceCulture);
            }
        }
        
        internal static string s_ConflictFT {
            get {
                return ResourceManager.GetString("s_ConflictFT", resourceCulture);
            }
        }
        
        internal static string s_ConflictHours {
            get {
                return ResourceManager.GetString("s_ConflictHours", resourceCulture);
            }
        }
        
        internal static string s_ConflictMaxHours {
            get {
                return ResourceManager.GetString("s_ConflictMaxHours", resourceCulture);
            }
        }
        
        internal static string s_ConflictOT {
            get {
                return ResourceManager.GetString("s_ConflictOT", resourceCulture);
            }
        }
        
        internal static string s_ConflictOverMaxHours {
            get {
                return ResourceManager.GetString("s_ConflictOverMaxHours", resourceCulture);
            }
        }
        
        internal static string s_ConflictPeriod {
            get {
                return ResourceManager.GetString("s_ConflictPeriod", resourceCulture);
            }
        }
        
        internal static string s_ConflictTerminated {
            get {
                return ResourceManager.GetString("s_ConflictTerminated", resourceCulture);
            }
        }
        
        internal static string s_CreateAssignmentErr {
            get {
                return ResourceManager.GetString("s_CreateAssignmentErr", resourceCulture);
            }
        }
        
        internal static string s_CreatePAWithChanges {
            get {
                return ResourceManager.GetString("s_CreatePAWithChanges", resourceCulture);
            }
        }
        
        internal static string s_Criteria {
            get {
                return ResourceManager.GetString("s_Criteria", resourceCulture);
            }
        }
        
        internal static string s_CSRequired {
            get {
                return ResourceManager.GetString("s_CSRequired", resourceCulture);
            }
        }
        
        internal static string s_CTCallCenter {
            get {
                return ResourceManager.GetString("s_CTCallCenter", resourceCulture);
            }
        }
        
        internal static string s_CTCallCenterE {
            get {
                return ResourceManager.GetString("s_CTCallCenterE", resourceCulture);
            }
        }
        
        internal static string s_CTCallCenterS {
            get {
                return ResourceManager.GetString("s_CTCallCenterS", resourceCulture);
            }
        }
        
        internal static string s_CTGuardsman {
            get {
                return ResourceManager.GetString("s_CTGuardsman", resourceCulture);
            }
        }
        
        internal static string s_CTGuardsmanE {
            get {
                return ResourceManager.GetString("s_CTGuardsmanE", resourceCulture);
            }
        }
        
        internal static string s_CTGuardsmanS {
            get {
                return ResourceManager.GetString("s_CTGuardsmanS", resourceCulture);
            }
        }
        
        internal static string s_CTManual {
            get {
                return ResourceManager.GetString("s_CTManual", resourceCulture);
            }
        }
        
        internal static string s_CTManualE {
            get {
                return ResourceManager.GetString("s_CTManualE", resourceCulture);
            }
        }
        
        internal static string s_CTManualS {
            get {
                return ResourceManager.GetString("s_CTManualS", resourceCulture);
            }
        }
        
        internal static string s_CTNone {
            get {
                return ResourceManager.GetString("s_CTNone", resourceCulture);
            }
        }
        
        internal static string s_CTNoneE {
            get {
                return ResourceManager.GetString("s_CTNoneE", resourceCulture);
            }
        }
        
        internal static string s_CTNoneS {
            get {
                return ResourceManager.GetString("s_CTNoneS", resourceCulture);
            }
        }
        
        internal static string s_CTNotAssigned {
            get {
                return ResourceManager.GetString("s_CTNotAssigned", resourceCulture);
            }
        }
        
        internal static string s_CTScheduled {
            get {
                return ResourceManager.GetString("s_CTScheduled", resourceCulture);
            }
        }
        
        internal static string s_CTScheduledE {
            get {
                return ResourceManager.GetString("s_CTScheduledE", resourceCulture);
            }
        }
        
        internal static string s_CTScheduledS {
            get {
                return ResourceManager.GetString("s_CTScheduledS", resourceCulture);
            }
        }
        
        internal static string s_CTSplitShift {
            get {
                return ResourceManager.GetString("s_CTSplitShift", resourceCulture);
            }
        }
        
        internal static string s_CTSplitShiftE {
            get {
                return ResourceManager.GetString("s_CTSplitShiftE", resourceCulture);
            }
        }
        
        internal static string s_CTSplitShiftS {
            get {
                return ResourceManager.GetString("s_CTSplitShiftS", resourceCulture);
            }
        }
        
        internal static string s_DefShiftsContractMsg {
            get {
                return ResourceManager.GetString("s_DefShiftsContractMsg", resourceCulture);
            }
        }
        
        internal static string s_DefShiftsSiteMsg {
            get {
                return ResourceManager.GetString("s_DefShiftsSiteMsg", resourceCulture);
            }
        }
        
        internal static string s_DelPA {
            get {
                return ResourceManager.GetString("s_DelPA", resourceCulture);
            }
        }
        
        internal static string s_DelPATitle {
            get {
                return ResourceManager.GetString("s_DelPATitle", resourceCulture);
            }
        }
        
        internal static string s_Delta {
            get {
                return ResourceManager.GetString("s_Delta", resourceCulture);
            }
        }
        
        internal static string s_DepHoliday {
            get {
                return ResourceManager.GetString("s_DepHoliday", resourceCulture);
            }
        }
        
        internal static string s_DepHolidayTitle {
            get {
                return ResourceManager.GetString("s_DepHolidayTitle", resourceCulture);
            }
        }
        
        internal static string s_DescrRequired {
            get {
                return ResourceManager.GetString("s_DescrRequired", resourceCulture);
            }
        }
        
        internal static string s_Detail {
            get {
                return ResourceManager.GetString("s_Detail", resourceCulture);
            }
        }
        
        internal static string s_DispatchLog {
            get {
                return ResourceManager.GetString("s_DispatchLog", resourceCulture);
            }
        }
        
        internal static string s_DOWError {
            get {
                return ResourceManager.GetString("s_DOWError", resourceCulture);
            }
        }
        
        internal static string s_EditShift {
            get {
                return ResourceManager.GetString("s_EditShift", resourceCulture);
            }
        }
        
        internal static string s_EligHours {
            get {
                return ResourceManager.GetString("s_EligHours", resourceCulture);
            }
        }
        
        internal static string s_EmpCount {
            get {
                return ResourceManager.GetString("s_EmpCount", resourceCulture);
            }
        }
        
        internal static string s_EndDate {
            get {
                return ResourceManager.GetString("s_EndDate", resourceCulture);
            }
        }
        
        internal static string s_EndDateError {
            get {
                return ResourceManager.GetString("s_EndDateError", resourceCulture);
            }
        }
        
        internal static string s_ErrDateSpan {
            get {
                return ResourceManager.GetString("s_ErrDateSpan", resourceCulture);
            }
        }
        
        internal static string s_Error {
            get {
                return ResourceManager.GetString("s_Error", resourceCulture);
            }
        }
        
        internal static string s_ErrorCaps {
            get {
                return ResourceManager.GetString("s_ErrorCaps", resourceCulture);
            }
        }
        
        internal static string s_Extra {
            get {
                return ResourceManager.GetString("s_Extra", resourceCulture);
            }
        }
        
        internal static string s_FemaleAbbr {
            get {
                return ResourceManager.GetString("s_FemaleAbbr", resourceCulture);
            }
        }
        
        internal static string s_GeneralAssignment {
            get {
                return ResourceManager.GetString("s_GeneralAssignment", resourceCulture);
            }
        }
        
        internal static string s_Group {
            get {
                return ResourceManager.GetString("s_Group", resourceCulture);
            }
        }
        
        internal static string s_GroupNotFound {
            get {
                return ResourceManager.GetString("s_GroupNotFound", resourceCulture);
            }
        }
        
        internal static string s_HasTempAssignments {
            get {
                return ResourceManager.GetString("s_HasTempAssignments", resourceCulture);
            }
        }
        
        internal static string s_HasTentShifts {
            get {
                return ResourceManager.GetString("s_HasTentShifts", resourceCulture);
            }
        }
        
        internal static string s_HasUnassignedShifts {
            get {
                return ResourceManager.GetString("s_HasUnassignedShifts", resourceCulture);
            }
        }
        
        internal static string s_Hours {
            get {
                return ResourceManager.GetString("s_Hours", resourceCulture);
            }
        }
        
        internal static string s_Ignore {
            get {
                return ResourceManager.GetString("s_Ignore", resourceCulture);
            }
        }
        
        internal static string s_IncorrectDiv {
            get {
                return ResourceManager.GetString("s_IncorrectDiv", resourceCulture);
            }
        }
        
        internal static string s_Initializing {
            get {
                return ResourceManager.GetString("s_Initializing", resourceCulture);
            }
        }
        
        internal static string s_InsertAppConf {
            get {
                return ResourceManager.GetString("s_InsertAppConf", resourceCulture);
            }
        }
        
        internal static string s_InsertAppConfTitle {
            get {
                return ResourceManager.GetString("s_InsertAppConfTitle", resourceCulture);
            }
        }
        
        internal static string s_InvalidAssignment {
            get {
                return ResourceManager.GetString("s_InvalidAssignment", resourceCulture);
            }
        }
        
        internal static string s_InvalidAssignmentTitle {
            get {
                return ResourceManager.GetString("s_InvalidAssignmentTitle", resourceCulture);
            }
        }
        
        internal static string s_InvalidExplanation {
            get {
                return ResourceManager.GetString("s_InvalidExplanation", resourceCulture);
            }
        }
        
        internal static string s_InvalidExplanationTitle {
            get {
                return ResourceManager.GetString("s_InvalidExplanationTitle", resourceCulture);
            }
        }
        
        internal static string s_InvalidItem {
            get {
                return ResourceManager.GetString("s_InvalidItem", resourceCulture);
            }
        }
        
        internal static string s_License {
            get {
                return ResourceManager.GetString("s_License", resourceCulture);
            }
        }
        
        internal static string s_Licenses {
            get {
                return ResourceManager.GetString("s_Licenses", resourceCulture);
            }
        }
        
        internal static string s_LoadActualShifts {
            get {
                return ResourceManager.GetString("s_LoadActualShifts", resourceCulture);
            }
        }
        
        internal static string s_LoadAssignments {
            get {
                return ResourceManager.GetString("s_LoadAssignments", resourceCulture);
            }
        }
        
        internal static string s_LoadAuths {
            get {
                return ResourceManager.GetString("s_LoadAuths", resourceCulture);
            }
        }
        
        internal static string s_LoadAvailability {
            get {
                return ResourceManager.GetString("s_LoadAvailability", resourceCulture);
            }
        }
        
        internal static string s_LoadClientRes {
            get {
                return ResourceManager.GetString("s_LoadClientRes", resourceCulture);
            }
        }
        
        internal static string s_LoadClients {
            get {
                return ResourceManager.GetString("s_LoadClients", resourceCulture);
            }
        }
        
        internal static string s_LoadContractRes {
            get {
                return ResourceManager.GetString("s_LoadContractRes", resourceCulture);
            }
        }
        
        internal static string s_LoadContracts {
            get {
                return ResourceManager.GetString("s_LoadContracts", resourceCulture);
            }
        }
        
        internal static string s_LoadDivs {
            get {
                return ResourceManager.GetString("s_LoadDivs", resourceCulture);
            }
        }
        
        internal static string s_LoadEmps {
            get {
                return ResourceManager.GetString("s_LoadEmps", resourceCulture);
            }
        }
        
        internal static string s_LoadGroups {
            get {
                return ResourceManager.GetString("s_LoadGroups", resourceCulture);
            }
        }
        
        internal static string s_LoadHolidays {
            get {
                return ResourceManager.GetString("s_LoadHolidays", resourceCulture);
            }
        }
        
        internal static string s_Loading {
            get {
                return ResourceManager.GetString("s_Loading", resourceCulture);
            }
        }
        
        internal static string s_LoadLeave {
            get {
                return ResourceManager.GetString("s_LoadLeave", resourceCulture);
            }
        }
        
        internal static string s_LoadLics {
            get {
                return ResourceManager.GetString("s_LoadLics", resourceCulture);
            }
        }
        
        internal static string s_LoadPerms {
            get {
                return ResourceManager.GetString("s_LoadPerms", resourceCulture);
            }
        }
        
        internal static string s_LoadPermShifts {
            get {
                return ResourceManager.GetString("s_LoadPermShifts", resourceCulture);
            }
        }
        
        internal static string s_LoadPostLocks {
            get {
                return ResourceManager.GetString("s_LoadPostLocks", resourceCulture);
            }
        }
        
        internal static string s_LoadPostReqs {
            get {
                return ResourceManager.GetString("s_LoadPostReqs", resourceCulture);
            }
        }
        
        internal static string s_LoadPostRes {
            get {
                return ResourceManager.GetString("s_LoadPostRes", resourceCulture);
            }
        }
        
        internal static string s_LoadPosts {
            get {
                return ResourceManager.GetString("s_LoadPosts", resourceCulture);
            }
        }
        
        internal static string s_LoadPostShifts {
            get {
                return ResourceManager.GetString("s_LoadPostShifts", resourceCulture);
            }
        }
        
        internal static string s_LoadShiftReqs {
            get {
                return ResourceManager.GetString("s_LoadShiftReqs", resourceCulture);
            }
        }
        
        internal static string s_LoadShifts {
            get {
                return ResourceManager.GetString("s_LoadShifts", resourceCulture);
            }
        }
        
        internal static string s_LoadSitePosts {
            get {
                return ResourceManager.GetString("s_LoadSitePosts", resourceCulture);
            }
        }
        
        internal static string s_LoadSiteRes {
            get {
                return ResourceManager.GetString("s_LoadSiteRes", resourceCulture);
            }
        }
        
        internal static string s_LoadSites {
            get {
                return ResourceManager.GetString("s_LoadSites", resourceCulture);
            }
        }
        
        internal static string s_LoadSkills {
            get {
                return ResourceManager.GetString("s_LoadSkills", resourceCulture);
            }
        }
        
        internal static string s_Locked {
            get {
                return ResourceManager.GetString("s_Locked", resourceCulture);
            }
        }
        
        internal static string s_LockedBy {
            get {
                return ResourceManager.GetString("s_LockedBy", resourceCulture);
            }
        }
        
        internal static string s_MainStatus {
            get {
                return ResourceManager.GetString("s_MainStatus", resourceCulture);
            }
        }
        
        internal static string s_MaleAbbr {
            get {
                return ResourceManager.GetString("s_MaleAbbr", resourceCulture);
            }
        }
        
        internal static string s_MaxHours {
            get {
                return ResourceManager.GetString("s_MaxHours", resourceCulture);
            }
        }
        
        internal static string s_MinHours {
            get {
                return ResourceManager.GetString("s_MinHours", resourceCulture);
            }
        }
        
        internal static string s_MinMaxErr {
            get {
                return ResourceManager.GetString("s_MinMaxErr", resourceCulture);
            }
        }
        
        internal static string s_Mins {
            get {
                return ResourceManager.GetString("s_Mins", resourceCulture);
            }
        }
        
        internal static string s_MissingContractAuth {
            get {
                return ResourceManager.GetString("s_MissingContractAuth", resourceCulture);
            }
        }
        
        internal static string s_MLError {
            get {
                return ResourceManager.GetString("s_MLError", resourceCulture);
            }
        }
        
        internal static string s_MLForceLocked {
            get {
                return ResourceManager.GetString("s_MLForceLocked", resourceCulture);
            }
        }
        
        internal static string s_MLForceUnlocked {
            get {
                return ResourceManager.GetString("s_MLForceUnlocked", resourceCulture);
            }
        }
        
        internal static string s_MLLocked {
            get {
                return ResourceManager.GetString("s_MLLocked", resourceCulture);
            }
        }
        
        internal static string s_MLUnlocked {
            get {
                return ResourceManager.GetString("s_MLUnlocked", resourceCulture);
            }
        }
        
        internal static string s_MLUnlockFailed {
            get {
                return ResourceManager.GetString("s_MLUnlockFailed", resourceCulture);
            }
        }
        
        internal static string s_MustSelReason {
            get {
                return ResourceManager.GetString("s_MustSelReason", resourceCulture);
            }
        }
        
        internal static string s_Name {
            get {
                return ResourceManager.GetString("s_Name", resourceCulture);
            }
        }
        
        internal static string s_NewAsignment {
            get {
                return ResourceManager.GetString("s_NewAsignment", resourceCulture);
            }
        }
        
        internal static string s_NewShiftDiff {
            get {
                return ResourceManager.GetString("s_NewShiftDiff", resourceCulture);
            }
        }
        
        internal static string s_NewVacation {
            get {
                return ResourceManager.GetString("s_NewVacation", resourceCulture);
            }
        }
        
        internal static string s_No {
            get {
                return ResourceManager.GetString("s_No", resourceCulture);
            }
        }
        
        internal static string s_NoAddr {
            get {
                return ResourceManager.GetString("s_NoAddr", resourceCulture);
            }
        }
        
        internal static string s_NoBill {
            get {
                return ResourceManager.GetString("s_NoBill", resourceCulture);
            }
        }
        
        internal static string s_NoErrorsFound {
            get {
                return ResourceManager.GetString("s_NoErrorsFound", resourceCulture);
            }
        }
        
        internal static string s_None {
            get {
                return ResourceManager.GetString("s_None", resourceCulture);
            }
        }
        
        internal static string s_NoPerms {
            get {
                return ResourceManager.GetString("s_NoPerms", resourceCulture);
            }
        }
        
        internal static string s_NoPrinter {
            get {
                return ResourceManager.GetString("s_NoPrinter", resourceCulture);
            }
        }
        
        internal static string s_NoPrinterConf {
            get {
                return ResourceManager.GetString("s_NoPrinterConf", resourceCulture);
            }
        }
        
        internal static string s_NoPrinterTitle {
            get {
                return ResourceManager.GetString("s_NoPrinterTitle", resourceCulture);
            }
        }
        
        internal static string s_NoShiftsCriteria {
            get {
                return ResourceManager.GetString("s_NoShiftsCriteria", resourceCulture);
            }
        }
        
        internal static string s_Open {
            get {
                return ResourceManager.GetString("s_Open", resourceCulture);
            }
        }
        
        internal static string s_OT {
            get {
                return ResourceManager.GetString("s_OT", resourceCulture);
            }
        }
        
        internal static string s_PAAssignmentReq {
            get {
                return ResourceManager.GetString("s_PAAssignmentReq", resourceCulture);
            }
        }
        
        internal static string s_PACreatedNotScheduled1 {
            get {
                return ResourceManager.GetString("s_PACreatedNotScheduled1", resourceCulture);
            }
        }
        
        internal static string s_PACreatedNotScheduled2 {
            get {
                return ResourceManager.GetString("s_PACreatedNotScheduled2", resourceCulture);
            }
        }
        
        internal static string s_PANotAllow {
            get {
                return ResourceManager.GetString("s_PANotAllow", resourceCulture);
            }
        }
        
        internal static string s_PAStartReq {
            get {
                return ResourceManager.GetString("s_PAStartReq", resourceCulture);
            }
        }
        
        internal static string s_Placeholder {
            get {
                return ResourceManager.GetString("s_Placeholder", resourceCulture);
            }
        }
        
        internal static string s_PolicyViolation {
            get {
                return ResourceManager.GetString("s_PolicyViolation", resourceCulture);
            }
        }
        
        internal static string s_PostLocked {
            get {
                return ResourceManager.GetString("s_PostLocked", resourceCulture);
            }
        }
        
        internal static string s_PostSchedule {
            get {
                return ResourceManager.GetString("s_PostSchedule", resourceCulture);
            }
        }
        
        internal static string s_PostShifts {
            get {
                return ResourceManager.GetString("s_PostShifts", resourceCulture);
            }
        }
        
        internal static string s_ProcCannotLock {
            get {
                return ResourceManager.GetString("s_ProcCannotLock", resourceCulture);
            }
        }
        
        internal static string s_ProcCannotLockPost {
            get {
                return ResourceManager.GetString("s_ProcCannotLockPost", resourceCulture);
            }
        }
        
        internal static string s_ProcCannotLockPostPartial {
            get {
                return ResourceManager.GetString("s_ProcCannotLockPostPartial", resourceCulture);
            }
        }
        
        internal static string s_ProcCannotLockPostTitle {
            get {
                return ResourceManager.GetString("s_ProcCannotLockPostTitle", resourceCulture);
            }
        }
        
        internal static string s_ProcCannotLockTitle {
            get {
                return ResourceManager.GetString("s_ProcCannotLockTitle", resourceCulture);
            }
        }
        
        internal static string s_ProcCannotUnlock {
            get {
                return ResourceManager.GetString("s_ProcCannotUnlock", resourceCulture);
            }
        }
        
        internal static string s_ProcCannotUnlockPost {
            get {
                return ResourceManager.GetString("s_ProcCannotUnlockPost", resourceCulture);
            }
        }
        
        internal static string s_ProcCannotUnlockPostTitle {
            get {
                return ResourceManager.GetString("s_ProcCannotUnlockPostTitle", resourceCulture);
            }
        }
        
        internal static string s_ProcForceUnlockPostPostfix {
            get {
                return ResourceManager.GetString("s_ProcForceUnlockPostPostfix", resourceCulture);
            }
        }
        
        internal static string s_ProcForceUnlockPostPrefix {
            get {
                return ResourceManager.GetString("s_ProcForceUnlockPostPrefix", resourceCulture);
            }
        }
        
        internal static string s_ProcLockConf {
            get {
                return ResourceManager.GetString("s_ProcLockConf", resourceCulture);
            }
        }
        
        internal static string s_ProcLockTitle {
            get {
                return ResourceManager.GetString("s_ProcLockTitle", resourceCulture);
            }
        }
        
        internal static string s_ProcPerms {
            get {
                return ResourceManager.GetString("s_ProcPerms", resourceCulture);
            }
        }
        
        internal static string s_ProcPostCurLocked {
            get {
                return ResourceManager.GetString("s_ProcPostCurLocked", resourceCulture);
            }
        }
        
        internal static string s_ProcPostLockedBy {
            get {
                return ResourceManager.GetString("s_ProcPostLockedBy", resourceCulture);
            }
        }
        
        internal static string s_ProcSchedules {
            get {
                return ResourceManager.GetString("s_ProcSchedules", resourceCulture);
            }
        }
        
        internal static string s_ProcSchFuture {
            get {
                return ResourceManager.GetString("s_ProcSchFuture", resourceCulture);
            }
        }
        
        internal static string s_ProcSchInvalidWeek {
            get {
                return ResourceManager.GetString("s_ProcSchInvalidWeek", resourceCulture);
            }
        }
        
        internal static string s_ProcSchSingle {
            get {
                return ResourceManager.GetString("s_ProcSchSingle", resourceCulture);
            }
        }
        
        internal static string s_ProcSchTitle {
            get {
                return ResourceManager.GetString("s_ProcSchTitle", resourceCulture);
            }
        }
        
        internal static string s_ProcSchUnlockConf {
            get {
                return ResourceManager.GetString("s_ProcSchUnlockConf", resourceCulture);
            }
        }
        
        internal static string s_ProcSchUnlocked {
            get {
                return ResourceManager.GetString("s_ProcSchUnlocked", resourceCulture);
            }
        }
        
        internal static string s_ProcSchUnlockErr {
            get {
                return ResourceManager.GetString("s_ProcSchUnlockErr", resourceCulture);
            }
        }
        
        internal static string s_Rate {
            get {
                return ResourceManager.GetString("s_Rate", resourceCulture);
            }
        }
        
        internal static string s_RemoveAssignmentConf {
            get {
                return ResourceManager.GetString("s_RemoveAssignmentConf", resourceCulture);
            }
        }
        
        internal static string s_RemoveAssignmentTitle {
            get {
                return ResourceManager.GetString("s_RemoveAssignmentTitle", resourceCulture);
            }
        }
        
        internal static string s_RemoveHolidayConf {
            get {
                return ResourceManager.GetString("s_RemoveHolidayConf", resourceCulture);
            }
        }
        
        internal static string s_RemoveHolidayTitle {
            get {
                return ResourceManager.GetString("s_RemoveHolidayTitle", resourceCulture);
            }
        }
        
        internal static string s_RemoveShiftConf {
            get {
                return ResourceManager.GetString("s_RemoveShiftConf", resourceCulture);
            }
        }
        
        internal static string s_RemoveShiftTitle {
            get {
                return ResourceManager.GetString("s_RemoveShiftTitle", resourceCulture);
            }
        }
        
        internal static string s_ReqFemale {
            get {
                return ResourceManager.GetString("s_ReqFemale", resourceCulture);
            }
        }
        
        internal static string s_ReqMale {
            get {
                return ResourceManager.GetString("s_ReqMale", resourceCulture);
            }
        }
        
        internal static string s_ResClientBarred {
            get {
                return ResourceManager.GetString("s_ResClientBarred", resourceCulture);
            }
        }
        
        internal static string s_ResClientNoNights {
            get {
                return ResourceManager.GetString("s_ResClientNoNights", resourceCulture);
            }
        }
        
        internal static string s_ResClientPref {
            get {
                return ResourceManager.GetString("s_ResClientPref", resourceCulture);
            }
        }
        
        internal static string s_ResCompanyBarred {
            get {
                return ResourceManager.GetString("s_ResCompanyBarred", resourceCulture);
            }
        }
        
        internal static string s_ResCompanyNoNights {
            get {
                return ResourceManager.GetString("s_ResCompanyNoNights", resourceCulture);
            }
        }
        
        internal static string s_ResCompanyPref {
            get {
                return ResourceManager.GetString("s_ResCompanyPref", resourceCulture);
            }
        }
        
        internal static string s_ResEmpPref {
            get {
                return ResourceManager.GetString("s_ResEmpPref", resourceCulture);
            }
        }
        
        internal static string s_ResNone {
            get {
                return ResourceManager.GetString("s_ResNone", resourceCulture);
            }
        }
        
        internal static string s_Restore {
            get {
                return ResourceManager.GetString("s_Restore", resourceCulture);
            }
        }
        
        internal static string s_RestoreAssignmentConf {
            get {
                return ResourceManager.GetString("s_RestoreAssignmentConf", resourceCulture);
            }
        }
        
        internal static string s_RestoreShift {
            get {
                return ResourceManager.GetString("s_RestoreShift", resourceCulture);
            }
        }
        
        internal static string s_RptPayrollStats {
            get {
                return ResourceManager.GetString("s_RptPayrollStats", resourceCulture);
            }
        }
        
        internal static string s_SavePA {
            get {
                return ResourceManager.GetString("s_SavePA", resourceCulture);
            }
        }
        
        internal static string s_ScheduleConflict {
            get {
                return ResourceManager.GetString("s_ScheduleConflict", resourceCulture);
            }
        }
        
        internal static string s_SchMessage {
            get {
                return ResourceManager.GetString("s_SchMessage", resourceCulture);
            }
        }
        
        internal static string s_SchMessageTitle {
            get {
                return ResourceManager.GetString("s_SchMessageTitle", resourceCulture);
            }
        }
        
        internal static string s_SchPrintErr {
            get {
                return ResourceManager.GetString("s_SchPrintErr", resourceCulture);
            }
        }
        
        internal static string s_SchReqsOverride {
            get {
                return ResourceManager.GetString("s_SchReqsOverride", resourceCulture);
            }
        }
        
        internal static string s_SelectDate {
            get {
                return ResourceManager.GetString("s_SelectDate", resourceCulture);
            }
        }
        
        internal static string s_SelectHolidayForPay {
            get {
                return ResourceManager.GetString("s_SelectHolidayForPay", resourceCulture);
            }
        }
        
        internal static string s_SelectHolidayTitle {
            get {
                return ResourceManager.GetString("s_SelectHolidayTitle", resourceCulture);
            }
        }
        
        internal static string s_SelEndDateTime {
            get {
                return ResourceManager.GetString("s_SelEndDateTime", resourceCulture);
            }
        }
        
        internal static string s_SelLicForStandin {
            get {
                return ResourceManager.GetString("s_SelLicForStandin", resourceCulture);
            }
        }
        
        internal static string s_SelShiftDates {
            get {
                return ResourceManager.GetString("s_SelShiftDates", resourceCulture);
            }
        }
        
        internal static string s_SelSiteVacPost {
            get {
                return ResourceManager.GetString("s_SelSiteVacPost", resourceCulture);
            }
        }
        
        internal static string s_SelStartDateTime {
            get {
                return ResourceManager.GetString("s_SelStartDateTime", resourceCulture);
            }
        }
        
        internal static string s_ShiftEndBeforeStart {
            get {
                return ResourceManager.GetString("s_ShiftEndBeforeStart", resourceCulture);
            }
        }
        
        internal static string s_ShiftEndErr {
            get {
                return ResourceManager.GetString("s_ShiftEndErr", resourceCulture);
            }
        }
        
        internal static string s_ShiftEndLimitErr {
            get {
                return ResourceManager.GetString("s_ShiftEndLimitErr", resourceCulture);
            }
        }
        
        internal static string s_ShiftEndTime {
            get {
                return ResourceManager.GetString("s_ShiftEndTime", resourceCulture);
            }
        }
        
        internal static string s_ShiftNextDay {
            get {
                return ResourceManager.GetString("s_ShiftNextDay", resourceCulture);
            }
        }
        
        internal static string s_ShiftOptions {
            get {
                return ResourceManager.GetString("s_ShiftOptions", resourceCulture);
            }
        }
        
        internal static string s_ShiftPrevDay {
            get {
                return ResourceManager.GetString("s_ShiftPrevDay", resourceCulture);
            }
        }
        
        internal static string s_ShiftsAfter {
            get {
                return ResourceManager.GetString("s_ShiftsAfter", resourceCulture);
            }
        }
        
        internal static string s_ShiftStartTime {
            get {
                return ResourceManager.GetString("s_ShiftStartTime", resourceCulture);
            }
        }
        
        internal static string s_ShitNameReq {
            get {
                return ResourceManager.GetString("s_ShitNameReq", resourceCulture);
            }
        }
        
        internal static string s_SiteMinPostForVac {
            get {
                return ResourceManager.GetString("s_SiteMinPostForVac", resourceCulture);
            }
        }
        
        internal static string s_Skill {
            get {
                return ResourceManager.GetString("s_Skill", resourceCulture);
            }
        }
        
        internal static string s_Specialist {
            get {
                return ResourceManager.GetString("s_Specialist", resourceCulture);
            }
        }
        
        internal static string s_StartDate {
            get {
                return ResourceManager.GetString("s_StartDate", resourceCulture);
            }
        }
        
        internal static string s_StatsNoReqs {
            get {
                return ResourceManager.GetString("s_StatsNoReqs", resourceCulture);
            }
        }
        
        internal static string s_StatsTotalAll {
            get {
                return ResourceManager.GetString("s_StatsTotalAll", resourceCulture);
            }
        }
        
        internal static string s_StatsTotalFemale {
            get {
                return ResourceManager.GetString("s_StatsTotalFemale", resourceCulture);
            }
        }
        
        internal static string s_StatsTotalFT {
            get {
                return ResourceManager.GetString("s_StatsTotalFT", resourceCulture);
            }
        }
        
        internal static string s_StatsTotalMale {
            get {
                return ResourceManager.GetString("s_StatsTotalMale", resourceCulture);
            }
        }
        
        internal static string s_StatsTotalOC {
            get {
                return ResourceManager.GetString("s_StatsTotalOC", resourceCulture);
            }
        }
        
        internal static string s_StatsTotalPT {
            get {
                return ResourceManager.GetString("s_StatsTotalPT", resourceCulture);
            }
        }
        
        internal static string s_Supervisor {
            get {
                return ResourceManager.GetString("s_Supervisor", resourceCulture);
            }
        }
        
        internal static string s_TempAssignment {
            get {
                return ResourceManager.GetString("s_TempAssignment", resourceCulture);
            }
        }
        
        internal static string s_TemporaryAssignment {
            get {
                return ResourceManager.GetString("s_TemporaryAssignment", resourceCulture);
            }
        }
        
        internal static string s_Transfer {
            get {
                return ResourceManager.GetString("s_Transfer", resourceCulture);
            }
        }
        
        internal static string s_TransferAssignmentConf {
            get {
                return ResourceManager.GetString("s_TransferAssignmentConf", resourceCulture);
            }
        }
        
        internal static string s_TransferAssignmentConfTitle {
            get {
                return ResourceManager.GetString("s_TransferAssignmentConfTitle", resourceCulture);
            }
        }
        
        internal static string s_TypeReq {
            get {
                return ResourceManager.GetString("s_TypeReq", resourceCulture);
            }
        }
        
        internal static string s_Unassigned {
            get {
                return ResourceManager.GetString("s_Unassigned", resourceCulture);
            }
        }
        
        internal static string s_UnkEmp {
            get {
                return ResourceManager.GetString("s_UnkEmp", resourceCulture);
            }
        }
        
        internal static string s_Use {
            get {
                return ResourceManager.GetString("s_Use", resourceCulture);
            }
        }
        
        internal static string s_VacancyAdded {
            get {
                return ResourceManager.GetString("s_VacancyAdded", resourceCulture);
            }
        }
        
        internal static string s_VacancyDeleted {
            get {
                return ResourceManager.GetString("s_VacancyDeleted", resourceCulture);
            }
        }
        
        internal static string s_VacancyUpdated {
            get {
                return ResourceManager.GetString("s_VacancyUpdated", resourceCulture);
            }
        }
        
        internal static string s_WaitForLoad {
            get {
                return ResourceManager.GetString("s_WaitForLoad", resourceCulture);
            }
        }
        
        internal static string s_WeeksAgo {
            get {
                return ResourceManager.GetString("s_WeeksAgo", resourceCulture);
            }
        }
        
        internal static string s_Years {
            get {
                return ResourceManager.GetString("s_Years", resourceCulture);
            }
        }
        
        internal static string s_Yes {
            get {
                return ResourceManager.GetString("s_Yes", resourceCulture);
            }
        }
    }
}
