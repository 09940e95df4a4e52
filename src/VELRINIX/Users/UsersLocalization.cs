/*
 * Looks up the Users area's localized strings from resources embedded in this assembly. Each
 * string property asks a lazily created ResourceManager for the entry named after it and passes
 * the Culture value, so setting Culture changes the language of every later lookup.
 */
using System.Text;
using System.Data;

namespace HQ.Users
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class UsersLocalization {

        /// <summary>
        /// Created on first use by ResourceManager and reused afterwards.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Null until set; with a null culture, ResourceManager uses the thread's current UI
        /// culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UsersLocalization() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // If two threads race here, each may build a manager and the last assignment is
                // kept; both read the same resources.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // Resources are found under this base name in the assembly that defines this
                    // class.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VELRINIX.Users.UsersLocalization", typeof(UsersLocalization).Assembly);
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
        
        /// <summary>
        /// Each property returns null if its key is missing from the resources for the culture and
        /// its fallbacks.
        /// </summary>
        internal static string s_AssignedToCL {
            get {
                return ResourceManager.GetString("s_AssignedToCL", resourceCulture);
            }
        }
        
        internal static string s_Login {
            get {
                return ResourceManager.GetString("s_Login", resourceCulture);
            }
        }
        
        internal static string s_Logout {
            get {
                return ResourceManager.GetString("s_Logout", resourceCulture);
            }
        }

        internal static string s_NewVersion {
            get {
                return ResourceManager.GetString("s_NewVersion", resourceCulture);
            }
        }

        internal static string s_None {
            get {
                return ResourceManager.GetString("s_None", resourceCulture);
            }
        }
    }
}
