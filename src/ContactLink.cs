using System;

namespace HQ
{
    /// <summary>
    /// A row of contact_links: ties a contact to a client, contract or site (FO_LinkLoc/FK_LinkLoc).
    /// LinkOptions holds these flags.
    /// </summary>
    public class ContactLink
    {
        [Flags]
        public enum EOptions
        {
            /// <summary>The contact's main location (at most one primary link per contact).</summary>
            Primary = 0x01,
            /// <summary>The contact may see everything at the location.</summary>
            Unrestricted = 0x02,
            /// <summary>The contact speaks for the client.</summary>
            Client = 0x04
        }
    }
}
