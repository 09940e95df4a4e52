/*
 * Declares bit flags marking an address as primary, billing or mailing; values combine, with zero
 * for none.
 */
using System;
using System.Windows.Forms;

namespace HQ
{
    public class AddressSup
    {
        [Flags]
        public enum EOptions
        {
            eNone    = 0x0000,
            ePrimary = 0x0001,
            eBilling = 0x0002,
            eMailing = 0x0004,
        }
    }
}
