namespace HQ.Reports {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ReportsLocalization {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ReportsLocalization() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("HQ.Reports.ReportsLocalization", typeof(ReportsLocalization).Assembly);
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
        
        internal static string s_AskReadyToPrint {
            get {
                return ResourceManager.GetString("s_AskReadyToPrint", resourceCulture);
            }
        }
        
        internal static string s_ChangePrinters {
            get {
                return ResourceManager.GetString("s_ChangePrinters", resourceCulture);
            }
        }
        
        internal static string s_CheckPrinterReady {
            get {
                return ResourceManager.GetString("s_CheckPrinterReady", resourceCulture);
            }
        }
        
        internal static string s_NoPrinterMsg {
            get {
                return ResourceManager.GetString("s_NoPrinterMsg", resourceCulture);
            }
        }
        
        internal static string s_NoPrinterTitle {
            get {
                return ResourceManager.GetString("s_NoPrinterTitle", resourceCulture);
            }
        }
        
        internal static string s_ReadyToPrint {
            get {
                return ResourceManager.GetString("s_ReadyToPrint", resourceCulture);
            }
        }
        
        internal static string s_RSConnError {
            get {
                return ResourceManager.GetString("s_RSConnError", resourceCulture);
            }
        }
        
        internal static string s_RSConnErrorReCon {
            get {
                return ResourceManager.GetString("s_RSConnErrorReCon", resourceCulture);
            }
        }
        
        internal static string s_RSConnTest {
            get {
                return ResourceManager.GetString("s_RSConnTest", resourceCulture);
            }
        }
        
        internal static string s_RSError {
            get {
                return ResourceManager.GetString("s_RSError", resourceCulture);
            }
        }
        
        internal static string s_RSFailedComm {
            get {
                return ResourceManager.GetString("s_RSFailedComm", resourceCulture);
            }
        }
        
        internal static string s_RSFailedNetwork {
            get {
                return ResourceManager.GetString("s_RSFailedNetwork", resourceCulture);
            }
        }
        
        internal static string s_RSFailedStart {
            get {
                return ResourceManager.GetString("s_RSFailedStart", resourceCulture);
            }
        }
        
        internal static string s_RSNoConnMsg {
            get {
                return ResourceManager.GetString("s_RSNoConnMsg", resourceCulture);
            }
        }
    }
}
