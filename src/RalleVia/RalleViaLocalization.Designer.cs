namespace HQ.RalleVia {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    ///   Its texts are in HQ.RalleVia.RalleViaLocalization.resx beside it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class RalleViaLocalization {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal RalleViaLocalization() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("HQ.RalleVia.RalleViaLocalization", typeof(RalleViaLocalization).Assembly);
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
        ///   Looks up a localized string similar to Could not start the SMS manager..
        /// </summary>
        internal static string s_CouldNotStartSMSMgr {
            get {
                return ResourceManager.GetString("s_CouldNotStartSMSMgr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forwarding SMS to.
        /// </summary>
        internal static string s_ForwardingTo {
            get {
                return ResourceManager.GetString("s_ForwardingTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The SMS data holds no JSON object..
        /// </summary>
        internal static string s_JSONErr {
            get {
                return ResourceManager.GetString("s_JSONErr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No usable cell phone number for employee.
        /// </summary>
        internal static string s_NoUsableCell {
            get {
                return ResourceManager.GetString("s_NoUsableCell", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not e-mail the SMS..
        /// </summary>
        internal static string s_SMSEmailErr {
            get {
                return ResourceManager.GetString("s_SMSEmailErr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SMS from.
        /// </summary>
        internal static string s_SMSFrom {
            get {
                return ResourceManager.GetString("s_SMSFrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SMS received from.
        /// </summary>
        internal static string s_SMSRecFrom {
            get {
                return ResourceManager.GetString("s_SMSRecFrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SMS sent to.
        /// </summary>
        internal static string s_SMSSentTo {
            get {
                return ResourceManager.GetString("s_SMSSentTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unexpected error in the SMS manager..
        /// </summary>
        internal static string s_SMSUnexpectedErr {
            get {
                return ResourceManager.GetString("s_SMSUnexpectedErr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Starting the SMS manager..
        /// </summary>
        internal static string s_StartingSMSMgr {
            get {
                return ResourceManager.GetString("s_StartingSMSMgr", resourceCulture);
            }
        }
    }
}
