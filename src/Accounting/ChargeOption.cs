/*
 * Defines a list entry for a charge output option that holds a name, option flags, a type, a
 * fringe type key and a sort ordinal. CompareTo orders entries by ascending ordinal, and
 * UpdateItems turns the name and flags into the entry's two display texts.
 */
using System;
using System.Windows.Forms;

namespace HQ.Accounting
{
    public class ChargeOption : PKListItem, IComparable
    {
        public enum EDestinationOptions
        {
            User = 0,
            Contact = 1,
            Printer = 2,
        }

        public enum EChargeOptionType
        {
            DetailReport = 0,
            DocumentFromFringe = 1,
            ChargeReport = 99,
        }

        public enum EChargeOptions
        {
            None = 0,
            Duplex = 1,
        }

        public string name { get; set; }
        public EChargeOptions options { get; set; }
        public EChargeOptionType type { get; set; }
        public PrimaryKey fringeTypeKey { get; set; }
        public int ordinal { get; set; }

        public ChargeOption() : base((PrimaryKey)null) 
        {
            name = "";
            // The default ordinal of 9999 puts this entry after any entry with a smaller ordinal;
            // an ordinal of 5, for example, sorts ahead of it.
            ordinal = 9999;
        }

        public ChargeOption(string inName) : base(inName)
        {
            name = inName;
            ordinal = 9999;
        }

        public int CompareTo(object obj)
        {
            ChargeOption chargeOption = obj as ChargeOption;

            // A null or non-ChargeOption argument returns -1, so this entry sorts ahead of it.
            if (chargeOption == null)
                return -1;

            if (chargeOption.ordinal > ordinal)
                return -1;
            if (chargeOption.ordinal < ordinal)
                return 1;
            return 0;
        }

        public override void UpdateItems()
        {
            // When the flags are None, the second text is empty; when Duplex is set, it shows the
            // enum name "Duplex".
            string optionStr = (options == 0) ? "" : options.ToString();

            string[] items = { name, optionStr };
            SetItems(items);
        }
    }
}
