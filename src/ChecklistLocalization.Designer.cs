namespace HQ {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    ///   Its texts are in HQ.ChecklistLocalization.resx beside it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ChecklistLocalization {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ChecklistLocalization() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("HQ.ChecklistLocalization", typeof(ChecklistLocalization).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select the new due date for this checklist:.
        /// </summary>
        internal static string s_AskNewDate {
            get {
                return ResourceManager.GetString("s_AskNewDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Assign this checklist to.
        /// </summary>
        internal static string s_Assign {
            get {
                return ResourceManager.GetString("s_Assign", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to was assigned the checklist.
        /// </summary>
        internal static string s_AssignedMid {
            get {
                return ResourceManager.GetString("s_AssignedMid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User.
        /// </summary>
        internal static string s_AssignedPrefix {
            get {
                return ResourceManager.GetString("s_AssignedPrefix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select the user to assign this checklist to:.
        /// </summary>
        internal static string s_AssignUser {
            get {
                return ResourceManager.GetString("s_AssignUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Assign Checklist.
        /// </summary>
        internal static string s_AssignUserTitle {
            get {
                return ResourceManager.GetString("s_AssignUserTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Comments:.
        /// </summary>
        internal static string s_Comments {
            get {
                return ResourceManager.GetString("s_Comments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Complete.
        /// </summary>
        internal static string s_Complete {
            get {
                return ResourceManager.GetString("s_Complete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel this checklist?  Please enter the reason:.
        /// </summary>
        internal static string s_ConfCancel {
            get {
                return ResourceManager.GetString("s_ConfCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel Checklist.
        /// </summary>
        internal static string s_ConfCancelTitle {
            get {
                return ResourceManager.GetString("s_ConfCancelTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mark this checklist as failed?  Please enter the reason:.
        /// </summary>
        internal static string s_ConfFail {
            get {
                return ResourceManager.GetString("s_ConfFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fail Checklist.
        /// </summary>
        internal static string s_ConfFailTitle {
            get {
                return ResourceManager.GetString("s_ConfFailTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Put this checklist on hold?  Please enter the reason:.
        /// </summary>
        internal static string s_ConfHold {
            get {
                return ResourceManager.GetString("s_ConfHold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hold Checklist.
        /// </summary>
        internal static string s_ConfHoldTitle {
            get {
                return ResourceManager.GetString("s_ConfHoldTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start a new checklist?  Please enter its name:.
        /// </summary>
        internal static string s_ConfNew {
            get {
                return ResourceManager.GetString("s_ConfNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New Checklist.
        /// </summary>
        internal static string s_ConfNewBtn {
            get {
                return ResourceManager.GetString("s_ConfNewBtn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A checklist needs a name..
        /// </summary>
        internal static string s_ConfNewErr {
            get {
                return ResourceManager.GetString("s_ConfNewErr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New Checklist.
        /// </summary>
        internal static string s_ConfNewTitle {
            get {
                return ResourceManager.GetString("s_ConfNewTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reopen this checklist?  Please enter the reason:.
        /// </summary>
        internal static string s_ConfOpen {
            get {
                return ResourceManager.GetString("s_ConfOpen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reopen Checklist.
        /// </summary>
        internal static string s_ConfOpenTitle {
            get {
                return ResourceManager.GetString("s_ConfOpenTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mark this checklist as not used?  Please enter the reason:.
        /// </summary>
        internal static string s_ConfUnused {
            get {
                return ResourceManager.GetString("s_ConfUnused", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Checklist Not Used.
        /// </summary>
        internal static string s_ConfUnusedTitle {
            get {
                return ResourceManager.GetString("s_ConfUnusedTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        internal static string s_Error {
            get {
                return ResourceManager.GetString("s_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed.
        /// </summary>
        internal static string s_Failed {
            get {
                return ResourceManager.GetString("s_Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter the reason for the new due date:.
        /// </summary>
        internal static string s_NewDateConf {
            get {
                return ResourceManager.GetString("s_NewDateConf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New Due Date.
        /// </summary>
        internal static string s_newDateConfTitle {
            get {
                return ResourceManager.GetString("s_newDateConfTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New due date for the checklist.
        /// </summary>
        internal static string s_NewDateNote {
            get {
                return ResourceManager.GetString("s_NewDateNote", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to was removed from the checklist.
        /// </summary>
        internal static string s_UnassignedNoteMid {
            get {
                return ResourceManager.GetString("s_UnassignedNoteMid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User.
        /// </summary>
        internal static string s_UnassignedNotePrefix {
            get {
                return ResourceManager.GetString("s_UnassignedNotePrefix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to from this checklist?.
        /// </summary>
        internal static string s_UnassignPostfix {
            get {
                return ResourceManager.GetString("s_UnassignPostfix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove.
        /// </summary>
        internal static string s_UnassignPrefix {
            get {
                return ResourceManager.GetString("s_UnassignPrefix", resourceCulture);
            }
        }
    }
}
