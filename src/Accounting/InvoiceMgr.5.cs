/*
 * Holds part of the invoice manager form: two private helper classes for list rows, and the
 * handlers for picking a client or a contract. ContactInfo holds a contact's or member's details,
 * and its Name property formats the display name. DocItem turns a test series or a fringe-type
 * data row into a three-column list row. Each combo-box handler starts its async loads first,
 * saves the selected key as a local setting, and then awaits the loads. After the loads finish,
 * each handler calls SanityCheckUI.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Media;
using System.Threading.Tasks;
using System.Windows.Forms;




using HQ.Reports;




namespace HQ.Accounting
    {
    public partial class InvoiceMgr : Form
        {
        // A bit of a work-around to be able to include all membership info as "client" info.
        private class ContactInfo
            {
            public bool Active { get; set; } = false;
            public PrimaryKey Key { get; set; } = null;
            public PrimaryKey MemKey { get; set; } = null;
            public string LastName { get; set; }
            public string FirstName { get; set; }
            /// <summary>
            /// Title empty gives "Smith, Ann"; Title "Owner" with both names empty gives "Owner";
            /// all three set gives "Smith, Ann (Owner)". With Title empty and both names null the
            /// result is ", ".
            /// </summary>
            public string Name
                {
                get
                    {
                    if (string.IsNullOrEmpty(Title))
                        return LastName + ", " + FirstName;
                    else if (string.IsNullOrEmpty(FirstName) && string.IsNullOrEmpty(LastName))
                        return Title;
                    else
                        return $"{LastName}, {FirstName} ({Title})";
                    }
                }
            public string Title { get; set; }
            public string Comments { get; set; }
            public List<string> Emails { get; set; } = null;
            public List<string> PhoneNums { get; set; } = null;
            public Panel Panel { get; set; } = null;

            /// <summary>
            /// Both lists start empty, not null, so callers can add entries straight away.
            /// </summary>
            public ContactInfo(PrimaryKey inContactKey, PrimaryKey inMemKey)
                {
                Key = inContactKey;
                MemKey = inMemKey;
                Emails = new List<string>();
                PhoneNums = new List<string>();
                }
            }

        private class DocItem : PKListItem
            {
            public bool Mandatory { get; private set; } = false;
            public PrimaryKey DocKey { get; private set; } = null;
            public PrimaryKey FringeTypeKey { get; private set; } = null;
            public string FringeTypeName { get; private set; }

            public ChargeOption.EChargeOptionType ChargeOptionType { get; set; }
            /// <summary>
            /// The list row has three columns: a blank first column, the name, and a blank third
            /// column. The key passed to the base is the test series key.
            /// </summary>
            public DocItem(PrimaryKey inTestSeriesKey, string inName, ChargeOption.EChargeOptionType inType) : base(inTestSeriesKey)
                {
                ChargeOptionType = inType;

                string[] items = new string[] { string.Empty, inName,  string.Empty};
                SetItems(items);
                }

            /// <summary>
            /// DocKey stays null when the row's DocKey column is null, and the file column then
            /// shows the not-set text.
            /// </summary>
            public DocItem(DataRow row, PrimaryKey key) : base(key)
                {
                ChargeOptionType = ChargeOption.EChargeOptionType.DocumentFromFringe;
                FringeTypeKey = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
                FringeTypeName = row["Name"] as string;

                bool hasDoc = !row.IsNull("DocKey");
                if (hasDoc)
                    {
                    DocKey = new PrimaryKey(row, "DocKey", PrimaryKey.EOwner.eUnknown);
                    }

                string filename = hasDoc ? row["FileName"] as string : AccountingLocalization.s_NotSet;

                // The column value is unboxed as long before it is narrowed to int, because
                // unboxing a boxed long straight to int throws InvalidCastException.
                Tests.EFringeOptions options = (Tests.EFringeOptions)(int)(long)row["Options"];
                Mandatory = (options & Tests.EFringeOptions.eMandatory) != 0;
                // Only mandatory rows get an image: index 1 when a document is attached and 0 when
                // none is. Other rows keep the default ImageIndex.
                if(Mandatory)
                    ImageIndex = hasDoc ? 1 : 0;

                string[] items = new string[] { string.Empty, FringeTypeName, filename};
                SetItems(items);
                }
            }

        private delegate void AddInvoiceDelegate(Invoice invoice);
        private delegate void UpdateChargesDetailsDelegate(Invoice invoice);
        private delegate void UpdateInvoiceTabDelegate();


        private async void cb_Clients_Click(object sender, EventArgs e)
            {
            // Selection changes made while the form is loading are ignored.
            if (mLoading)
                return;

            PrimaryKey lastClient = null;
            if (cb_Clients.SelectedIndex >= 0)
                lastClient = (cb_Clients.SelectedItem as PKListItem).Key;

            // The contract load starts before the setting is saved, so both happen together. It is
            // awaited before SanityCheckUI so the check sees the loaded contracts. With no
            // selection, lastClient is null and a null value is saved.
            Task loadContracts = LoadContracts(lastClient);
            mConnMgr.SaveLocalSetting("INVMGR_LASTCLIENT", lastClient?.Index.ToString());
            await loadContracts;
            SanityCheckUI();
            }

        private async void cb_Contracts_Click(object sender, EventArgs e)
            {
            PrimaryKey lastContract = null;

            if (cb_Contracts.SelectedIndex >= 0)
                lastContract = (cb_Contracts.SelectedItem as PKListItem).Key;
            // Charges and contacts load at the same time. The charges are awaited first because
            // MapChargesToInvoices needs them. The contacts are awaited just before the UI check.
            Task loadCharges = LoadCharges(false, null, null);
            mConnMgr.SaveLocalSetting("INVMGR_LASTCONTRACT", lastContract?.Index.ToString());

            Task loadContacts = LoadContacts(PrimaryKey.EOwner.eContract, lastContract);
            mContractNotes.LoadDataAsync(PrimaryKey.EOwner.eContract, lastContract);

            await loadCharges;
            MapChargesToInvoices();

            await loadContacts;
            SanityCheckUI();
            }
        }
    }
