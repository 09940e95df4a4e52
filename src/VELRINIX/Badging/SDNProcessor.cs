/*
 * Keeps local sanctions-list tables (persons, aliases, addresses) in step with three downloaded
 * comma-delimited files, and screens names against those tables. CheckForSDNChanges downloads the
 * files to the temp folder. ProcessSDNFiles then walks each file with ParseField, compares every
 * parsed line to rows already loaded into small map structs, and writes only new or changed lines.
 * ValidateEmployeeRecord and ValidateName expand a name into scored variants, look them up with
 * CheckName and CheckAlias, attach alias rows with RecordAliases and sort the hits by score. All
 * database work goes through the one ConnMgr given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data;

namespace HQ.Badging
{
    /// <summary>
    /// Holds no state besides the connection manager. The update path and the validation path can
    /// be called on the same instance in either order, and each creates its own Query and NonQuery
    /// objects from that manager.
    /// </summary>
    class SDNProcessor
    {
        // Holds a connection to the sql database
        private ConnMgr mConnMgr;

        public SDNProcessor(ConnMgr inConnMgr)
        {
            mConnMgr = inConnMgr;
        }

        /// <summary>
        /// Returns false only when one of the three downloads throws; that error is logged and
        /// nothing is processed. Once the downloads succeed, the files are processed and an event
        /// is saved. Exceptions raised while processing or saving are not caught here and reach the
        /// caller.
        /// </summary>
        public bool CheckForSDNChanges(HQ.App.Logger inLogger)
        {
            // All three files are written to the process temp folder under fixed names, so each
            // run overwrites the copies left by the previous run.
            string tempPath = Path.GetTempPath();
            FileInfo sdnFile = new FileInfo(tempPath + "sdn.csv");
            FileInfo addressFile = new FileInfo(tempPath + "add.csv");
            FileInfo aliasFile = new FileInfo(tempPath + "alt.csv");
            try
            {
                // Connect to the ftp server and download the files
                System.Net.WebClient webClient = new System.Net.WebClient();

                // Each URL comes from mConnMgr.GetServerValue under its own setting name, with the
                // built-in URL passed as the second argument. The downloads run one after another,
                // so if the alias download fails, the person file has already been replaced on
                // disk.
                inLogger.Log("Downloading SDN person file", null);
                string url = mConnMgr.GetServerValue("SDN_SDNFile", "ftp://ofacftp.treas.gov/fac_delim/sdn.csv", false);
                webClient.DownloadFile(url, sdnFile.FullName);

                inLogger.Log("Downloading SDN alias file", null);
                url = mConnMgr.GetServerValue("SDN_AliasFile", "ftp://ofacftp.treas.gov/fac_delim/alt.csv", false);
                webClient.DownloadFile(url, aliasFile.FullName);

                inLogger.Log("Downloading SDN address file", null);
                url = mConnMgr.GetServerValue("SDN_AddressFile", "ftp://ofacftp.treas.gov/fac_delim/add.csv", false);
                webClient.DownloadFile(url, addressFile.FullName);

                inLogger.Log("Downloads complete", null);
            }
            catch (Exception e)
            {
                inLogger.Error(e, "Could not download SDN data file.", null);
                return false;
            }

            // Runs only after all three downloads have finished. The processing order is persons,
            // aliases, addresses.
            ProcessSDNFiles(sdnFile, addressFile, aliasFile);

            // The event comments record each downloaded file's byte size, e.g. "SDN File: 1200
            // bytes", followed on separate lines by the alias and address sizes.
            HQ.ActionSys.Event sdnUpdated = new ActionSys.Event(HQ.ActionSys.ActionSys.EInternalReports.eUpdateSDNDatabase, null, PrimaryKey.EOwner.eUnknown);
            sdnUpdated.Comments = string.Format("SDN File: {0} bytes\r\nAliasFile: {1} bytes\r\nAddr File: {2} bytes", sdnFile.Length, aliasFile.Length, addressFile.Length);
            sdnUpdated.Save(mConnMgr);
            return true;
        }

        /// <summary>
        /// Runs the three table updates in a fixed order. Each one reads its own file
        /// independently, and none passes data to the next.
        /// </summary>
        private void ProcessSDNFiles(FileInfo inSDNFile, FileInfo inAddressFile, FileInfo inAliasFile)
        {
            ProcessSDNPersonFile(inSDNFile);
            ProcessSDNAliasFile(inAliasFile);
            ProcessSDNAddressFile(inAddressFile);
        }
        /// <summary>
        /// Brings sdn_persons in line with the person file. It loads every existing row into an
        /// array, then for each file line finds the row with the same entity number. It writes when
        /// no row exists or when the name or remarks differ. Rows in the table that are absent from
        /// the file are left alone. Remarks holding a.k.a. entries also produce weak alias rows in
        /// sdn_aliases.
        /// </summary>
        private void ProcessSDNPersonFile(FileInfo inSDNFile)
        {
            ESDNPersonMap[] currentSDNs;
            string sql = "SELECT OFAC_EntNum, PK_Index, Name, Remarks FROM sdn_persons ORDER BY OFAC_EntNum";
            Query q = new Query(mConnMgr, sql, "sdn_persons", false);
            DataTable table = q.Run();
            // The array is sized from the row count and filled in table order; it is searched
            // linearly for every file line.
            currentSDNs = new ESDNPersonMap[table.Rows.Count];
            int index = 0;
            foreach (DataRow row in table.Rows)
            {
                currentSDNs[index] = new ESDNPersonMap();
                currentSDNs[index].Load(row);
                index++;
            }
            NonQuery update = new NonQuery(mConnMgr);
            string insert = "INSERT sdn_persons SET OFAC_EntNum=@OFAC_EntNum, Name=@Name, SDNType=@SDNType, Program=@Program, Title=@Title, Remarks=@Remarks";
            // The WHERE part comes from PrimaryKey.WhereClause. Its parameters are supplied later
            // by the matched row's Key.AddWhereParms.
            string updateSql = "UPDATE sdn_persons SET OFAC_EntNum=@OFAC_EntNum, Name=@Name, SDNType=@SDNType, Program=@Program, Title=@Title, Remarks=@Remarks WHERE " + PrimaryKey.WhereClause;

            // Decoded as ASCII, so each byte above 127 comes out as '?' in the parsed text.
            StreamReader sReader = new StreamReader(inSDNFile.OpenRead(), Encoding.ASCII);
            while (!sReader.EndOfStream)
            {
                string line = sReader.ReadLine();
                // Each ParseField call moves offset to the start of the next field on this line.
                int offset = 0;
                string fileNumStr = ParseField(line, ref offset);
                int fileNum;
                try
                {
                    // Lines whose first field is not an integer, such as a header or a blank line,
                    // are skipped by the continue below.
                    fileNum = int.Parse(fileNumStr);
                }
                catch
                {
                    continue;
                }
                // Field order: entity number, name, type, program, title, then six fields read
                // into crapola and not stored, then remarks as the twelfth field.
                string name = ParseField(line, ref offset);
                string SDNType = ParseField(line, ref offset);
                string Program = ParseField(line, ref offset);
                string Title = ParseField(line, ref offset);
                string crapola = ParseField(line, ref offset);
                crapola = ParseField(line, ref offset);
                crapola = ParseField(line, ref offset);
                crapola = ParseField(line, ref offset);
                crapola = ParseField(line, ref offset);
                crapola = ParseField(line, ref offset);
                string Remarks = ParseField(line, ref offset);

                // match stays null when no loaded row has this entity number. If several rows
                // share the number, the first one wins because of the break.
                ESDNPersonMap? match = null;
                bool update_needed = false;
                foreach (ESDNPersonMap currSDN in currentSDNs)
                {
                    if (currSDN.OFAC_EntNum == fileNum)
                    {
                        match = currSDN;
                        // Only name and remarks are compared. A change in type, program or title
                        // alone does not trigger a write, although a write sets all six columns.
                        if (currSDN.Name.CompareTo(name) != 0)
                        {
                            update_needed = true;
                        }
                        // The three remarks checks treat null as a value of its own: null versus
                        // text, text versus null, and unequal text each set update_needed.
                        // ParseField returns null for a field beginning -0-.
                        if (currSDN.Remarks == null && Remarks != null)
                        {
                            update_needed = true;
                        }
                        if (currSDN.Remarks != null && Remarks == null)
                        {
                            update_needed = true;
                        }
                        if (currSDN.Remarks != null && Remarks != null)
                        {
                            if (currSDN.Remarks.CompareTo(Remarks) != 0)
                            {
                                update_needed = true;
                            }
                        }
                        break;
                    }
                }
                // Lines that match an existing row and show no change cause no database write.
                if (!match.HasValue || update_needed)
                {
                    // insert or update the record if needed
                    sql = match.HasValue ? updateSql : insert;
                    // The same NonQuery is reset and reused for every write in this method.
                    update.Reset(sql);
                    if (match.HasValue)
                    {
                        // Update branch only: the where parameters taken from the loaded row's
                        // primary key select the row to change.
                        match.Value.Key.AddWhereParms(update);
                    }
                    update.AddInputParameter("@OFAC_EntNum", fileNum);
                    update.AddInputParameter("@Name", name);
                    update.AddInputParameter("@SDNType", SDNType);
                    update.AddInputParameter("@Program", Program);
                    update.AddInputParameter("@Title", Title);
                    update.AddInputParameter("@Remarks", Remarks);
                    update.Run();
                    // look up the existing weak aliases of this record
                    if (Remarks != null && Remarks.Length != 0)
                    {
                        // Existing weak aliases for this entity are read with AltType _WEAK_, and
                        // @OFAC_AltNum is passed as null.
                        sql = "SELECT Name FROM sdn_aliases WHERE OFAC_EntNum=@OFAC_EntNum AND OFAC_AltNum=@OFAC_AltNum AND AltType=@AltType";
                        q.Reset(sql);
                        q.AddInputParameter("@OFAC_EntNum", fileNum);
                        q.AddInputParameter("@OFAC_AltNum", null);
                        q.AddInputParameter("@AltType", "_WEAK_");
                        DataTable existingWeakAliases = q.Run();
                        insert = "INSERT sdn_aliases SET OFAC_EntNum=@OFAC_EntNum, OFAC_AltNum=@OFAC_AltNum, AltType=@AltType, Name=@Name, Remarks=@Remarks";
                        // Remarks are split into sections at ';'. A section is an alias entry when
                        // it starts with a.k.a., and the name is read from after a single quote up
                        // to the next ';' or '.'.
                        char[] sections = new char[] { ';' };
                        char[] terminalsforaq = new char[] { ';', '.' };
                        char[] aqs = new char[] { '\'' };
                        // process this record's remarks to identify any weak aliases
                        foreach (string endquote in Remarks.Split(sections))
                        {
                            // Trim removes the space that follows each ';', so the second section
                            // of "x; a.k.a. 'Y'" is still recognised.
                            string subline = endquote.Trim();
                            if (subline.StartsWith("a.k.a."))
                            {
                                int aqStart, aqEnd;
                                // Worked example: for the section a.k.a. 'ABU X'. ParseQuote finds
                                // the quote at index 7, starts reading at 8, stops at the '.' at
                                // 14, drops the closing quote at 13 and returns ABU X.
                                string weakname = ParseQuote(aqs[0], terminalsforaq, subline, 0, out aqStart, out aqEnd);
                                // A section starting with a.k.a. but holding no single quote makes
                                // ParseQuote return null. The method then returns at once, and the
                                // remaining lines of the file are not processed.
                                if (weakname == null)
                                {
                                    // parsing error
                                    return;
                                }
                                // weak_mismatch becomes true as soon as one existing weak alias
                                // name differs from weakname. The insert runs only while it stays
                                // false, which happens when there are no existing weak aliases or
                                // all of them equal weakname.
                                bool weak_mismatch = false;
                                foreach (DataRow existing in existingWeakAliases.Rows)
                                {
                                    // as string yields null for a DBNull name;
                                    // string.CompareTo(null) returns a positive value, which
                                    // counts as a mismatch.
                                    string exwMatch = existing["Name"] as string;
                                    if (weakname.CompareTo(exwMatch) != 0)
                                    {
                                        weak_mismatch = true;
                                        break;
                                    }
                                }
                                if (!weak_mismatch)
                                {
                                    sql = insert;
                                    update.Reset(sql);
                                    update.AddInputParameter("@OFAC_EntNum", fileNum);
                                    update.AddInputParameter("@OFAC_AltNum", null);
                                    update.AddInputParameter("@AltType", "_WEAK_");
                                    update.AddInputParameter("@Name", weakname);
                                    update.AddInputParameter("@Remarks", null);
                                    update.Run();
                                }
                            }
                        }
                    }
                }
            }
            q.Close();
            update.Close();
            return;
        }

        /// <summary>
        /// Brings sdn_aliases in line with the alias file, keyed by the pair of entity number and
        /// alt number. Only rows with a non-null OFAC_AltNum are loaded, so weak aliases written
        /// with a null alt number are never matched or overwritten here.
        /// </summary>
        private void ProcessSDNAliasFile(FileInfo inSDNFile)
        {
            string sql = "SELECT OFAC_EntNum, OFAC_AltNum, PK_Index, Name FROM sdn_aliases WHERE OFAC_AltNum IS NOT NULL ORDER BY OFAC_EntNum";
            Query q = new Query(mConnMgr, sql, "sdn_aliases", false);
            DataTable table = q.Run();
            // Closed right after the load; this method does no further reads.
            q.Close();
            ESDNAltMap[] currentSDNs = new ESDNAltMap[table.Rows.Count];
            int index = 0;
            foreach (DataRow row in table.Rows)
            {
                currentSDNs[index] = new ESDNAltMap();
                currentSDNs[index].Load(row);
                index++;
            }
            NonQuery update = new NonQuery(mConnMgr);
            string insert = "INSERT sdn_aliases SET OFAC_EntNum=@OFAC_EntNum, OFAC_AltNum=@OFAC_AltNum, AltType=@AltType, Name=@Name, Remarks=@Remarks";
            string updateSql = "UPDATE sdn_aliases SET OFAC_EntNum=@OFAC_EntNum, OFAC_AltNum=@OFAC_AltNum, AltType=@AltType, Name=@Name, Remarks=@Remarks WHERE " + PrimaryKey.WhereClause;

            StreamReader sReader = new StreamReader(inSDNFile.OpenRead(), Encoding.ASCII);
            while (!sReader.EndOfStream)
            {
                string line = sReader.ReadLine();
                int offset = 0;
                // Field order: entity number, alt number, alt type, name, remarks. Both numbers
                // must parse as integers, or the line is skipped.
                string fileEntNumStr = ParseField(line, ref offset);
                string fileAltNumStr = ParseField(line, ref offset);
                int fileEntNum, fileAltNum;
                try
                {
                    fileEntNum = int.Parse(fileEntNumStr);
                }
                catch
                {
                    continue;
                }
                try
                {
                    fileAltNum = int.Parse(fileAltNumStr);
                }
                catch
                {
                    continue;
                }
                string AltType = ParseField(line, ref offset);
                string name = ParseField(line, ref offset);
                string Remarks = ParseField(line, ref offset);

                ESDNAltMap? match = null;
                bool update_needed = false;
                foreach (ESDNAltMap currSDN in currentSDNs)
                {
                    // Both numbers must be equal: the same alt number under a different entity is
                    // a different row.
                    if (currSDN.OFAC_EntNum == fileEntNum && currSDN.OFAC_AltNum == fileAltNum)
                    {
                        match = currSDN;
                        // Only the name is compared; a change in type or remarks alone does not
                        // trigger a write.
                        if (currSDN.Name.CompareTo(name) != 0)
                        {
                            update_needed = true;
                        }
                        break;
                    }
                }
                if (!match.HasValue || update_needed)
                {
                    // insert or update the record if needed
                    sql = match.HasValue ? updateSql : insert;
                    update.Reset(sql);
                    if (match.HasValue)
                    {
                        match.Value.Key.AddWhereParms(update);
                    }
                    update.AddInputParameter("@OFAC_EntNum", fileEntNum);
                    update.AddInputParameter("@OFAC_AltNum", fileAltNum);
                    update.AddInputParameter("@Name", name);
                    update.AddInputParameter("@AltType", AltType);
                    update.AddInputParameter("@Remarks", Remarks);
                    update.Run();
                }
            }
            update.Close();
        }

        /// <summary>
        /// Same pattern for sdn_addresses, keyed by entity number and address number. Address,
        /// city, country and remarks are each compared with null counted as a distinct value, and
        /// any difference triggers a full-row update.
        /// </summary>
        private void ProcessSDNAddressFile(FileInfo inSDNFile)
        {
            string sql = "SELECT OFAC_EntNum, OFAC_AddNum, PK_Index, Address, City, Country, Remarks FROM sdn_addresses ORDER BY OFAC_EntNum";
            Query q = new Query(mConnMgr, sql, "sdn_addresses", false);
            DataTable table = q.Run();
            q.Close();
            ESDNAddMap[] currentSDNs = new ESDNAddMap[table.Rows.Count];
            int index = 0;
            foreach (DataRow row in table.Rows)
            {
                currentSDNs[index] = new ESDNAddMap();
                currentSDNs[index].Load(row);
                index++;
            }
            NonQuery update = new NonQuery(mConnMgr);
            string insert = "INSERT sdn_addresses SET OFAC_EntNum=@OFAC_EntNum, OFAC_AddNum=@OFAC_AddNum, Address=@Address, City=@City, Country=@Country, Remarks=@Remarks";
            string updateSql = "UPDATE sdn_addresses SET OFAC_EntNum=@OFAC_EntNum, OFAC_AddNum=@OFAC_AddNum, Address=@Address, City=@City, Country=@Country, Remarks=@Remarks WHERE " + PrimaryKey.WhereClause;

            StreamReader sReader = new StreamReader(inSDNFile.OpenRead(), Encoding.ASCII);
            while (!sReader.EndOfStream)
            {
                string line = sReader.ReadLine();
                int offset = 0;
                // Field order: entity number, address number, address, city, country, remarks.
                string fileEntNumStr = ParseField(line, ref offset);
                string fileAdNumStr = ParseField(line, ref offset);
                int fileEntNum, fileAdNum;
                try
                {
                    fileEntNum = int.Parse(fileEntNumStr);
                }
                catch (Exception)
                {
                    continue;
                }
                try
                {
                    fileAdNum = int.Parse(fileAdNumStr);
                }
                catch
                {
                    continue;
                }
                string Address = ParseField(line, ref offset);
                string City = ParseField(line, ref offset);
                string Country = ParseField(line, ref offset);
                string Remarks = ParseField(line, ref offset);

                ESDNAddMap? match = null;
                bool update_needed = false;
                foreach (ESDNAddMap currSDN in currentSDNs)
                {
                    if (currSDN.OFAC_EntNum == fileEntNum && currSDN.OFAC_AddNum == fileAdNum)
                    {
                        match = currSDN;
                        // Each of the four fields gets the same three-way check as the person
                        // remarks: null versus text, text versus null, or unequal text.
                        if (currSDN.Address == null && Address != null)
                        {
                            update_needed = true;
                        }
                        if (currSDN.Address != null && Address == null)
                        {
                            update_needed = true;
                        }
                        if (currSDN.Address != null && Address != null)
                        {
                            if (currSDN.Address.CompareTo(Address) != 0)
                            {
                                update_needed = true;
                            }
                        }
                        if (currSDN.City == null && City != null)
                        {
                            update_needed = true;
                        }
                        if (currSDN.City != null && City == null)
                        {
                            update_needed = true;
                        }
                        if (currSDN.City != null && City != null)
                        {
                            if (currSDN.City.CompareTo(City) != 0)
                            {
                                update_needed = true;
                            }
                        }
                        if (currSDN.Country == null && Country != null)
                        {
                            update_needed = true;
                        }
                        if (currSDN.Country != null && Country == null)
                        {
                            update_needed = true;
                        }
                        if (currSDN.Country != null && Country != null)
                        {
                            if (currSDN.Country.CompareTo(Country) != 0)
                            {
                                update_needed = true;
                            }
                        }
                        if (currSDN.Remarks == null && Remarks != null)
                        {
                            update_needed = true;
                        }
                        if (currSDN.Remarks != null && Remarks == null)
                        {
                            update_needed = true;
                        }
                        if (currSDN.Remarks != null && Remarks != null)
                        {
                            if (currSDN.Remarks.CompareTo(Remarks) != 0)
                            {
                                update_needed = true;
                            }
                        }
                        break;
                    }
                }
                if (!match.HasValue || update_needed)
                {
                    // insert or update the record if needed
                    sql = match.HasValue ? updateSql : insert;
                    update.Reset(sql);
                    if (match.HasValue)
                    {
                        match.Value.Key.AddWhereParms(update);
                    }
                    update.AddInputParameter("@OFAC_EntNum", fileEntNum);
                    update.AddInputParameter("@OFAC_AddNum", fileAdNum);
                    update.AddInputParameter("@Address", Address);
                    update.AddInputParameter("@City", City);
                    update.AddInputParameter("@Country", Country);
                    update.AddInputParameter("@Remarks", Remarks);
                    update.Run();
                }
            }
            update.Close();
        }

        /// <summary>
        /// Reads one comma-separated field starting at offset and moves offset past the comma that
        /// ends it. A comma inside a single- or double-quoted run does not end the field, because
        /// ParseQuote skips to the closing quote. A field beginning -0- becomes null, double quotes
        /// are removed, and a zero-length field returns an empty string rather than null.
        /// </summary>
        private string ParseField(string line, ref int offset)
        {
            int endfield = offset;
            int len = line.Length;
            while (endfield < len)
            {
                char currChar = line[endfield];
                // Worked example: in 123,"DOE, John",x from offset 4, ParseQuote reports the
                // closing quote at 14. endfield moves to 15 (the comma), and the raw field "DOE,
                // John" comes back as DOE, John with offset set to 16.
                if (currChar == '"')
                {
                    int instart;
                    ParseQuote('"', null, line, endfield, out instart, out endfield);
                    endfield++;
                }
                else if (currChar == '\'')
                {
                    // An apostrophe also opens a quoted run, so the field extends to the next
                    // apostrophe before any comma can end it.
                    int instart;
                    ParseQuote('\'', null, line, endfield, out instart, out endfield);
                    endfield++;
                }
                else if (currChar == ',')
                {
                    break;
                }
                else
                {
                    endfield++;
                }
            }
            if (endfield == offset)
            {
                return "";
            }
            string field = line.Substring(offset, endfield - offset);
            // A null here is what the compare and write steps treat as a missing value, distinct
            // from the empty string of a zero-length field.
            if (field.StartsWith("-0-"))
            {
                field = null;
            }
            else if (field.Contains('"'))
            {
                field = field.Replace("\"", "");
            }
            // The +1 steps over the terminating comma. At the end of the line, offset becomes one
            // past the length, so every later call returns an empty string; fields missing from a
            // short line come back as "".
            offset = endfield + 1;
            return field;
        }

        /// <summary>
        /// Finds the first p at or after offset and returns the text after it, up to but not
        /// including the first character found in term; a p just before that terminator is dropped.
        /// With term null, the terminator is p itself, which makes this a plain quoted-string
        /// reader. start and end report the first inner character and the terminator's index, and
        /// ParseField resumes from end. Returns null when no p occurs from offset on.
        /// </summary>
        private string ParseQuote(char p, char[] term, string line, int offset, out int start, out int end)
        {
            end = offset;
            start = offset;
            int len = line.Length;
            if (term == null)
            {
                term = new char[] { p };
            }
            while (end < len)
            {
                if (line[end] == p)
                {
                    break;
                }
                end++;
            }
            if (end >= line.Length)
            {
                // quote wasn't found
                return null;
            }
            start = end;
            end++;
            if (line[start] == p)
            {
                start++;
            }
            // A double quote met while scanning starts a nested run that a recursive call skips,
            // so a terminator inside it is ignored. When p is itself a double quote, the
            // terminator check comes first and handles the closing quote.
            while (end < len)
            {
                char currChar = line[end];
                foreach (char match in term)
                {
                    if (currChar == match)
                    {
                        // realend backs up over the closing quote so the quote is not part of the
                        // result.
                        int realend = end - 1;
                        if (line[realend] == p)
                        {
                            realend--;
                        }
                        return line.Substring(start, realend - start + 1);
                    }
                }
                if (currChar == '"')
                {
                    int innerstart;
                    ParseQuote('"', null, line, end, out innerstart, out end);
                }
                else
                {
                    end++;
                }
            }
            // Reached when no terminator occurs before the end of the line; the line's last
            // character is left out. Example: for a.k.a. 'ABU X' (length 14), start is 8 and end
            // is 14, giving Substring(8, 5) = ABU X.
            return line.Substring(start, end - start - 1);
        }
        /// <summary>
        /// Sorts the list in place, highest score first.
        /// </summary>
        private void Sort(List<SDNResults> results)
        {
            CompareResults compare = new CompareResults();
            results.Sort(compare);
        }

        private class CompareResults : IComparer<SDNResults>
        {
            #region IComparer<SDNResults> Members

            /// <summary>
            /// Descending by Score, then ascending by Name using string.CompareTo. Scores 22 and 1
            /// put the 22 first; two results that both score 20 are ordered by name.
            /// </summary>
            int IComparer<SDNResults>.Compare(SDNResults x, SDNResults y)
            {
                if (x.Score < y.Score)
                {
                    return 1;
                }
                if (x.Score > y.Score)
                {
                    return -1;
                }
                return x.Name.CompareTo(y.Name);
            }

            #endregion
        }

        public enum SDNEvents
        {
            eNone,
            eCheckForUpdates,
            eDatabaseUpdated
        }
        #region Validate functions
        /// <summary>
        /// Screens one employee. It reads the first, last and middle name by primary key, builds
        /// scored variants of them and of each empaliases row for the employee, then collects
        /// matches with their aliases, sorted by score. The employee row must exist, because
        /// Rows[0] is read without a check.
        /// </summary>
        public List<SDNResults> ValidateEmployeeRecord(PrimaryKey inEmployeeKey)
        {
            List<SDNResults> list = new List<SDNResults>();
            string sql = "SELECT FirstName, LastName, MiddleName FROM employees WHERE " + PrimaryKey.WhereClause;
            Query q = new Query(mConnMgr, sql, "employees", false);
            inEmployeeKey.AddWhereParms(q);
            DataTable table = q.Run();
            List<SDNName> names = new List<SDNName>();
            // start off with just the simple names
            string firstName = table.Rows[0]["FirstName"] as string;
            // A bare name part scores 1, so a hit on a first name alone counts little next to a
            // full-name hit.
            if (firstName != null && firstName.Length > 0)
            {
                names.Add(new SDNName(firstName, 1.0f, false));
            }
            string lastName = table.Rows[0]["LastName"] as string;
            if (lastName != null && lastName.Length > 0)
            {
                names.Add(new SDNName(lastName, 1.0f, false));
            }

            string middleName = table.Rows[0]["MiddleName"] as string;
            if (middleName != null && middleName.Length > 0)
            {
                names.Add(new SDNName(middleName, 1.0f, false));
            }
            // now add combinations of the above
            if (firstName != null && firstName.Length > 0 && lastName != null && lastName.Length > 0)
            {
                // Scores are 20 for First Last and Last, First, 10 for the reversed orders, and 50
                // for any form with a middle name or initial. All are non-exact, so they match as
                // substrings. For John Smith, a stored name Smith, John is hit by John, Smith and
                // Smith, John, scoring 1 + 1 + 20 = 22.
                names.Add(new SDNName(string.Format("{0} {1}", firstName, lastName), 20, false));
                names.Add(new SDNName(string.Format("{1}, {0}", firstName, lastName), 20, false));
                names.Add(new SDNName(string.Format("{1} {0}", firstName, lastName), 10, false));
                names.Add(new SDNName(string.Format("{0}, {1}", firstName, lastName), 10, false));

                if (middleName != null && middleName.Length > 0)
                {
                    names.Add(new SDNName(string.Format("{0} {1} {2}", firstName, middleName, lastName), 50, false));
                    names.Add(new SDNName(string.Format("{2}, {0} {1}", firstName, middleName, lastName), 50, false));
                    names.Add(new SDNName(string.Format("{1} {0} {2}", firstName, middleName, lastName), 50, false));
                    names.Add(new SDNName(string.Format("{2}, {1} {0}", firstName, middleName, lastName), 50, false));
                    // Initial forms use middleName[0] and firstName[0]. For example, John Quincy
                    // Smith adds John Q Smith, Smith, John Q, Quincy J Smith and Smith, Quincy J.
                    // They are added only for a middle name longer than one letter.
                    if (middleName.Length > 1)
                    {
                        names.Add(new SDNName(string.Format("{0} {1} {2}", firstName, middleName[0], lastName), 50, false));
                        names.Add(new SDNName(string.Format("{2}, {0} {1}", firstName, middleName[0], lastName), 50, false));
                        names.Add(new SDNName(string.Format("{0} {1} {2}", middleName, firstName[0], lastName), 50, false));
                        names.Add(new SDNName(string.Format("{2}, {0} {1}", middleName, firstName[0], lastName), 50, false));
                    }
                }
            }


            // now, get the aliases and add those to the list of names to check off
            sql = "SELECT Name FROM empaliases WHERE FK_Employees=@FK_Employees";
            // The same Query is reset for the alias lookup; @FK_Employees receives the PrimaryKey
            // object itself.
            q.Reset(sql);
            q.AddInputParameter("@FK_Employees", inEmployeeKey);
            table = q.Run();
            foreach (DataRow row in table.Rows)
            {
                string name = row["Name"] as string;
                // Each alias is expanded by CreateNamesToCheck into the same list, so its variants
                // are checked along with the employee's own.
                CreateNamesToCheck(name, names);
            }
            // do the checking
            CheckName(q, names, list);
            CheckAlias(q, names, list);
            RecordAliases(q, list);
            q.Close();

            Sort(list);

            return list;
        }

        /// <summary>
        /// Splits inName at spaces and commas and appends scored variants to names. Part 0 is the
        /// first name; the last name is part 1 when there are two parts, else part 2; the middle
        /// name is part 2 when there are three or more. A comma followed by a space leaves an empty
        /// part, so Smith, John gives three parts: first Smith, and last and middle both John.
        /// </summary>
        private void CreateNamesToCheck(string inName, List<SDNName> names)
        {
            char[] split_at = new char[] { ' ', ',' };
            string[] name_parts = inName.Split(split_at);
            string firstName = name_parts[0];
            names.Add(new SDNName(firstName, 1, false));
            string firstCaps = firstName.ToUpper();
            // Example John Smith: first John, last Smith, no middle. This adds John 1, Smith 1,
            // John Smith 20, Smith, John 20, the exact SMITH, John 90, Smith John 10 and John,
            // Smith 10.
            string lastName = name_parts.Length < 2 ? null : name_parts[name_parts.Length == 2 ? 1 : 2];
            if (lastName != null)
            {
                names.Add(new SDNName(lastName, 1, false));
            }
            string lastCaps = lastName == null ? null : lastName.ToUpper();
            string middleName = name_parts.Length < 3 ? null : name_parts[2];
            if (middleName != null)
            {
                names.Add(new SDNName(middleName, 1, false));
            }
            // More than three parts also adds the whole input at score 90, matched as a substring.
            if (name_parts.Length > 3)
            {
                names.Add(new SDNName(inName, 90, false));
            }

            if (firstName.Length > 0 && lastName != null && lastName.Length > 0)
            {
                names.Add(new SDNName(string.Format("{0} {1}", firstName, lastName), 20, false));
                names.Add(new SDNName(string.Format("{1}, {0}", firstName, lastName), 20, false));
                // The only exact variant: LAST, First with the last name upper-cased, score 90,
                // which CheckName compares with = instead of LIKE.
                names.Add(new SDNName(string.Format("{1}, {0}", firstName, lastCaps), 90, true));
                names.Add(new SDNName(string.Format("{1} {0}", firstName, lastName), 10, false));
                names.Add(new SDNName(string.Format("{0}, {1}", firstName, lastName), 10, false));

                if (middleName != null && middleName.Length > 0)
                {
                    names.Add(new SDNName(string.Format("{0} {1} {2}", firstName, middleName, lastName), 50, false));
                    // Variants with an upper-cased last name score 70 or 90, above their
                    // mixed-case forms. The upper-cased first name in this line stays at 50.
                    names.Add(new SDNName(string.Format("{0} {1} {2}", firstCaps, middleName, lastName), 50, false));
                    names.Add(new SDNName(string.Format("{2}, {0} {1}", firstName, middleName, lastName), 50, false));
                    names.Add(new SDNName(string.Format("{2}, {0} {1}", firstName, middleName, lastCaps), 90, false));
                    names.Add(new SDNName(string.Format("{1} {0} {2}", firstName, middleName, lastName), 50, false));
                    names.Add(new SDNName(string.Format("{2}, {1} {0}", firstName, middleName, lastName), 50, false));
                    names.Add(new SDNName(string.Format("{2}, {1} {0}", firstName, middleName, lastCaps), 70, false));
                    if (middleName.Length > 1)
                    {
                        names.Add(new SDNName(string.Format("{0} {1} {2}", firstName, middleName[0], lastName), 50, false));
                        names.Add(new SDNName(string.Format("{2}, {0} {1}", firstName, middleName[0], lastName), 50, false));
                        names.Add(new SDNName(string.Format("{2}, {0} {1}", firstName, middleName[0], lastCaps), 90, false));
                        names.Add(new SDNName(string.Format("{0} {1} {2}", middleName, firstName[0], lastName), 50, false));
                        names.Add(new SDNName(string.Format("{2}, {0} {1}", middleName, firstName[0], lastName), 50, false));
                        names.Add(new SDNName(string.Format("{2}, {0} {1}", middleName, firstName[0], lastCaps), 70, false));
                    }
                }
            }

        }

        /// <summary>
        /// Screens a free-text name through the same checks as ValidateEmployeeRecord, using only
        /// the variants from CreateNamesToCheck. The Query starts with empty SQL because every
        /// check resets it before running. An empty inName yields one empty variant, which
        /// CheckName turns into the pattern %%.
        /// </summary>
        public List<SDNResults> ValidateName(string inName)
        {
            List<SDNResults> list = new List<SDNResults>();
            List<SDNName> names = new List<SDNName>();
            CreateNamesToCheck(inName, names);
            Query q = new Query(mConnMgr, "", "sdn_persons", false);
            CheckName(q, names, list);
            CheckAlias(q, names, list);
            RecordAliases(q, list);
            q.Close();

            Sort(list);

            return list;
        }

        /// <summary>
        /// For each result, loads every sdn_aliases row with that entity number, weak ones
        /// included, and appends them to result.Aliases, creating the list on first use. A result
        /// with no alias rows keeps Aliases null.
        /// </summary>
        private void RecordAliases(Query q, List<SDNResults> results)
        {
            string sql = "SELECT * FROM sdn_aliases WHERE OFAC_EntNum=@OFAC_EntNum";
            foreach (SDNResults result in results)
            {
                q.Reset(sql);
                q.AddInputParameter("@OFAC_EntNum", result.OFACEntNum);
                DataTable table = q.Run();
                foreach (DataRow row in table.Rows)
                {
                    string weak = row["AltType"] as string;
                    // An AltType of _WEAK_ is shown as weak; other types are copied unchanged.
                    if (weak.CompareTo("_WEAK_") == 0)
                    {
                        weak = "weak";
                    }

                    SDNAlias alias = new SDNAlias();
                    alias.Name = row["Name"] as string;
                    // A null alt number, as on weak aliases written from remarks, leaves
                    // OFACAltNum at 0.
                    if (!row.IsNull("OFAC_AltNum"))
                    {
                        alias.OFACAltNum = (int)row["OFAC_AltNum"];
                    }
                    alias.Remarks = row["Remarks"] as string;
                    alias.SDNAliasKey = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
                    alias.Type = weak;
                    if (result.Aliases == null)
                    {
                        result.Aliases = new List<SDNAlias>();
                    }
                    result.Aliases.Add(alias);
                }
            }
        }

        /// <summary>
        /// Same per-result pattern for sdn_addresses, filling result.Addresses on first use.
        /// OFAC_AddNum is unboxed straight to int.
        /// </summary>
        private void RecordAddresses(Query q, List<SDNResults> results)
        {
            string sql = "SELECT * FROM sdn_addresses WHERE OFAC_EntNum=@OFAC_EntNum";
            foreach (SDNResults result in results)
            {
                q.Reset(sql);
                q.AddInputParameter("@OFAC_EntNum", result.OFACEntNum);
                DataTable table = q.Run();
                foreach (DataRow row in table.Rows)
                {
                    SDNAddress addr = new SDNAddress();
                    addr.SDNAddressKey = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
                    addr.Address = row["Address"] as string;
                    addr.OFACAddNum = (int)row["OFAC_AddNum"];
                    addr.City = row["City"] as string;
                    addr.Country = row["Country"] as string;
                    addr.Remarks = row["Remarks"] as string;
                    if (result.Addresses == null)
                    {
                        result.Addresses = new List<SDNAddress>();
                    }
                    result.Addresses.Add(addr);
                }
            }
        }

        /// <summary>
        /// Looks up each variant among sdn_persons rows of type individual: exact variants with =,
        /// the others with LIKE %name%. Each hit either adds the variant's score to the existing
        /// result for that entity number or creates a new result from the row.
        /// </summary>
        private void CheckName(Query q, List<SDNName> names, List<SDNResults> results)
        {
            string precheck = "SELECT * FROM sdn_persons WHERE SDNType=@SDNType AND Name=@Name";
            string precheck2 = "SELECT * FROM sdn_persons WHERE SDNType=@SDNType AND Name LIKE @Name";
            foreach (SDNName name in names)
            {
                string sql = name.Exact ? precheck : precheck2;
                q.Reset(sql);
                // Only individual entries are searched here; CheckAlias adds persons without
                // filtering on type.
                q.AddInputParameter("@SDNType", "individual");
                q.AddInputParameter("@Name", name.Exact ? name.Name : "%" + name.Name + "%");
                DataTable table = q.Run();
                foreach (DataRow row in table.Rows)
                {
                    int OFACEntNum = (int)row["OFAC_EntNum"];
                    bool matched = false;
                    // try to find the result of this record so we can add to the score
                    foreach (SDNResults match in results)
                    {
                        if (match.OFACEntNum == OFACEntNum)
                        {
                            matched = true;
                            // Scores add up across variants, and PositiveNames collects every
                            // variant that hit this entity.
                            match.Score += name.Score;
                            match.PositiveNames.Add(name);
                            break;
                        }
                    }
                    if (!matched)
                    {
                        SDNResults result = new SDNResults();
                        result.Score = name.Score;
                        result.Name = row["Name"] as string;
                        result.OFACEntNum = OFACEntNum;
                        result.Program = row["Program"] as string;
                        result.Remarks = row["Remarks"] as string;
                        result.SDNPersonKey = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
                        result.Title = row["Title"] as string;
                        result.Type = row["SDNType"] as string;
                        result.PositiveNames = new List<SDNName>();
                        result.PositiveNames.Add(name);
                        results.Add(result);
                    }
                }
            }
        }

        /// <summary>
        /// Substring-matches each variant against sdn_aliases names, ignoring Exact. A hit on an
        /// entity already in results only records the variant in PositiveNames. A new entity is
        /// read from sdn_persons and added with score 1 for a weak alias, or the variant's score
        /// otherwise. Alias rows whose entity has no person row are skipped.
        /// </summary>
        private void CheckAlias(Query q, List<SDNName> names, List<SDNResults> results)
        {
            string precheck = "SELECT * FROM sdn_aliases WHERE Name LIKE @Name";
            foreach (SDNName name in names)
            {
                string sql = precheck;
                q.Reset(sql);
                q.AddInputParameter("@Name", "%" + name.Name + "%");
                DataTable resultsTable = q.Run();
                foreach (DataRow row in resultsTable.Rows)
                {
                    int OFACEntNum = (int)row["OFAC_EntNum"];
                    bool matched = false;
                    // try to find the result of this record
                    foreach (SDNResults match in results)
                    {
                        if (match.OFACEntNum == OFACEntNum)
                        {
                            matched = true;
                            match.PositiveNames.Add(name);
                            break;
                        }
                    }
                    if (!matched)
                    {
                        // look up the actual record...
                        sql = "SELECT * FROM sdn_persons WHERE OFAC_EntNum=@OFAC_EntNum";
                        // resultsTable is reassigned to the person lookup, but iteration goes on
                        // over the alias rows, because foreach read resultsTable.Rows once at its
                        // start. The next variant resets q again.
                        q.Reset(sql);
                        q.AddInputParameter("@OFAC_EntNum", OFACEntNum);
                        resultsTable = q.Run();
                        if (resultsTable.Rows.Count == 0)
                        {
                            continue;
                        }
                        DataRow rowToSave = resultsTable.Rows[0];
                        // row is still the alias row, so the weak flag comes from its AltType;
                        // rowToSave supplies the person fields.
                        bool weak = (row["AltType"] as string).CompareTo("_WEAK_") == 0;
                        SDNResults result = new SDNResults();
                        result.Score = weak ? 1 : name.Score;
                        result.Name = rowToSave["Name"] as string;
                        result.OFACEntNum = OFACEntNum;
                        result.Program = rowToSave["Program"] as string;
                        result.Remarks = rowToSave["Remarks"] as string;
                        result.SDNPersonKey = new PrimaryKey(rowToSave, PrimaryKey.EOwner.eUnknown);
                        result.Title = rowToSave["Title"] as string;
                        result.Type = rowToSave["SDNType"] as string;
                        result.PositiveNames = new List<SDNName>();
                        result.PositiveNames.Add(name);

                        results.Add(result);
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// One matched entity: person fields copied from sdn_persons, Score summed over matching
        /// variants, and PositiveNames holding the variants that hit. Aliases and Addresses stay
        /// null unless RecordAliases or RecordAddresses finds rows.
        /// </summary>
        public class SDNResults
        {
            public PrimaryKey SDNPersonKey
            {
                get;
                set;
            }
            public int OFACEntNum
            {
                get;
                set;
            }
            public string Name
            {
                get;
                set;
            }
            public string Type
            {
                get;
                set;
            }
            public string Program
            {
                get;
                set;
            }
            public string Title
            {
                get;
                set;
            }
            public string Remarks
            {
                get;
                set;
            }
            public List<SDNAlias> Aliases
            {
                get;
                set;
            }
            public List<SDNAddress> Addresses
            {
                get;
                set;
            }
            public List<SDNName> PositiveNames
            {
                get;
                set;
            }
            public float Score
            {
                get;
                set;
            }
        }

        /// <summary>
        /// One sdn_aliases row as attached by RecordAliases. Type reads weak for AltType _WEAK_,
        /// and OFACAltNum is 0 when the row has no alt number.
        /// </summary>
        public class SDNAlias
        {
            public PrimaryKey SDNAliasKey
            {
                get;
                set;
            }
            public int OFACAltNum
            {
                get;
                set;
            }
            public string Name
            {
                get;
                set;
            }
            public string Type
            {
                get;
                set;
            }
            public string Remarks
            {
                get;
                set;
            }
        }

        /// <summary>
        /// One sdn_addresses row as filled by RecordAddresses, keyed by SDNAddressKey.
        /// </summary>
        public class SDNAddress
        {
            public PrimaryKey SDNAddressKey
            {
                get;
                set;
            }
            public int OFACAddNum
            {
                get;
                set;
            }
            public string Address
            {
                get;
                set;
            }
            public string City
            {
                get;
                set;
            }
            public string Country
            {
                get;
                set;
            }
            public string Remarks
            {
                get;
                set;
            }
        }

        /// <summary>
        /// A candidate spelling with its weight. Exact switches CheckName from LIKE substring
        /// matching to equality; CheckAlias ignores it.
        /// </summary>
        public class SDNName
        {
            public string Name
            {
                get;
                set;
            }
            public float Score
            {
                get;
                set;
            }
            public bool Exact
            {
                get;
                set;
            }
            public SDNName(string inName, float inScore, bool inExact)
            {
                Name = inName;
                Score = inScore;
                Exact = inExact;
            }
        }

        /// <summary>
        /// Holds the person columns needed for change detection. Because it is a struct, match in
        /// ProcessSDNPersonFile holds a copy, and being Nullable shows whether a row was found.
        /// </summary>
        private struct ESDNPersonMap
        {
            public int OFAC_EntNum
            {
                get;
                set;
            }
            public PrimaryKey Key
            {
                get;
                set;
            }
            public string Name
            {
                get;
                set;
            }
            public string Remarks
            {
                get;
                set;
            }

            public void Load(DataRow row)
            {
                // The unboxing cast requires OFAC_EntNum to come back as a 32-bit int.
                OFAC_EntNum = (int)row["OFAC_EntNum"];
                Key = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
                Name = row["Name"] as string;
                // A null Remarks column leaves Remarks null, matching ParseField's null for -0-,
                // so the two compare as unchanged.
                if (!row.IsNull("Remarks"))
                {
                    Remarks = row["Remarks"] as string;
                }
            }
        }
        /// <summary>
        /// Keeps only the name for comparison. Unboxing OFAC_AltNum to int works because the load
        /// query excludes null alt numbers.
        /// </summary>
        private struct ESDNAltMap
        {
            public int OFAC_EntNum
            {
                get;
                set;
            }
            public int OFAC_AltNum
            {
                get;
                set;
            }
            public PrimaryKey Key
            {
                get;
                set;
            }
            public string Name
            {
                get;
                set;
            }

            public void Load(DataRow row)
            {
                OFAC_EntNum = (int)row["OFAC_EntNum"];
                OFAC_AltNum = (int)row["OFAC_AltNum"];
                Key = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
                Name = row["Name"] as string;
            }
        }
        /// <summary>
        /// Each nullable column stays null when the database value is null, so the three-way null
        /// checks in ProcessSDNAddressFile compare like with like.
        /// </summary>
        private struct ESDNAddMap
        {
            public int OFAC_EntNum
            {
                get;
                set;
            }
            public int OFAC_AddNum
            {
                get;
                set;
            }
            public PrimaryKey Key
            {
                get;
                set;
            }
            public string Address
            {
                get;
                set;
            }
            public string City
            {
                get;
                set;
            }
            public string Country
            {
                get;
                set;
            }
            public string Remarks
            {
                get;
                set;
            }

            public void Load(DataRow row)
            {
                OFAC_EntNum = (int)row["OFAC_EntNum"];
                OFAC_AddNum = (int)row["OFAC_AddNum"];
                Key = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
                if (!row.IsNull("Address"))
                {
                    Address = row["Address"] as string;
                }
                if (!row.IsNull("City"))
                {
                    City = row["City"] as string;
                }
                if (!row.IsNull("Country"))
                {
                    Country = row["Country"] as string;
                }
                if (!row.IsNull("Remarks"))
                {
                    Remarks = row["Remarks"] as string;
                }
            }
        }

    }
}
