/*
 * Supplies the phone country codes and binds them to WinForms phone-entry controls. The first call
 * to either CountryCodes overload loads every phone_codes row into a static cache, marks one of
 * them as the default, and then returns per-call copies whose display text is the full country
 * name or its abbreviation. The UI overload fills a country combo box and stores a shared UIData
 * in the Tag of each control it wires. The event handlers read that UIData back from the Tag.
 * Together they keep the "+code" label, the combo selection and the typed phone number consistent.
 */
namespace HQ.Data_Access;

using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

public class CountryCode : PKListItem
{
    /// <summary>
    /// Stays null until LoadDefaultCodes runs, and is then shared by every caller for the rest of
    /// the process. The key-based constructor also appends rows that the initial load did not
    /// return.
    /// </summary>
    private static List<CountryCode> sCountryCodes; // Static cache

    /// <summary>
    /// Set when the row's FK_CountryCode matches this key; otherwise LoadDefaultCodes may set it on
    /// the first cached entry.
    /// </summary>
    public bool Default { get; set; }

    public string Country { get; set; }
    public string Abbrev { get; set; }
    public string Code { get; set; }
    public int MinDigits { get; set; }
    public int MaxDigits { get; set; }


    public CountryCode(PrimaryKey inKey) : base(inKey)
    {
    }

    public CountryCode(CountryCode cc) : base(cc.Key)
    {
        Update(cc);
    }

    /// <summary>
    /// Looks first through copies of the cache, which also forces the cache to load. It queries
    /// phone_codes by key only when the key is not cached. A cache hit copies the fields but does
    /// not call UpdateItems or UpdateItemsShort.
    /// </summary>
    public CountryCode(ConnMgr inConnMgr, PrimaryKey inKey, bool inUseAbbrev = false) : base(inKey)
    {
        // Check static cache
        foreach (var item in CountryCodes(inConnMgr, inUseAbbrev))
        {
            if (item.Key == inKey)
            {
                Update(item);
                return;
            }
        }

        // This query has no FK_CountryCode column, so Update(DataRow) leaves Default false for
        // records loaded this way.
        string sql = "SELECT Country, Abbrev, CountryCode FROM phone_codes WHERE " + PrimaryKey.WhereClause;
        var q = new Query(inConnMgr, sql, "phone_codes");
        inKey.AddWhereParms(q);
        DataTable dt = q.Run();
        q.Close();

        if (dt.Rows.Count == 1)
        {
            Update(dt.Rows[0]);
            if (inUseAbbrev == true)
                UpdateItemsShort();
            else
                UpdateItems();
            // sCountryCodes cannot be null here because the CountryCodes call at the top of this
            // constructor ran LoadDefaultCodes. Adding this instance means a later lookup of the
            // same key is served from the cache.
            sCountryCodes.Add(this);
        }
    }

    public CountryCode(DataRow inRow) : base(inRow)
    {
        Update(inRow);
    }

    /// <summary>
    /// One instance is shared through the Tag of the combo box, the phone text box and the address
    /// box, so any of their handlers can reach the others.
    /// </summary>
    public class UIData
    {
        public ComboBox Countries {get;set;}
        public ComboBox Addresses {get;set;}
        public Label Label {get;set;}
        public TextBox Text {get;set;}
    }

    private void Update(DataRow inRow)
    {
        Country = inRow["Country"] as string;
        Abbrev = inRow["Abbrev"] as string;
        Code = inRow["CountryCode"] as string;

        // Only rows from the LEFT JOIN in LoadDefaultCodes carry FK_CountryCode; the key-based
        // query does not select it.
        if (inRow.Table.Columns.Contains("FK_CountryCode"))
        {
            var key = new PrimaryKey(inRow, "FK_CountryCode", PrimaryKey.EOwner.eUnknown);
            if (key == Key)
                Default = true;
        }
    }

    private void Update(CountryCode inCC)
    {
        Country = inCC.Country;
        Abbrev = inCC.Abbrev;
        Code = inCC.Code;
        Default = inCC.Default;
    }

    public override void UpdateItems()
    {
        SetItems(new string[] { Country });
    }

    public void UpdateItemsShort()
    {
        SetItems(new string[] { Abbrev});
    }

    /// <summary>
    /// Returns new copies each time, so setting display items on the result never changes the
    /// cached entries. The Default flag is copied along with the other fields.
    /// </summary>
    public static List<CountryCode> CountryCodes(ConnMgr inConnMgr, bool inUseAbbrev) // Option to use abbrev instead of full name
    {
        LoadDefaultCodes(inConnMgr);

        var list = new List<CountryCode>(sCountryCodes.Count);
        foreach (var item in sCountryCodes)
        {
            var newItem = new CountryCode(item);
            if (inUseAbbrev == true)
                newItem.UpdateItemsShort();
            else
                newItem.UpdateItems();
            list.Add(newItem);
        }
        return list;
    }

