namespace HQ.Properties {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("HQ.Properties.Resources", typeof(Resources).Assembly);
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

        internal static System.Drawing.Bitmap add {
            get {
                object obj = ResourceManager.GetObject("add", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap addhotlist {
            get {
                object obj = ResourceManager.GetObject("addhotlist", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap addtask {
            get {
                object obj = ResourceManager.GetObject("addtask", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap alert {
            get {
                object obj = ResourceManager.GetObject("alert", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap assign {
            get {
                object obj = ResourceManager.GetObject("assign", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap back {
            get {
                object obj = ResourceManager.GetObject("back", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Cash32 {
            get {
                object obj = ResourceManager.GetObject("Cash32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap checklist {
            get {
                object obj = ResourceManager.GetObject("checklist", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap client {
            get {
                object obj = ResourceManager.GetObject("client", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap confirm {
            get {
                object obj = ResourceManager.GetObject("confirm", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap contact {
            get {
                object obj = ResourceManager.GetObject("contact", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap date {
            get {
                object obj = ResourceManager.GetObject("date", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap delete {
            get {
                object obj = ResourceManager.GetObject("delete", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string EBadgeScheduleStatus_eCancelled {
            get {
                return ResourceManager.GetString("EBadgeScheduleStatus.eCancelled", resourceCulture);
            }
        }

        internal static string EBadgeScheduleStatus_eComplete {
            get {
                return ResourceManager.GetString("EBadgeScheduleStatus.eComplete", resourceCulture);
            }
        }

        internal static string EBadgeScheduleStatus_eNormal {
            get {
                return ResourceManager.GetString("EBadgeScheduleStatus.eNormal", resourceCulture);
            }
        }

        internal static string EBadgeScheduleStatus_eNoShow {
            get {
                return ResourceManager.GetString("EBadgeScheduleStatus.eNoShow", resourceCulture);
            }
        }

        internal static string EBadgeScheduleStatus_ePartialNoShow {
            get {
                return ResourceManager.GetString("EBadgeScheduleStatus.ePartialNoShow", resourceCulture);
            }
        }

        internal static string EBadgeScheduleStatus_eTentative {
            get {
                return ResourceManager.GetString("EBadgeScheduleStatus.eTentative", resourceCulture);
            }
        }

        internal static string EBIOptions_eClientName {
            get {
                return ResourceManager.GetString("EBIOptions.eClientName", resourceCulture);
            }
        }

        internal static string EBIOptions_eComments {
            get {
                return ResourceManager.GetString("EBIOptions.eComments", resourceCulture);
            }
        }

        internal static string EBIOptions_eCreatedDate {
            get {
                return ResourceManager.GetString("EBIOptions.eCreatedDate", resourceCulture);
            }
        }

        internal static string EBIOptions_eDestructionDate {
            get {
                return ResourceManager.GetString("EBIOptions.eDestructionDate", resourceCulture);
            }
        }

        internal static string EBIOptions_eExpDate {
            get {
                return ResourceManager.GetString("EBIOptions.eExpDate", resourceCulture);
            }
        }

        internal static string EBIOptions_eIssueDate {
            get {
                return ResourceManager.GetString("EBIOptions.eIssueDate", resourceCulture);
            }
        }

        internal static string EBIOptions_eNotificationDate {
            get {
                return ResourceManager.GetString("EBIOptions.eNotificationDate", resourceCulture);
            }
        }

        internal static string EBIOptions_eNumber {
            get {
                return ResourceManager.GetString("EBIOptions.eNumber", resourceCulture);
            }
        }

        internal static string EBIOptions_ePickUpDate {
            get {
                return ResourceManager.GetString("EBIOptions.ePickUpDate", resourceCulture);
            }
        }

        internal static string EBIOptions_eReturnedDate {
            get {
                return ResourceManager.GetString("EBIOptions.eReturnedDate", resourceCulture);
            }
        }

        internal static string EBIOptions_eStatus {
            get {
                return ResourceManager.GetString("EBIOptions.eStatus", resourceCulture);
            }
        }

        internal static string EBIOptions_eSuspensionDate {
            get {
                return ResourceManager.GetString("EBIOptions.eSuspensionDate", resourceCulture);
            }
        }

        internal static string EBIOptions_eType {
            get {
                return ResourceManager.GetString("EBIOptions.eType", resourceCulture);
            }
        }

        internal static string EButtonStyle_eOKCancel_Cancel {
            get {
                return ResourceManager.GetString("EButtonStyle.eOKCancel_Cancel", resourceCulture);
            }
        }

        internal static string EButtonStyle_eOKCancel_OK {
            get {
                return ResourceManager.GetString("EButtonStyle.eOKCancel_OK", resourceCulture);
            }
        }

        internal static string EButtonStyle_eYesNo_No {
            get {
                return ResourceManager.GetString("EButtonStyle.eYesNo_No", resourceCulture);
            }
        }

        internal static string EButtonStyle_eYesNo_Yes {
            get {
                return ResourceManager.GetString("EButtonStyle.eYesNo_Yes", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap edit {
            get {
                object obj = ResourceManager.GetObject("edit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string EEvents_eAccountCreated {
            get {
                return ResourceManager.GetString("EEvents.eAccountCreated", resourceCulture);
            }
        }

        internal static string EEvents_eAccountModified {
            get {
                return ResourceManager.GetString("EEvents.eAccountModified", resourceCulture);
            }
        }

        internal static string EEvents_eBadgeAuthorizationDenied {
            get {
                return ResourceManager.GetString("EEvents.eBadgeAuthorizationDenied", resourceCulture);
            }
        }

        internal static string EEvents_eBadgeAuthorizationGranted {
            get {
                return ResourceManager.GetString("EEvents.eBadgeAuthorizationGranted", resourceCulture);
            }
        }

        internal static string EEvents_eBadgeCompleted {
            get {
                return ResourceManager.GetString("EEvents.eBadgeCompleted", resourceCulture);
            }
        }

        internal static string EEvents_eCheckedInEquipment {
            get {
                return ResourceManager.GetString("EEvents.eCheckedInEquipment", resourceCulture);
            }
        }

        internal static string EEvents_eCheckedOutEquipment {
            get {
                return ResourceManager.GetString("EEvents.eCheckedOutEquipment", resourceCulture);
            }
        }

        internal static string EEvents_eComment {
            get {
                return ResourceManager.GetString("EEvents.eComment", resourceCulture);
            }
        }

        internal static string EEvents_eContractCreated {
            get {
                return ResourceManager.GetString("EEvents.eContractCreated", resourceCulture);
            }
        }

        internal static string EEvents_eContractDataErrorNotice {
            get {
                return ResourceManager.GetString("EEvents.eContractDataErrorNotice", resourceCulture);
            }
        }

        internal static string EEvents_eContractEndingNotice {
            get {
                return ResourceManager.GetString("EEvents.eContractEndingNotice", resourceCulture);
            }
        }

        internal static string EEvents_eContractExpirationNotice {
            get {
                return ResourceManager.GetString("EEvents.eContractExpirationNotice", resourceCulture);
            }
        }

        internal static string EEvents_eContractPendingNotice {
            get {
                return ResourceManager.GetString("EEvents.eContractPendingNotice", resourceCulture);
            }
        }

        internal static string EEvents_eContractStartUpNotice {
            get {
                return ResourceManager.GetString("EEvents.eContractStartUpNotice", resourceCulture);
            }
        }

        internal static string EEvents_eContractUpdated {
            get {
                return ResourceManager.GetString("EEvents.eContractUpdated", resourceCulture);
            }
        }

        internal static string EEvents_eInvalidPayrates {
            get {
                return ResourceManager.GetString("EEvents.eInvalidPayrates", resourceCulture);
            }
        }

        internal static string EEvents_eOther {
            get {
                return ResourceManager.GetString("EEvents.eOther", resourceCulture);
            }
        }

        internal static string EEvents_ePostEndingNotice {
            get {
                return ResourceManager.GetString("EEvents.ePostEndingNotice", resourceCulture);
            }
        }

        internal static string EEvents_ePostStartUpNotice {
            get {
                return ResourceManager.GetString("EEvents.ePostStartUpNotice", resourceCulture);
            }
        }

        internal static string EEvents_eProposalChanged {
            get {
                return ResourceManager.GetString("EEvents.eProposalChanged", resourceCulture);
            }
        }

        internal static string EEvents_eProposalCreated {
            get {
                return ResourceManager.GetString("EEvents.eProposalCreated", resourceCulture);
            }
        }

        internal static string EEvents_eProposalVariationCreated {
            get {
                return ResourceManager.GetString("EEvents.eProposalVariationCreated", resourceCulture);
            }
        }

        internal static string EEvents_eSiteEndingNotice {
            get {
                return ResourceManager.GetString("EEvents.eSiteEndingNotice", resourceCulture);
            }
        }

        internal static string EEvents_eSiteStartUpNotice {
            get {
                return ResourceManager.GetString("EEvents.eSiteStartUpNotice", resourceCulture);
            }
        }

        internal static string EEvents_eUnknown {
            get {
                return ResourceManager.GetString("EEvents.eUnknown", resourceCulture);
            }
        }

        internal static string EExtClassStatus_eCancelled {
            get {
                return ResourceManager.GetString("EExtClassStatus.eCancelled", resourceCulture);
            }
        }

        internal static string EExtClassStatus_eClosed {
            get {
                return ResourceManager.GetString("EExtClassStatus.eClosed", resourceCulture);
            }
        }

        internal static string EExtClassStatus_eInProgress {
            get {
                return ResourceManager.GetString("EExtClassStatus.eInProgress", resourceCulture);
            }
        }

        internal static string EExtClassStatus_eOpen {
            get {
                return ResourceManager.GetString("EExtClassStatus.eOpen", resourceCulture);
            }
        }

        internal static string EExtStudentStatus_eDropped {
            get {
                return ResourceManager.GetString("EExtStudentStatus.eDropped", resourceCulture);
            }
        }

        internal static string EExtStudentStatus_eFailed {
            get {
                return ResourceManager.GetString("EExtStudentStatus.eFailed", resourceCulture);
            }
        }

        internal static string EExtStudentStatus_eNormal {
            get {
                return ResourceManager.GetString("EExtStudentStatus.eNormal", resourceCulture);
            }
        }

        internal static string EExtStudentStatus_ePassed {
            get {
                return ResourceManager.GetString("EExtStudentStatus.ePassed", resourceCulture);
            }
        }

        internal static string EFailureCode_eCanProcess {
            get {
                return ResourceManager.GetString("EFailureCode.eCanProcess", resourceCulture);
            }
        }

        internal static string EFailureCode_eFail {
            get {
                return ResourceManager.GetString("EFailureCode.eFail", resourceCulture);
            }
        }

        internal static string EFailureCode_eNotApplicable {
            get {
                return ResourceManager.GetString("EFailureCode.eNotApplicable", resourceCulture);
            }
        }

        internal static string EFailureCode_ePass {
            get {
                return ResourceManager.GetString("EFailureCode.ePass", resourceCulture);
            }
        }

        internal static string EFringeOptions_eDeprecated {
            get {
                return ResourceManager.GetString("EFringeOptions.eDeprecated", resourceCulture);
            }
        }

        internal static string EFringeOptions_eMandatory {
            get {
                return ResourceManager.GetString("EFringeOptions.eMandatory", resourceCulture);
            }
        }

        internal static string EFringeOptions_eRecordDefs {
            get {
                return ResourceManager.GetString("EFringeOptions.eRecordDefs", resourceCulture);
            }
        }

        internal static string EFringeOptions_eReport {
            get {
                return ResourceManager.GetString("EFringeOptions.eReport", resourceCulture);
            }
        }

        internal static string EFringeOptions_eUppercase {
            get {
                return ResourceManager.GetString("EFringeOptions.eUppercase", resourceCulture);
            }
        }

        internal static string EFringeOptions_eWeb {
            get {
                return ResourceManager.GetString("EFringeOptions.eWeb", resourceCulture);
            }
        }

        internal static string EFringeTypes_eContact {
            get {
                return ResourceManager.GetString("EFringeTypes.eContact", resourceCulture);
            }
        }

        internal static string EFringeTypes_eFile {
            get {
                return ResourceManager.GetString("EFringeTypes.eFile", resourceCulture);
            }
        }

        internal static string EFringeTypes_eKey {
            get {
                return ResourceManager.GetString("EFringeTypes.eKey", resourceCulture);
            }
        }

        internal static string EFringeTypes_eText {
            get {
                return ResourceManager.GetString("EFringeTypes.eText", resourceCulture);
            }
        }

        internal static string EInstCode_eDeceptive {
            get {
                return ResourceManager.GetString("EInstCode.eDeceptive", resourceCulture);
            }
        }

        internal static string EInstCode_eInconclusive {
            get {
                return ResourceManager.GetString("EInstCode.eInconclusive", resourceCulture);
            }
        }

        internal static string EInstCode_eNoInstCode {
            get {
                return ResourceManager.GetString("EInstCode.eNoInstCode", resourceCulture);
            }
        }

        internal static string EInstCode_eNoResponse {
            get {
                return ResourceManager.GetString("EInstCode.eNoResponse", resourceCulture);
            }
        }

        internal static string EInstCode_eNoShow {
            get {
                return ResourceManager.GetString("EInstCode.eNoShow", resourceCulture);
            }
        }

        internal static string EInstCode_eNotApplicable {
            get {
                return ResourceManager.GetString("EInstCode.eNotApplicable", resourceCulture);
            }
        }

        internal static string EInstCode_eNotTested {
            get {
                return ResourceManager.GetString("EInstCode.eNotTested", resourceCulture);
            }
        }

        internal static string EInstCode_eTruthful {
            get {
                return ResourceManager.GetString("EInstCode.eTruthful", resourceCulture);
            }
        }

        internal static string ELockStatus_eCancelled {
            get {
                return ResourceManager.GetString("ELockStatus.eCancelled", resourceCulture);
            }
        }

        internal static string ELockStatus_eCheckedIn {
            get {
                return ResourceManager.GetString("ELockStatus.eCheckedIn", resourceCulture);
            }
        }

        internal static string ELockStatus_eComplete {
            get {
                return ResourceManager.GetString("ELockStatus.eComplete", resourceCulture);
            }
        }

        internal static string ELockStatus_eExamComplete {
            get {
                return ResourceManager.GetString("ELockStatus.eExamComplete", resourceCulture);
            }
        }

        internal static string ELockStatus_eExaminerWeb {
            get {
                return ResourceManager.GetString("ELockStatus.eExaminerWeb", resourceCulture);
            }
        }

        internal static string ELockStatus_eInProgress {
            get {
                return ResourceManager.GetString("ELockStatus.eInProgress", resourceCulture);
            }
        }

        internal static string ELockStatus_eLoggedIn {
            get {
                return ResourceManager.GetString("ELockStatus.eLoggedIn", resourceCulture);
            }
        }

        internal static string ELockStatus_eMovie {
            get {
                return ResourceManager.GetString("ELockStatus.eMovie", resourceCulture);
            }
        }

        internal static string ELockStatus_eOffline {
            get {
                return ResourceManager.GetString("ELockStatus.eOffline", resourceCulture);
            }
        }

        internal static string ELockStatus_eOpen {
            get {
                return ResourceManager.GetString("ELockStatus.eOpen", resourceCulture);
            }
        }

        internal static string ELockStatus_ePostTestComplete {
            get {
                return ResourceManager.GetString("ELockStatus.ePostTestComplete", resourceCulture);
            }
        }

        internal static string ELockStatus_ePretestComplete {
            get {
                return ResourceManager.GetString("ELockStatus.ePretestComplete", resourceCulture);
            }
        }

        internal static string ELockStatus_eVoided {
            get {
                return ResourceManager.GetString("ELockStatus.eVoided", resourceCulture);
            }
        }

        internal static string EOperations_eBeginsWith {
            get {
                return ResourceManager.GetString("EOperations.eBeginsWith", resourceCulture);
            }
        }

        internal static string EOperations_eContains {
            get {
                return ResourceManager.GetString("EOperations.eContains", resourceCulture);
            }
        }

        internal static string EOperations_eEmpty {
            get {
                return ResourceManager.GetString("EOperations.eEmpty", resourceCulture);
            }
        }

        internal static string EOperations_eEndsWith {
            get {
                return ResourceManager.GetString("EOperations.eEndsWith", resourceCulture);
            }
        }

        internal static string EOperations_eEqual {
            get {
                return ResourceManager.GetString("EOperations.eEqual", resourceCulture);
            }
        }

        internal static string EOperations_eEqualTo {
            get {
                return ResourceManager.GetString("EOperations.eEqualTo", resourceCulture);
            }
        }

        internal static string EOperations_eEqualToCS {
            get {
                return ResourceManager.GetString("EOperations.eEqualToCS", resourceCulture);
            }
        }

        internal static string EOperations_eGreaterOrEqual {
            get {
                return ResourceManager.GetString("EOperations.eGreaterOrEqual", resourceCulture);
            }
        }

        internal static string EOperations_eGreaterThan {
            get {
                return ResourceManager.GetString("EOperations.eGreaterThan", resourceCulture);
            }
        }

        internal static string EOperations_eLessOrEqual {
            get {
                return ResourceManager.GetString("EOperations.eLessOrEqual", resourceCulture);
            }
        }

        internal static string EOperations_eLessThan {
            get {
                return ResourceManager.GetString("EOperations.eLessThan", resourceCulture);
            }
        }

        internal static string EOperations_eNone {
            get {
                return ResourceManager.GetString("EOperations.eNone", resourceCulture);
            }
        }

        internal static string EOperations_eNotEqual {
            get {
                return ResourceManager.GetString("EOperations.eNotEqual", resourceCulture);
            }
        }

        internal static string EPaymentType_eCash {
            get {
                return ResourceManager.GetString("EPaymentType.eCash", resourceCulture);
            }
        }

        internal static string EPaymentType_eCheck {
            get {
                return ResourceManager.GetString("EPaymentType.eCheck", resourceCulture);
            }
        }

        internal static string EPaymentType_eChecks {
            get {
                return ResourceManager.GetString("EPaymentType.eChecks", resourceCulture);
            }
        }

        internal static string EPaymentType_eCreditCard {
            get {
                return ResourceManager.GetString("EPaymentType.eCreditCard", resourceCulture);
            }
        }

        internal static string EPaymentType_eInvoice {
            get {
                return ResourceManager.GetString("EPaymentType.eInvoice", resourceCulture);
            }
        }

        internal static string EPaymentType_eNone {
            get {
                return ResourceManager.GetString("EPaymentType.eNone", resourceCulture);
            }
        }

        internal static string EPaymentType_eOther {
            get {
                return ResourceManager.GetString("EPaymentType.eOther", resourceCulture);
            }
        }

        internal static string EPaymentType_eRefund {
            get {
                return ResourceManager.GetString("EPaymentType.eRefund", resourceCulture);
            }
        }

        internal static string EPaymentType_eSplit {
            get {
                return ResourceManager.GetString("EPaymentType.eSplit", resourceCulture);
            }
        }

        internal static string EPaymentType_eVoucher {
            get {
                return ResourceManager.GetString("EPaymentType.eVoucher", resourceCulture);
            }
        }

        internal static string EPaymentType_eVouchers {
            get {
                return ResourceManager.GetString("EPaymentType.eVouchers", resourceCulture);
            }
        }

        internal static string EPaymentType_TotalDeposit {
            get {
                return ResourceManager.GetString("EPaymentType.TotalDeposit", resourceCulture);
            }
        }

        internal static string EPIOptions_eAddrAddress {
            get {
                return ResourceManager.GetString("EPIOptions.eAddrAddress", resourceCulture);
            }
        }

        internal static string EPIOptions_eAddrCity {
            get {
                return ResourceManager.GetString("EPIOptions.eAddrCity", resourceCulture);
            }
        }

        internal static string EPIOptions_eAddrState {
            get {
                return ResourceManager.GetString("EPIOptions.eAddrState", resourceCulture);
            }
        }

        internal static string EPIOptions_eAddrZip {
            get {
                return ResourceManager.GetString("EPIOptions.eAddrZip", resourceCulture);
            }
        }

        internal static string EPIOptions_eDOB {
            get {
                return ResourceManager.GetString("EPIOptions.eDOB", resourceCulture);
            }
        }

        internal static string EPIOptions_eFName {
            get {
                return ResourceManager.GetString("EPIOptions.eFName", resourceCulture);
            }
        }

        internal static string EPIOptions_eLName {
            get {
                return ResourceManager.GetString("EPIOptions.eLName", resourceCulture);
            }
        }

        internal static string EPIOptions_eMName {
            get {
                return ResourceManager.GetString("EPIOptions.eMName", resourceCulture);
            }
        }

        internal static string EPIOptions_eSSN {
            get {
                return ResourceManager.GetString("EPIOptions.eSSN", resourceCulture);
            }
        }

        internal static string EPolyIOptions_eClientName {
            get {
                return ResourceManager.GetString("EPolyIOptions.eClientName", resourceCulture);
            }
        }

        internal static string EPolyIOptions_eComments {
            get {
                return ResourceManager.GetString("EPolyIOptions.eComments", resourceCulture);
            }
        }

        internal static string EPolyIOptions_eExaminer {
            get {
                return ResourceManager.GetString("EPolyIOptions.eExaminer", resourceCulture);
            }
        }

        internal static string EPolyIOptions_eReason {
            get {
                return ResourceManager.GetString("EPolyIOptions.eReason", resourceCulture);
            }
        }

        internal static string EPolyIOptions_eStatus {
            get {
                return ResourceManager.GetString("EPolyIOptions.eStatus", resourceCulture);
            }
        }

        internal static string EPolyIOptions_eTestDate {
            get {
                return ResourceManager.GetString("EPolyIOptions.eTestDate", resourceCulture);
            }
        }

        internal static string EPolyIOptions_eType {
            get {
                return ResourceManager.GetString("EPolyIOptions.eType", resourceCulture);
            }
        }

        internal static string EQuestionTypes_eAudio {
            get {
                return ResourceManager.GetString("EQuestionTypes.eAudio", resourceCulture);
            }
        }

        internal static string EQuestionTypes_eDate {
            get {
                return ResourceManager.GetString("EQuestionTypes.eDate", resourceCulture);
            }
        }

        internal static string EQuestionTypes_eDateTime {
            get {
                return ResourceManager.GetString("EQuestionTypes.eDateTime", resourceCulture);
            }
        }

        internal static string EQuestionTypes_eDeprecated {
            get {
                return ResourceManager.GetString("EQuestionTypes.eDeprecated", resourceCulture);
            }
        }

        internal static string EQuestionTypes_eDisqualifier {
            get {
                return ResourceManager.GetString("EQuestionTypes.eDisqualifier", resourceCulture);
            }
        }

        internal static string EQuestionTypes_eExamControl {
            get {
                return ResourceManager.GetString("EQuestionTypes.eExamControl", resourceCulture);
            }
        }

        internal static string EQuestionTypes_eExamRelevant {
            get {
                return ResourceManager.GetString("EQuestionTypes.eExamRelevant", resourceCulture);
            }
        }

        internal static string EQuestionTypes_eExamSDampening {
            get {
                return ResourceManager.GetString("EQuestionTypes.eExamSDampening", resourceCulture);
            }
        }

        internal static string EQuestionTypes_eExamSRelevant {
            get {
                return ResourceManager.GetString("EQuestionTypes.eExamSRelevant", resourceCulture);
            }
        }

        internal static string EQuestionTypes_eFringeVar {
            get {
                return ResourceManager.GetString("EQuestionTypes.eFringeVar", resourceCulture);
            }
        }

        internal static string EQuestionTypes_eImage {
            get {
                return ResourceManager.GetString("EQuestionTypes.eImage", resourceCulture);
            }
        }

        internal static string EQuestionTypes_eInformational {
            get {
                return ResourceManager.GetString("EQuestionTypes.eInformational", resourceCulture);
            }
        }

        internal static string EQuestionTypes_eIrrelevant {
            get {
                return ResourceManager.GetString("EQuestionTypes.eIrrelevant", resourceCulture);
            }
        }

        internal static string EQuestionTypes_eNormal {
            get {
                return ResourceManager.GetString("EQuestionTypes.eNormal", resourceCulture);
            }
        }

        internal static string EQuestionTypes_eNumeric {
            get {
                return ResourceManager.GetString("EQuestionTypes.eNumeric", resourceCulture);
            }
        }

        internal static string EQuestionTypes_eText {
            get {
                return ResourceManager.GetString("EQuestionTypes.eText", resourceCulture);
            }
        }

        internal static string ERandIOptions_eComments {
            get {
                return ResourceManager.GetString("ERandIOptions.eComments", resourceCulture);
            }
        }

        internal static string ERandIOptions_ePool {
            get {
                return ResourceManager.GetString("ERandIOptions.ePool", resourceCulture);
            }
        }

        internal static string ERandIOptions_eReason {
            get {
                return ResourceManager.GetString("ERandIOptions.eReason", resourceCulture);
            }
        }

        internal static string ERandIOptions_eStatus {
            get {
                return ResourceManager.GetString("ERandIOptions.eStatus", resourceCulture);
            }
        }

        internal static string ERandIOptions_eTestDate {
            get {
                return ResourceManager.GetString("ERandIOptions.eTestDate", resourceCulture);
            }
        }

        internal static string ERandIOptions_eType {
            get {
                return ResourceManager.GetString("ERandIOptions.eType", resourceCulture);
            }
        }

        internal static string ESchPolyStatus_eCancelled {
            get {
                return ResourceManager.GetString("ESchPolyStatus.eCancelled", resourceCulture);
            }
        }

        internal static string ESchPolyStatus_eInUse {
            get {
                return ResourceManager.GetString("ESchPolyStatus.eInUse", resourceCulture);
            }
        }

        internal static string ESchPolyStatus_eNoShow {
            get {
                return ResourceManager.GetString("ESchPolyStatus.eNoShow", resourceCulture);
            }
        }

        internal static string ESchPolyStatus_eOpen {
            get {
                return ResourceManager.GetString("ESchPolyStatus.eOpen", resourceCulture);
            }
        }

        internal static string ESchPolyStatus_eRescheduled {
            get {
                return ResourceManager.GetString("ESchPolyStatus.eRescheduled", resourceCulture);
            }
        }

        internal static string ESchPolyStatus_eVoided {
            get {
                return ResourceManager.GetString("ESchPolyStatus.eVoided", resourceCulture);
            }
        }

        internal static string EStatus_eActive {
            get {
                return ResourceManager.GetString("EStatus.eActive", resourceCulture);
            }
        }

        internal static string EStatus_eHolding {
            get {
                return ResourceManager.GetString("EStatus.eHolding", resourceCulture);
            }
        }

        internal static string EStatus_eInactive {
            get {
                return ResourceManager.GetString("EStatus.eInactive", resourceCulture);
            }
        }

        internal static string EStatus_ePending {
            get {
                return ResourceManager.GetString("EStatus.ePending", resourceCulture);
            }
        }

        internal static string EStatus_eSetup {
            get {
                return ResourceManager.GetString("EStatus.eSetup", resourceCulture);
            }
        }

        internal static string ETest_Date {
            get {
                return ResourceManager.GetString("ETest.Date", resourceCulture);
            }
        }

        internal static string ETest_eComment {
            get {
                return ResourceManager.GetString("ETest.eComment", resourceCulture);
            }
        }

        internal static string ETest_eDenied {
            get {
                return ResourceManager.GetString("ETest.eDenied", resourceCulture);
            }
        }

        internal static string ETest_eExpiration {
            get {
                return ResourceManager.GetString("ETest.eExpiration", resourceCulture);
            }
        }

        internal static string ETest_eExpired {
            get {
                return ResourceManager.GetString("ETest.eExpired", resourceCulture);
            }
        }

        internal static string ETest_eGranted {
            get {
                return ResourceManager.GetString("ETest.eGranted", resourceCulture);
            }
        }

        internal static string ETest_ePresent {
            get {
                return ResourceManager.GetString("ETest.ePresent", resourceCulture);
            }
        }

        internal static string ETest_eSuspended {
            get {
                return ResourceManager.GetString("ETest.eSuspended", resourceCulture);
            }
        }

        internal static string ETest_eVerify {
            get {
                return ResourceManager.GetString("ETest.eVerify", resourceCulture);
            }
        }

        internal static string ETest_eWillExpire {
            get {
                return ResourceManager.GetString("ETest.eWillExpire", resourceCulture);
            }
        }

        internal static string ETestDepCheckIf_eAnswered {
            get {
                return ResourceManager.GetString("ETestDepCheckIf.eAnswered", resourceCulture);
            }
        }

        internal static string ETestDepCheckIf_eFailed {
            get {
                return ResourceManager.GetString("ETestDepCheckIf.eFailed", resourceCulture);
            }
        }

        internal static string ETestDepCheckIf_eNotAnswered {
            get {
                return ResourceManager.GetString("ETestDepCheckIf.eNotAnswered", resourceCulture);
            }
        }

        internal static string ETestDepCheckIf_ePassed {
            get {
                return ResourceManager.GetString("ETestDepCheckIf.ePassed", resourceCulture);
            }
        }

        internal static string ETestLogging_eCanceledExport {
            get {
                return ResourceManager.GetString("ETestLogging.eCanceledExport", resourceCulture);
            }
        }

        internal static string ETestLogging_eCancelled {
            get {
                return ResourceManager.GetString("ETestLogging.eCancelled", resourceCulture);
            }
        }

        internal static string ETestLogging_eCheckIn {
            get {
                return ResourceManager.GetString("ETestLogging.eCheckIn", resourceCulture);
            }
        }

        internal static string ETestLogging_eComplete {
            get {
                return ResourceManager.GetString("ETestLogging.eComplete", resourceCulture);
            }
        }

        internal static string ETestLogging_eDetailReport {
            get {
                return ResourceManager.GetString("ETestLogging.eDetailReport", resourceCulture);
            }
        }

        internal static string ETestLogging_eDVDRequest {
            get {
                return ResourceManager.GetString("ETestLogging.eDVDRequest", resourceCulture);
            }
        }

        internal static string ETestLogging_eEndExam {
            get {
                return ResourceManager.GetString("ETestLogging.eEndExam", resourceCulture);
            }
        }

        internal static string ETestLogging_eEndPosttest {
            get {
                return ResourceManager.GetString("ETestLogging.eEndPosttest", resourceCulture);
            }
        }

        internal static string ETestLogging_eEndPretest {
            get {
                return ResourceManager.GetString("ETestLogging.eEndPretest", resourceCulture);
            }
        }

        internal static string ETestLogging_eExported {
            get {
                return ResourceManager.GetString("ETestLogging.eExported", resourceCulture);
            }
        }

        internal static string ETestLogging_eImported {
            get {
                return ResourceManager.GetString("ETestLogging.eImported", resourceCulture);
            }
        }

        internal static string ETestLogging_eLogin {
            get {
                return ResourceManager.GetString("ETestLogging.eLogin", resourceCulture);
            }
        }

        internal static string ETestLogging_eLogout {
            get {
                return ResourceManager.GetString("ETestLogging.eLogout", resourceCulture);
            }
        }

        internal static string ETestLogging_eMoviePlay {
            get {
                return ResourceManager.GetString("ETestLogging.eMoviePlay", resourceCulture);
            }
        }

        internal static string ETestLogging_eMovieStop {
            get {
                return ResourceManager.GetString("ETestLogging.eMovieStop", resourceCulture);
            }
        }

        internal static string ETestLogging_eNoShow {
            get {
                return ResourceManager.GetString("ETestLogging.eNoShow", resourceCulture);
            }
        }

        internal static string ETestLogging_eOpen {
            get {
                return ResourceManager.GetString("ETestLogging.eOpen", resourceCulture);
            }
        }

        internal static string ETestLogging_ePayment {
            get {
                return ResourceManager.GetString("ETestLogging.ePayment", resourceCulture);
            }
        }

        internal static string ETestLogging_eReOpen {
            get {
                return ResourceManager.GetString("ETestLogging.eReOpen", resourceCulture);
            }
        }

        internal static string ETestLogging_eReviewed {
            get {
                return ResourceManager.GetString("ETestLogging.eReviewed", resourceCulture);
            }
        }

        internal static string ETestLogging_eStartExam {
            get {
                return ResourceManager.GetString("ETestLogging.eStartExam", resourceCulture);
            }
        }

        internal static string ETestLogging_eStartManageExam {
            get {
                return ResourceManager.GetString("ETestLogging.eStartManageExam", resourceCulture);
            }
        }

        internal static string ETestLogging_eStartPosttest {
            get {
                return ResourceManager.GetString("ETestLogging.eStartPosttest", resourceCulture);
            }
        }

        internal static string ETestLogging_eStartPreTest {
            get {
                return ResourceManager.GetString("ETestLogging.eStartPreTest", resourceCulture);
            }
        }

        internal static string ETestLogging_eStartVideoRec {
            get {
                return ResourceManager.GetString("ETestLogging.eStartVideoRec", resourceCulture);
            }
        }

        internal static string ETestLogging_eStopManageExam {
            get {
                return ResourceManager.GetString("ETestLogging.eStopManageExam", resourceCulture);
            }
        }

        internal static string ETestLogging_eStopVideoRec {
            get {
                return ResourceManager.GetString("ETestLogging.eStopVideoRec", resourceCulture);
            }
        }

        internal static string ETestLogging_eVoided {
            get {
                return ResourceManager.GetString("ETestLogging.eVoided", resourceCulture);
            }
        }

        internal static string ETestOptions_eComments {
            get {
                return ResourceManager.GetString("ETestOptions.eComments", resourceCulture);
            }
        }

        internal static string ETestOptions_eDate {
            get {
                return ResourceManager.GetString("ETestOptions.eDate", resourceCulture);
            }
        }

        internal static string ETestOptions_eExists {
            get {
                return ResourceManager.GetString("ETestOptions.eExists", resourceCulture);
            }
        }

        internal static string ETestOptions_eResult {
            get {
                return ResourceManager.GetString("ETestOptions.eResult", resourceCulture);
            }
        }

        internal static string ETestOptions_eTAClassType {
            get {
                return ResourceManager.GetString("ETestOptions.eTAClassType", resourceCulture);
            }
        }

        internal static string ETestOptions_eTAEnd {
            get {
                return ResourceManager.GetString("ETestOptions.eTAEnd", resourceCulture);
            }
        }

        internal static string ETestOptions_eTAStart {
            get {
                return ResourceManager.GetString("ETestOptions.eTAStart", resourceCulture);
            }
        }

        internal static string ETestOptions_eTAStatus {
            get {
                return ResourceManager.GetString("ETestOptions.eTAStatus", resourceCulture);
            }
        }

        internal static string ETestOptions_eType {
            get {
                return ResourceManager.GetString("ETestOptions.eType", resourceCulture);
            }
        }

        internal static string ETestTypes_eContEd {
            get {
                return ResourceManager.GetString("ETestTypes.eContEd", resourceCulture);
            }
        }

        internal static string ETestTypes_eEyeDetect {
            get {
                return ResourceManager.GetString("ETestTypes.eEyeDetect", resourceCulture);
            }
        }

        internal static string ETestTypes_ePolygraph {
            get {
                return ResourceManager.GetString("ETestTypes.ePolygraph", resourceCulture);
            }
        }

        internal static string ETestTypes_eQuestionnaire {
            get {
                return ResourceManager.GetString("ETestTypes.eQuestionnaire", resourceCulture);
            }
        }

        internal static string ETestTypes_eSubTest {
            get {
                return ResourceManager.GetString("ETestTypes.eSubTest", resourceCulture);
            }
        }

        internal static string ETestTypes_eTeleTester {
            get {
                return ResourceManager.GetString("ETestTypes.eTeleTester", resourceCulture);
            }
        }

        internal static string ETestTypes_eTopLevel {
            get {
                return ResourceManager.GetString("ETestTypes.eTopLevel", resourceCulture);
            }
        }

        internal static string ETestTypes_eTTPolygraph {
            get {
                return ResourceManager.GetString("ETestTypes.eTTPolygraph", resourceCulture);
            }
        }

        internal static string ETrackedTestStatus_eCancelled {
            get {
                return ResourceManager.GetString("ETrackedTestStatus.eCancelled", resourceCulture);
            }
        }

        internal static string ETrackedTestStatus_eComplete {
            get {
                return ResourceManager.GetString("ETrackedTestStatus.eComplete", resourceCulture);
            }
        }

        internal static string ETrackedTestStatus_eFailed {
            get {
                return ResourceManager.GetString("ETrackedTestStatus.eFailed", resourceCulture);
            }
        }

        internal static string ETrackedTestStatus_eOnHold {
            get {
                return ResourceManager.GetString("ETrackedTestStatus.eOnHold", resourceCulture);
            }
        }

        internal static string ETrackedTestStatus_eOpen {
            get {
                return ResourceManager.GetString("ETrackedTestStatus.eOpen", resourceCulture);
            }
        }

        internal static string ETrackedTestStatus_eReopened {
            get {
                return ResourceManager.GetString("ETrackedTestStatus.eReopened", resourceCulture);
            }
        }

        internal static string ETrackedTestStatus_eVoided {
            get {
                return ResourceManager.GetString("ETrackedTestStatus.eVoided", resourceCulture);
            }
        }

        internal static string EType_eCommercial {
            get {
                return ResourceManager.GetString("EType.eCommercial", resourceCulture);
            }
        }

        internal static string EType_eFederalGovernment {
            get {
                return ResourceManager.GetString("EType.eFederalGovernment", resourceCulture);
            }
        }

        internal static string EType_eForeignGovernment {
            get {
                return ResourceManager.GetString("EType.eForeignGovernment", resourceCulture);
            }
        }

        internal static string EType_eLocalGovernment {
            get {
                return ResourceManager.GetString("EType.eLocalGovernment", resourceCulture);
            }
        }

        internal static string EType_eStateGovernment {
            get {
                return ResourceManager.GetString("EType.eStateGovernment", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap folder {
            get {
                object obj = ResourceManager.GetObject("folder", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap forward {
            get {
                object obj = ResourceManager.GetObject("forward", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap home {
            get {
                object obj = ResourceManager.GetObject("home", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap mail {
            get {
                object obj = ResourceManager.GetObject("mail", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap note {
            get {
                object obj = ResourceManager.GetObject("note", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap openfolder {
            get {
                object obj = ResourceManager.GetObject("openfolder", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap proposal {
            get {
                object obj = ResourceManager.GetObject("proposal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap red_x {
            get {
                object obj = ResourceManager.GetObject("red x", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string s_Actions {
            get {
                return ResourceManager.GetString("s_Actions", resourceCulture);
            }
        }

        internal static string s_AllDivisions {
            get {
                return ResourceManager.GetString("s_AllDivisions", resourceCulture);
            }
        }

        internal static string s_Amount {
            get {
                return ResourceManager.GetString("s_Amount", resourceCulture);
            }
        }

        internal static string s_AppTermThread {
            get {
                return ResourceManager.GetString("s_AppTermThread", resourceCulture);
            }
        }

        internal static string s_AppTermThreadTitle {
            get {
                return ResourceManager.GetString("s_AppTermThreadTitle", resourceCulture);
            }
        }

        internal static string s_Authorizations {
            get {
                return ResourceManager.GetString("s_Authorizations", resourceCulture);
            }
        }

        internal static string s_Available {
            get {
                return ResourceManager.GetString("s_Available", resourceCulture);
            }
        }

        internal static string s_BtnClear {
            get {
                return ResourceManager.GetString("s_BtnClear", resourceCulture);
            }
        }

        internal static string s_BtnDelete {
            get {
                return ResourceManager.GetString("s_BtnDelete", resourceCulture);
            }
        }

        internal static string s_BtnOptions {
            get {
                return ResourceManager.GetString("s_BtnOptions", resourceCulture);
            }
        }

        internal static string s_BtnSave {
            get {
                return ResourceManager.GetString("s_BtnSave", resourceCulture);
            }
        }

        internal static string s_BtnSavedSigs {
            get {
                return ResourceManager.GetString("s_BtnSavedSigs", resourceCulture);
            }
        }

        internal static string s_ChangeToAppTitle {
            get {
                return ResourceManager.GetString("s_ChangeToAppTitle", resourceCulture);
            }
        }

        internal static string s_CheckingUpdHQ {
            get {
                return ResourceManager.GetString("s_CheckingUpdHQ", resourceCulture);
            }
        }

        internal static string s_ClearAllFieldsConf {
            get {
                return ResourceManager.GetString("s_ClearAllFieldsConf", resourceCulture);
            }
        }

        internal static string s_ClearAllFieldsTitle {
            get {
                return ResourceManager.GetString("s_ClearAllFieldsTitle", resourceCulture);
            }
        }

        internal static string s_ColClientName {
            get {
                return ResourceManager.GetString("s_ColClientName", resourceCulture);
            }
        }

        internal static string s_ColExportName {
            get {
                return ResourceManager.GetString("s_ColExportName", resourceCulture);
            }
        }

        internal static string s_Comments {
            get {
                return ResourceManager.GetString("s_Comments", resourceCulture);
            }
        }

        internal static string s_ConfChange {
            get {
                return ResourceManager.GetString("s_ConfChange", resourceCulture);
            }
        }

        internal static string s_ConfChangeApp {
            get {
                return ResourceManager.GetString("s_ConfChangeApp", resourceCulture);
            }
        }

        internal static string s_ConnectedTo {
            get {
                return ResourceManager.GetString("s_ConnectedTo", resourceCulture);
            }
        }

        internal static string s_CRError {
            get {
                return ResourceManager.GetString("s_CRError", resourceCulture);
            }
        }

        internal static string s_CRRequired {
            get {
                return ResourceManager.GetString("s_CRRequired", resourceCulture);
            }
        }

        internal static string s_CSGetDates {
            get {
                return ResourceManager.GetString("s_CSGetDates", resourceCulture);
            }
        }

        internal static string s_CSList {
            get {
                return ResourceManager.GetString("s_CSList", resourceCulture);
            }
        }

        internal static string s_CSVFilesFilter {
            get {
                return ResourceManager.GetString("s_CSVFilesFilter", resourceCulture);
            }
        }

        internal static string s_DatePaid {
            get {
                return ResourceManager.GetString("s_DatePaid", resourceCulture);
            }
        }

        internal static string s_Default {
            get {
                return ResourceManager.GetString("s_Default", resourceCulture);
            }
        }

        internal static string s_DefTemplateName {
            get {
                return ResourceManager.GetString("s_DefTemplateName", resourceCulture);
            }
        }

        internal static string s_DelSigConfPostfix {
            get {
                return ResourceManager.GetString("s_DelSigConfPostfix", resourceCulture);
            }
        }

        internal static string s_DelSigConfPrefix {
            get {
                return ResourceManager.GetString("s_DelSigConfPrefix", resourceCulture);
            }
        }

        internal static string s_DelSigConfTitle {
            get {
                return ResourceManager.GetString("s_DelSigConfTitle", resourceCulture);
            }
        }

        internal static string s_DepositBy {
            get {
                return ResourceManager.GetString("s_DepositBy", resourceCulture);
            }
        }

        internal static string s_DepositInfo {
            get {
                return ResourceManager.GetString("s_DepositInfo", resourceCulture);
            }
        }

        internal static string s_DepositSummary {
            get {
                return ResourceManager.GetString("s_DepositSummary", resourceCulture);
            }
        }

        internal static string s_DisplayName {
            get {
                return ResourceManager.GetString("s_DisplayName", resourceCulture);
            }
        }

        internal static string s_DownloadComplete {
            get {
                return ResourceManager.GetString("s_DownloadComplete", resourceCulture);
            }
        }

        internal static string s_DownloadErr {
            get {
                return ResourceManager.GetString("s_DownloadErr", resourceCulture);
            }
        }

        internal static string s_DownloadFail {
            get {
                return ResourceManager.GetString("s_DownloadFail", resourceCulture);
            }
        }

        internal static string s_DownloadFailed {
            get {
                return ResourceManager.GetString("s_DownloadFailed", resourceCulture);
            }
        }

        internal static string s_Downloading {
            get {
                return ResourceManager.GetString("s_Downloading", resourceCulture);
            }
        }

        internal static string s_DownloadUpdate {
            get {
                return ResourceManager.GetString("s_DownloadUpdate", resourceCulture);
            }
        }

        internal static string s_DownloadWait {
            get {
                return ResourceManager.GetString("s_DownloadWait", resourceCulture);
            }
        }

        internal static string s_EndDate {
            get {
                return ResourceManager.GetString("s_EndDate", resourceCulture);
            }
        }

        internal static string s_ExportDates {
            get {
                return ResourceManager.GetString("s_ExportDates", resourceCulture);
            }
        }

        internal static string s_ExportEndDate {
            get {
                return ResourceManager.GetString("s_ExportEndDate", resourceCulture);
            }
        }

        internal static string s_ExportSelectClient {
            get {
                return ResourceManager.GetString("s_ExportSelectClient", resourceCulture);
            }
        }

        internal static string s_ExportStartDate {
            get {
                return ResourceManager.GetString("s_ExportStartDate", resourceCulture);
            }
        }

        internal static string s_ExportTitle {
            get {
                return ResourceManager.GetString("s_ExportTitle", resourceCulture);
            }
        }

        internal static string s_FailedOpenFile {
            get {
                return ResourceManager.GetString("s_FailedOpenFile", resourceCulture);
            }
        }

        internal static string s_FatalError {
            get {
                return ResourceManager.GetString("s_FatalError", resourceCulture);
            }
        }

        internal static string s_FatalErrorTitle {
            get {
                return ResourceManager.GetString("s_FatalErrorTitle", resourceCulture);
            }
        }

        internal static string s_Found {
            get {
                return ResourceManager.GetString("s_Found", resourceCulture);
            }
        }

        internal static string s_GrammarCheckComp {
            get {
                return ResourceManager.GetString("s_GrammarCheckComp", resourceCulture);
            }
        }

        internal static string s_GrammarCheckTitle {
            get {
                return ResourceManager.GetString("s_GrammarCheckTitle", resourceCulture);
            }
        }

        internal static string s_HidePatron {
            get {
                return ResourceManager.GetString("s_HidePatron", resourceCulture);
            }
        }

        internal static string s_HQLogTitle {
            get {
                return ResourceManager.GetString("s_HQLogTitle", resourceCulture);
            }
        }

        internal static string s_HQUpdate {
            get {
                return ResourceManager.GetString("s_HQUpdate", resourceCulture);
            }
        }

        internal static string s_Logger {
            get {
                return ResourceManager.GetString("s_Logger", resourceCulture);
            }
        }

        internal static string s_LoggerDisabled {
            get {
                return ResourceManager.GetString("s_LoggerDisabled", resourceCulture);
            }
        }

        internal static string s_Message {
            get {
                return ResourceManager.GetString("s_Message", resourceCulture);
            }
        }

        internal static string s_MIClearAllFields {
            get {
                return ResourceManager.GetString("s_MIClearAllFields", resourceCulture);
            }
        }

        internal static string s_MISaveTemplate {
            get {
                return ResourceManager.GetString("s_MISaveTemplate", resourceCulture);
            }
        }

        internal static string s_MLLastSentError {
            get {
                return ResourceManager.GetString("s_MLLastSentError", resourceCulture);
            }
        }

        internal static string s_MLNotNewContacts {
            get {
                return ResourceManager.GetString("s_MLNotNewContacts", resourceCulture);
            }
        }

        internal static string s_MLRepeatCountError {
            get {
                return ResourceManager.GetString("s_MLRepeatCountError", resourceCulture);
            }
        }

        internal static string s_NoUpdates {
            get {
                return ResourceManager.GetString("s_NoUpdates", resourceCulture);
            }
        }

        internal static string s_NoUpdatesTitle {
            get {
                return ResourceManager.GetString("s_NoUpdatesTitle", resourceCulture);
            }
        }

        internal static string s_PatronSent {
            get {
                return ResourceManager.GetString("s_PatronSent", resourceCulture);
            }
        }

        internal static string s_PatronSent1 {
            get {
                return ResourceManager.GetString("s_PatronSent1", resourceCulture);
            }
        }

        internal static string s_PatronSent2 {
            get {
                return ResourceManager.GetString("s_PatronSent2", resourceCulture);
            }
        }

        internal static string s_PatronSMS {
            get {
                return ResourceManager.GetString("s_PatronSMS", resourceCulture);
            }
        }

        internal static string s_PatronSMSDet {
            get {
                return ResourceManager.GetString("s_PatronSMSDet", resourceCulture);
            }
        }

        internal static string s_Payee {
            get {
                return ResourceManager.GetString("s_Payee", resourceCulture);
            }
        }

        internal static string s_PaymentType {
            get {
                return ResourceManager.GetString("s_PaymentType", resourceCulture);
            }
        }

        internal static string s_ReportExported {
            get {
                return ResourceManager.GetString("s_ReportExported", resourceCulture);
            }
        }

        internal static string s_Required {
            get {
                return ResourceManager.GetString("s_Required", resourceCulture);
            }
        }

        internal static string s_RequiredCaps {
            get {
                return ResourceManager.GetString("s_RequiredCaps", resourceCulture);
            }
        }

        internal static string s_RptClientSiteSummary {
            get {
                return ResourceManager.GetString("s_RptClientSiteSummary", resourceCulture);
            }
        }

        internal static string s_RptServerUpd {
            get {
                return ResourceManager.GetString("s_RptServerUpd", resourceCulture);
            }
        }

        internal static string s_RptServerUpdAvail {
            get {
                return ResourceManager.GetString("s_RptServerUpdAvail", resourceCulture);
            }
        }

        internal static string s_RptServerUpdReq {
            get {
                return ResourceManager.GetString("s_RptServerUpdReq", resourceCulture);
            }
        }

        internal static string s_RptTeleTesterCard {
            get {
                return ResourceManager.GetString("s_RptTeleTesterCard", resourceCulture);
            }
        }

        internal static string s_RptTestQuestionList {
            get {
                return ResourceManager.GetString("s_RptTestQuestionList", resourceCulture);
            }
        }

        internal static string s_SaveNewMsgConf {
            get {
                return ResourceManager.GetString("s_SaveNewMsgConf", resourceCulture);
            }
        }

        internal static string s_SaveNewMsgTitle {
            get {
                return ResourceManager.GetString("s_SaveNewMsgTitle", resourceCulture);
            }
        }

        internal static string s_SaveSigConf {
            get {
                return ResourceManager.GetString("s_SaveSigConf", resourceCulture);
            }
        }

        internal static string s_SaveSigConfTitle {
            get {
                return ResourceManager.GetString("s_SaveSigConfTitle", resourceCulture);
            }
        }

        internal static string s_SaveTemplateConf {
            get {
                return ResourceManager.GetString("s_SaveTemplateConf", resourceCulture);
            }
        }

        internal static string s_SaveTemplateConfTitle {
            get {
                return ResourceManager.GetString("s_SaveTemplateConfTitle", resourceCulture);
            }
        }

        internal static string s_SelectExport {
            get {
                return ResourceManager.GetString("s_SelectExport", resourceCulture);
            }
        }

        internal static string s_SelectExportTitle {
            get {
                return ResourceManager.GetString("s_SelectExportTitle", resourceCulture);
            }
        }

        internal static string s_SelReportDates {
            get {
                return ResourceManager.GetString("s_SelReportDates", resourceCulture);
            }
        }

        internal static string s_SeriousError {
            get {
                return ResourceManager.GetString("s_SeriousError", resourceCulture);
            }
        }

        internal static string s_SeriousErrorTitle {
            get {
                return ResourceManager.GetString("s_SeriousErrorTitle", resourceCulture);
            }
        }

        internal static string s_ShowPatron {
            get {
                return ResourceManager.GetString("s_ShowPatron", resourceCulture);
            }
        }

        internal static string s_StartDate {
            get {
                return ResourceManager.GetString("s_StartDate", resourceCulture);
            }
        }

        internal static string s_UnitDay {
            get {
                return ResourceManager.GetString("s_UnitDay", resourceCulture);
            }
        }

        internal static string s_UnitDays {
            get {
                return ResourceManager.GetString("s_UnitDays", resourceCulture);
            }
        }

        internal static string s_UnitMonth {
            get {
                return ResourceManager.GetString("s_UnitMonth", resourceCulture);
            }
        }

        internal static string s_UnitMonths {
            get {
                return ResourceManager.GetString("s_UnitMonths", resourceCulture);
            }
        }

        internal static string s_UnitYear {
            get {
                return ResourceManager.GetString("s_UnitYear", resourceCulture);
            }
        }

        internal static string s_UnitYears {
            get {
                return ResourceManager.GetString("s_UnitYears", resourceCulture);
            }
        }

        internal static string s_Update {
            get {
                return ResourceManager.GetString("s_Update", resourceCulture);
            }
        }

        internal static string s_UpdateAvailable {
            get {
                return ResourceManager.GetString("s_UpdateAvailable", resourceCulture);
            }
        }

        internal static string s_UpdateAvailableTitle {
            get {
                return ResourceManager.GetString("s_UpdateAvailableTitle", resourceCulture);
            }
        }

        internal static string s_UpdateMsgConf {
            get {
                return ResourceManager.GetString("s_UpdateMsgConf", resourceCulture);
            }
        }

        internal static string s_UpdateMsgTitle {
            get {
                return ResourceManager.GetString("s_UpdateMsgTitle", resourceCulture);
            }
        }

        internal static string s_UpdateNowReq {
            get {
                return ResourceManager.GetString("s_UpdateNowReq", resourceCulture);
            }
        }

        internal static string s_UpdateNowReqTitle {
            get {
                return ResourceManager.GetString("s_UpdateNowReqTitle", resourceCulture);
            }
        }

        internal static string s_UpdateReqExit {
            get {
                return ResourceManager.GetString("s_UpdateReqExit", resourceCulture);
            }
        }

        internal static string s_UpdateReqWillExit {
            get {
                return ResourceManager.GetString("s_UpdateReqWillExit", resourceCulture);
            }
        }

        internal static string s_UpdRequired {
            get {
                return ResourceManager.GetString("s_UpdRequired", resourceCulture);
            }
        }

        internal static string s_VCardConvert {
            get {
                return ResourceManager.GetString("s_VCardConvert", resourceCulture);
            }
        }

        internal static string s_VCardConvertMsg {
            get {
                return ResourceManager.GetString("s_VCardConvertMsg", resourceCulture);
            }
        }

        internal static string s_VCardSave {
            get {
                return ResourceManager.GetString("s_VCardSave", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap seal {
            get {
                object obj = ResourceManager.GetObject("seal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap task {
            get {
                object obj = ResourceManager.GetObject("task", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap unlock {
            get {
                object obj = ResourceManager.GetObject("unlock", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap user {
            get {
                object obj = ResourceManager.GetObject("user", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
