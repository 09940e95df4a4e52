namespace HQ.Proposals {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ProposalsLocalization {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ProposalsLocalization() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("HQ.Proposals.ProposalsLocalization", typeof(ProposalsLocalization).Assembly);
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
        
        internal static string EApplication_eToBaseWage {
            get {
                return ResourceManager.GetString("EApplication.eToBaseWage", resourceCulture);
            }
        }
        
        internal static string EApplication_eToBillingRate {
            get {
                return ResourceManager.GetString("EApplication.eToBillingRate", resourceCulture);
            }
        }
        
        internal static string EApplication_eToEquipment {
            get {
                return ResourceManager.GetString("EApplication.eToEquipment", resourceCulture);
            }
        }
        
        internal static string EApplication_eToExtWage {
            get {
                return ResourceManager.GetString("EApplication.eToExtWage", resourceCulture);
            }
        }
        
        internal static string EApplication_eToFinalWage {
            get {
                return ResourceManager.GetString("EApplication.eToFinalWage", resourceCulture);
            }
        }
        
        internal static string EApplication_eToHalfWageRate {
            get {
                return ResourceManager.GetString("EApplication.eToHalfWageRate", resourceCulture);
            }
        }
        
        internal static string EApplication_eToService {
            get {
                return ResourceManager.GetString("EApplication.eToService", resourceCulture);
            }
        }
        
        internal static string EApplication_eToWageRate {
            get {
                return ResourceManager.GetString("EApplication.eToWageRate", resourceCulture);
            }
        }
        
        internal static string EComp_eAddition {
            get {
                return ResourceManager.GetString("EComp.eAddition", resourceCulture);
            }
        }
        
        internal static string EComp_eMultiplication {
            get {
                return ResourceManager.GetString("EComp.eMultiplication", resourceCulture);
            }
        }
        
        internal static string ECostBasis_eBiweekly {
            get {
                return ResourceManager.GetString("ECostBasis.eBiweekly", resourceCulture);
            }
        }
        
        internal static string ECostBasis_eHourly {
            get {
                return ResourceManager.GetString("ECostBasis.eHourly", resourceCulture);
            }
        }
        
        internal static string ECostBasis_eMonthly {
            get {
                return ResourceManager.GetString("ECostBasis.eMonthly", resourceCulture);
            }
        }
        
        internal static string ECostBasis_eOneTime {
            get {
                return ResourceManager.GetString("ECostBasis.eOneTime", resourceCulture);
            }
        }
        
        internal static string ECostBasis_eWeekly {
            get {
                return ResourceManager.GetString("ECostBasis.eWeekly", resourceCulture);
            }
        }
        
        internal static string ECostBasis_eYearly {
            get {
                return ResourceManager.GetString("ECostBasis.eYearly", resourceCulture);
            }
        }
        
        internal static string EStatus_eAccepted {
            get {
                return ResourceManager.GetString("EStatus.eAccepted", resourceCulture);
            }
        }
        
        internal static string EStatus_eCancelled {
            get {
                return ResourceManager.GetString("EStatus.eCancelled", resourceCulture);
            }
        }
        
        internal static string EStatus_eComplete {
            get {
                return ResourceManager.GetString("EStatus.eComplete", resourceCulture);
            }
        }
        
        internal static string EStatus_eContract {
            get {
                return ResourceManager.GetString("EStatus.eContract", resourceCulture);
            }
        }
        
        internal static string EStatus_eDeclined {
            get {
                return ResourceManager.GetString("EStatus.eDeclined", resourceCulture);
            }
        }
        
        internal static string EStatus_eExpired {
            get {
                return ResourceManager.GetString("EStatus.eExpired", resourceCulture);
            }
        }
        
        internal static string EStatus_eOpen {
            get {
                return ResourceManager.GetString("EStatus.eOpen", resourceCulture);
            }
        }
        
        internal static string EStatus_ePrinted {
            get {
                return ResourceManager.GetString("EStatus.ePrinted", resourceCulture);
            }
        }
        
        internal static string EStatus_eReady {
            get {
                return ResourceManager.GetString("EStatus.eReady", resourceCulture);
            }
        }
        
        internal static string EStatus_eSubmitted {
            get {
                return ResourceManager.GetString("EStatus.eSubmitted", resourceCulture);
            }
        }
        
        internal static string EType_eIndirectCost {
            get {
                return ResourceManager.GetString("EType.eIndirectCost", resourceCulture);
            }
        }
        
        internal static string EType_eInsurance {
            get {
                return ResourceManager.GetString("EType.eInsurance", resourceCulture);
            }
        }
        
        internal static string EType_eOverhead {
            get {
                return ResourceManager.GetString("EType.eOverhead", resourceCulture);
            }
        }
        
        internal static string EType_eProfit {
            get {
                return ResourceManager.GetString("EType.eProfit", resourceCulture);
            }
        }
        
        internal static string EType_eTax {
            get {
                return ResourceManager.GetString("EType.eTax", resourceCulture);
            }
        }
        
        internal static string EType_eUnknown {
            get {
                return ResourceManager.GetString("EType.eUnknown", resourceCulture);
            }
        }
        
        internal static string s_AddPersonnel {
            get {
                return ResourceManager.GetString("s_AddPersonnel", resourceCulture);
            }
        }
        
        internal static string s_AddPersonnelTitle {
            get {
                return ResourceManager.GetString("s_AddPersonnelTitle", resourceCulture);
            }
        }
        
        internal static string s_AssignedTo {
            get {
                return ResourceManager.GetString("s_AssignedTo", resourceCulture);
            }
        }
        
        internal static string s_CorrectErrors {
            get {
                return ResourceManager.GetString("s_CorrectErrors", resourceCulture);
            }
        }
        
        internal static string s_DelGlobalConf {
            get {
                return ResourceManager.GetString("s_DelGlobalConf", resourceCulture);
            }
        }
        
        internal static string s_DelGlobalTitle {
            get {
                return ResourceManager.GetString("s_DelGlobalTitle", resourceCulture);
            }
        }
        
        internal static string s_DueDate {
            get {
                return ResourceManager.GetString("s_DueDate", resourceCulture);
            }
        }
        
        internal static string s_DueDateDescr {
            get {
                return ResourceManager.GetString("s_DueDateDescr", resourceCulture);
            }
        }
        
        internal static string s_EndDate {
            get {
                return ResourceManager.GetString("s_EndDate", resourceCulture);
            }
        }
        
        internal static string s_EndDateDescr {
            get {
                return ResourceManager.GetString("s_EndDateDescr", resourceCulture);
            }
        }
        
        internal static string s_EquipmentPlus {
            get {
                return ResourceManager.GetString("s_EquipmentPlus", resourceCulture);
            }
        }
        
        internal static string s_EquipmentPlusTop {
            get {
                return ResourceManager.GetString("s_EquipmentPlusTop", resourceCulture);
            }
        }
        
        internal static string s_Error {
            get {
                return ResourceManager.GetString("s_Error", resourceCulture);
            }
        }
        
        internal static string s_ErrorSaving {
            get {
                return ResourceManager.GetString("s_ErrorSaving", resourceCulture);
            }
        }
        
        internal static string s_ExpDate {
            get {
                return ResourceManager.GetString("s_ExpDate", resourceCulture);
            }
        }
        
        internal static string s_ExpDateDescr {
            get {
                return ResourceManager.GetString("s_ExpDateDescr", resourceCulture);
            }
        }
        
        internal static string s_Name {
            get {
                return ResourceManager.GetString("s_Name", resourceCulture);
            }
        }
        
        internal static string s_NewSection {
            get {
                return ResourceManager.GetString("s_NewSection", resourceCulture);
            }
        }
        
        internal static string s_NoSalesTeam {
            get {
                return ResourceManager.GetString("s_NoSalesTeam", resourceCulture);
            }
        }
        
        internal static string s_NoSalesTeamTitle {
            get {
                return ResourceManager.GetString("s_NoSalesTeamTitle", resourceCulture);
            }
        }
        
        internal static string s_ParseError {
            get {
                return ResourceManager.GetString("s_ParseError", resourceCulture);
            }
        }
        
        internal static string s_PreProConfDescr {
            get {
                return ResourceManager.GetString("s_PreProConfDescr", resourceCulture);
            }
        }
        
        internal static string s_PrePropConf {
            get {
                return ResourceManager.GetString("s_PrePropConf", resourceCulture);
            }
        }
        
        internal static string s_PrinterProp {
            get {
                return ResourceManager.GetString("s_PrinterProp", resourceCulture);
            }
        }
        
        internal static string s_PrintProp {
            get {
                return ResourceManager.GetString("s_PrintProp", resourceCulture);
            }
        }
        
        internal static string s_PropDates {
            get {
                return ResourceManager.GetString("s_PropDates", resourceCulture);
            }
        }
        
        internal static string s_PropDatesTitle {
            get {
                return ResourceManager.GetString("s_PropDatesTitle", resourceCulture);
            }
        }
        
        internal static string s_Proposal {
            get {
                return ResourceManager.GetString("s_Proposal", resourceCulture);
            }
        }
        
        internal static string s_QDueDate {
            get {
                return ResourceManager.GetString("s_QDueDate", resourceCulture);
            }
        }
        
        internal static string s_QDueDateDescr {
            get {
                return ResourceManager.GetString("s_QDueDateDescr", resourceCulture);
            }
        }
        
        internal static string s_SaveMaster {
            get {
                return ResourceManager.GetString("s_SaveMaster", resourceCulture);
            }
        }
        
        internal static string s_SaveMasterTitle {
            get {
                return ResourceManager.GetString("s_SaveMasterTitle", resourceCulture);
            }
        }
        
        internal static string s_SecOptBPConf {
            get {
                return ResourceManager.GetString("s_SecOptBPConf", resourceCulture);
            }
        }
        
        internal static string s_SecOptTitle {
            get {
                return ResourceManager.GetString("s_SecOptTitle", resourceCulture);
            }
        }
        
        internal static string s_SecScope {
            get {
                return ResourceManager.GetString("s_SecScope", resourceCulture);
            }
        }
        
        internal static string s_SecScopeTitle {
            get {
                return ResourceManager.GetString("s_SecScopeTitle", resourceCulture);
            }
        }
        
        internal static string s_Section {
            get {
                return ResourceManager.GetString("s_Section", resourceCulture);
            }
        }
        
        internal static string s_SecTitleConf {
            get {
                return ResourceManager.GetString("s_SecTitleConf", resourceCulture);
            }
        }
        
        internal static string s_SecTitleTitle {
            get {
                return ResourceManager.GetString("s_SecTitleTitle", resourceCulture);
            }
        }
        
        internal static string s_SelContact {
            get {
                return ResourceManager.GetString("s_SelContact", resourceCulture);
            }
        }
        
        internal static string s_SelContactProp {
            get {
                return ResourceManager.GetString("s_SelContactProp", resourceCulture);
            }
        }
        
        internal static string s_SelContactTitle {
            get {
                return ResourceManager.GetString("s_SelContactTitle", resourceCulture);
            }
        }
        
        internal static string s_SelPropSections {
            get {
                return ResourceManager.GetString("s_SelPropSections", resourceCulture);
            }
        }
        
        internal static string s_SelPropSectionsTitle {
            get {
                return ResourceManager.GetString("s_SelPropSectionsTitle", resourceCulture);
            }
        }
        
        internal static string s_SelSalesRep {
            get {
                return ResourceManager.GetString("s_SelSalesRep", resourceCulture);
            }
        }
        
        internal static string s_StartDate {
            get {
                return ResourceManager.GetString("s_StartDate", resourceCulture);
            }
        }
        
        internal static string s_StartDateDescr {
            get {
                return ResourceManager.GetString("s_StartDateDescr", resourceCulture);
            }
        }
        
        internal static string s_Submission {
            get {
                return ResourceManager.GetString("s_Submission", resourceCulture);
            }
        }
        
        internal static string s_SubmissionTitle {
            get {
                return ResourceManager.GetString("s_SubmissionTitle", resourceCulture);
            }
        }
        
        internal static string s_Title {
            get {
                return ResourceManager.GetString("s_Title", resourceCulture);
            }
        }
        
        internal static string s_UnexpError {
            get {
                return ResourceManager.GetString("s_UnexpError", resourceCulture);
            }
        }
        
        internal static string s_UnifiedBillingRate {
            get {
                return ResourceManager.GetString("s_UnifiedBillingRate", resourceCulture);
            }
        }
        
        internal static string s_Unsupported {
            get {
                return ResourceManager.GetString("s_Unsupported", resourceCulture);
            }
        }
        
        internal static string s_VarName {
            get {
                return ResourceManager.GetString("s_VarName", resourceCulture);
            }
        }
        
        internal static string s_VarNameTitle {
            get {
                return ResourceManager.GetString("s_VarNameTitle", resourceCulture);
            }
        }
        
        internal static string UsageStyle_ePerGuard {
            get {
                return ResourceManager.GetString("UsageStyle.ePerGuard", resourceCulture);
            }
        }
        
        internal static string UsageStyle_eShared {
            get {
                return ResourceManager.GetString("UsageStyle.eShared", resourceCulture);
            }
        }
    }
}