    private static void LoadDefaultCodes(ConnMgr inConnMgr)
    {
        // The cache loads once, and later calls return immediately. A load that finds no rows
        // still caches an empty list.
        if (sCountryCodes != null)
            return;

        var list = new List<CountryCode>();

        // The LEFT JOIN pairs every country row with the current user's row, so FK_CountryCode
        // holds that user's preferred country in every row. It is null when no user row matches.
        // Rows are ordered by Country, which makes list[0] the alphabetically first country.
        string sql = "SELECT phone_codes.PK_Index, Country, Abbrev, CountryCode, FK_CountryCode FROM phone_codes LEFT JOIN users ON users.PK_Index=@UserKey ORDER BY Country";
        var q = new Query(inConnMgr, sql, "phone_codes");
        q.AddInputParameter("@UserKey", inConnMgr.UserKey);
        DataTable dt = q.Run();
        q.Close();

        bool gotDefault = false;
        foreach (DataRow row in dt.Rows)
        {
            var newItem = new CountryCode(row);
            newItem.UpdateItems();
            list.Add(newItem);

            if (newItem.Default)
                gotDefault = true;
        }

        // If this didn't have a default and there were records... use the first one as the default
        if ((gotDefault == false) && (list.Count >= 1))
        {
            list[0].Default = true;
        }

        sCountryCodes = list;
    }

    /// <summary>
    /// Clears the combo box, attaches the handlers, fills the combo box and selects the default
    /// entry. It returns that entry, or null when the list is empty. Each call adds the event
    /// handlers again to the controls passed in.
    /// </summary>
    public static CountryCode CountryCodes(ConnMgr inConnMgr, bool inUseAbbrev, ComboBox inCountries, Label inLabel, TextBox inText=null, ComboBox inAddress=null)
    {
        var list = CountryCodes(inConnMgr, inUseAbbrev);

        inCountries.Items.Clear();
        inCountries.SelectedValueChanged += InCombo_SelectedValueChanged;

        var uid = new UIData() { Countries=inCountries, Label=inLabel, Text=inText, Addresses = inAddress };
        inCountries.Tag = uid; // Link the country list with this UI data

        // Link phonenumber to changing the country combobox if "+" changes
        if (inText != null)
        {
            inText.Tag = uid;
            inText.TextChanged += InText_TextChanged;
        }

        if (inAddress != null)
        {
            inAddress.Tag = uid;
            inAddress.TextChanged += InAddress_TextChanged;
        }

        CountryCode gotCC = null;

        // Scan to two loops so that "gotCC" isn't set till after the proper country is set in the dropdown
        foreach (var item in list)
        {
            // Assigning SelectedItem inside this loop would raise SelectedValueChanged while the
            // list is still partly filled. The selection therefore waits until every item has been
            // added.
            inCountries.Items.Add(item);
            if (item.Default)
                gotCC = item;
        }

        // If found, set it now
        if (gotCC != null)
        {
            // This raises SelectedValueChanged, which sets the label to "+" plus the code and may
            // reformat any number already in the text box.
            inCountries.SelectedItem = gotCC;
        }

        return gotCC;
    }

    private static void InAddress_TextChanged(object sender, EventArgs e)
    {
        try
        {
            var combo = sender as ComboBox;
            if (combo == null)
                return;
            var uid = combo.Tag as UIData;
            if (uid == null)
                return;

            var text = combo.Text;

            HandleTextChanged(text, uid);
        }
        catch
        {
        }
    }

    private static void InText_TextChanged(object sender, EventArgs e)
    {
        try
        {
            var text = sender as TextBox;
            if (text == null)
                return;
            var uid = text.Tag as CountryCode.UIData;
            if (uid == null)
                return;

            HandleTextChanged(text.Text, uid);
        }
        catch
        {
        }
    }

    /// <summary>
    /// A number that starts with '+' carries its own country code, so the combo box is disabled and
    /// emptied. Any other text re-enables the combo box. If nothing is selected, it selects the
    /// Default entry, or falls back to the first item.
    /// </summary>
    private static void HandleTextChanged(string inText, CountryCode.UIData inData)
    {
        if ((inText.Length > 0) && (inText[0] == '+'))
        {
            inData.Countries.Enabled = false;
            // Setting the index to -1 raises SelectedValueChanged with a null item, and that
            // handler also clears the label.
            inData.Countries.SelectedIndex = -1; // clear selected value
            if (inData.Label != null)
                inData.Label.Text = "";
        }
        else // Enable even if it has focus
        {
            inData.Countries.Enabled = true;

            if (inData.Countries.SelectedIndex < 0)
            {
                // If the combo box has no items, Items[0] throws, and the calling handler's catch
                // swallows the exception.
                CountryCode key = inData.Countries.Items[0] as CountryCode;
                foreach (var obj in inData.Countries.Items)
                {
                    var item = obj as CountryCode;
                    if ((item != null) && item.Default)
                    {
                        key = item;
                        break;
                    }
                }
                inData.Countries.SelectedItem = key;
            }
        }
    }

    /// <summary>
    /// Shows the selected country's code in the label, for example "+44" for Code "44". It then
    /// reformats any existing phone text for that country.
    /// </summary>
    private static void InCombo_SelectedValueChanged(object sender, EventArgs e)
    {
        try
        {
            var combo = sender as ComboBox;
            if (combo == null)
                return;
            var uid = combo.Tag as UIData;
            if (uid == null)
                return;

            var item = combo.SelectedItem as CountryCode;

            if (item != null)
            {
                uid.Label.Text = "+" + item.Code;

                if ((uid.Text != null) && (uid.Text.Text.Length > 0))
                {
                    var newText = PhoneNumFilter.Format(uid.Text.Text, item);
                    if (newText.Length > 0)
                    {
                        // Writing the text raises TextChanged, which re-enters HandleTextChanged.
                        // Because an item is already selected, that call only re-enables the combo
                        // box unless the new text starts with '+'.
                        uid.Text.Text = newText;
                    }
                }
            }
            else
                uid.Label.Text = "";
        }
        catch
        {
        }
    }
}
