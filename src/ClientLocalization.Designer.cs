namespace HQ {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    ///   Its texts are in HQ.ClientLocalization.resx beside it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ClientLocalization {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ClientLocalization() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("HQ.ClientLocalization", typeof(ClientLocalization).Assembly);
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
        ///   Looks up a localized string similar to Please choose the client type before adding a proposal..
        /// </summary>
        internal static string s_AddProposalNoClientType {
            get {
                return ResourceManager.GetString("s_AddProposalNoClientType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Client Level Contacts.
        /// </summary>
        internal static string s_ClientLevelContacts {
            get {
                return ResourceManager.GetString("s_ClientLevelContacts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copy this to the clipboard?.
        /// </summary>
        internal static string s_CopyToClipboard {
            get {
                return ResourceManager.GetString("s_CopyToClipboard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copy to Clipboard.
        /// </summary>
        internal static string s_CopyToClipboardTitle {
            get {
                return ResourceManager.GetString("s_CopyToClipboardTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit Client.
        /// </summary>
        internal static string s_EditClient {
            get {
                return ResourceManager.GetString("s_EditClient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        internal static string s_ErrorTitle {
            get {
                return ResourceManager.GetString("s_ErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter a name before saving..
        /// </summary>
        internal static string s_MissingName {
            get {
                return ResourceManager.GetString("s_MissingName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        internal static string s_NameRequired {
            get {
                return ResourceManager.GetString("s_NameRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New Client.
        /// </summary>
        internal static string s_NewClient {
            get {
                return ResourceManager.GetString("s_NewClient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New Vendor.
        /// </summary>
        internal static string s_NewVendor {
            get {
                return ResourceManager.GetString("s_NewVendor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save the changes to this client?.
        /// </summary>
        internal static string s_SaveClient {
            get {
                return ResourceManager.GetString("s_SaveClient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save Client.
        /// </summary>
        internal static string s_SaveClientTitle {
            get {
                return ResourceManager.GetString("s_SaveClientTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to These fields must be filled in before saving.
        /// </summary>
        internal static string s_SaveErrorFields {
            get {
                return ResourceManager.GetString("s_SaveErrorFields", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing Fields.
        /// </summary>
        internal static string s_SaveErrorFieldsTitle {
            get {
                return ResourceManager.GetString("s_SaveErrorFieldsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save Error.
        /// </summary>
        internal static string s_SaveErrorTitle {
            get {
                return ResourceManager.GetString("s_SaveErrorTitle", resourceCulture);
            }
        }
    }
}
