using System.Collections.Generic;
using System.Data;

namespace HQ.Polygraphs
{
    /// <summary>
    /// One exam variable: a variable fringe type of the exam, its listed values, and the value
    /// given for this exam (a listed value or a custom text), kept in the exam's testfringe row.
    /// </summary>
    public class ExamVariable
    {
        /// <summary>
        /// A listed value of the variable; the custom entry has no key.
        /// </summary>
        public class ExamVarValue : PKListItem
        {
            public ExamVarValue(DataRow inRow)
                : base(new PrimaryKey(inRow, "OptKey", PrimaryKey.EOwner.eFringeVarOpt), inRow["OptDescr"] as string ?? "")
            {
            }

            public ExamVarValue(string inText)
                : base(inText)
            {
            }
        }

        private PrimaryKey mFringeKey;
        private PrimaryKey mSavedKey;
        private string mSavedText;

        /// <summary>
        /// Built from a row of ExamVariables.LoadVars: the fringe type and the exam's saved value.
        /// </summary>
        public ExamVariable(DataRow inRow)
        {
            VarKey = (long)inRow["PK_Index"];
            Name = inRow["Name"] as string;
            Descr = inRow["Descr"] as string;
            DefaultValue = inRow["DefTextValue"] as string;
            Options = inRow.IsNull("Options") ? Tests.EFringeOptions.eNone : (Tests.EFringeOptions)(long)inRow["Options"];
            VarValues = new List<ExamVarValue>();
            if (!inRow.IsNull("FringeKey"))
            {
                mFringeKey = new PrimaryKey(inRow, "FringeKey", PrimaryKey.EOwner.eFringe);
                mSavedText = inRow["TextValue"] as string;
                if (!inRow.IsNull("FK_KeyValue"))
                {
                    mSavedKey = new PrimaryKey(inRow, "FK_KeyValue", PrimaryKey.EOwner.eFringeVarOpt);
                }
            }
        }

        public long VarKey { get; private set; }
        public string Name { get; private set; }
        public string Descr { get; private set; }
        public string DefaultValue { get; private set; }
        public Tests.EFringeOptions Options { get; private set; }
        public List<ExamVarValue> VarValues { get; private set; }
        public ExamVarValue SelectedValue { get; set; }
        public string CustomValue { get; set; }
        public string AppliedValue { get; set; }

        /// <summary>
        /// Once the listed values are in, the saved value selects its entry; saved text that is
        /// none of them is the custom value.
        /// </summary>
        public void MapValues()
        {
            if (mFringeKey == null)
            {
                return;
            }
            SelectedValue = VarValues.Find(v => mSavedKey != null ? v.Key == mSavedKey : v.Text == mSavedText);
            if (SelectedValue == null)
            {
                CustomValue = mSavedText;
            }
        }

        /// <summary>
        /// Writes the chosen value to the exam's testfringe row (made on the first save).
        /// </summary>
        public void Save(ConnMgr inConnMgr, PolygraphDetail.TestItem inTestItem)
        {
            string text = SelectedValue != null ? SelectedValue.Text : CustomValue ?? DefaultValue;
            string sql = (mFringeKey == null ? "INSERT" : "UPDATE")
                       + " testfringe SET FK_TestFringeTypes=@FK_TestFringeTypes, FK_TestResults=@FK_TestResults, TextValue=@TextValue, FK_KeyValue=@FK_KeyValue, FO_KeyValue=@FO_KeyValue";
            if (mFringeKey != null)
            {
                sql += " WHERE " + PrimaryKey.WhereClause;
            }
            NonQuery nq = new NonQuery(inConnMgr, sql);
            mFringeKey?.AddWhereParms(nq);
            nq.AddInputParameter("@FK_TestFringeTypes", new PrimaryKey(VarKey, PrimaryKey.EOwner.eFringeType));
            nq.AddInputParameter("@FK_TestResults", inTestItem.TestResultKey);
            nq.AddInputParameter("@TextValue", text);
            nq.AddInputParameter("@FK_KeyValue", SelectedValue?.Key);
            nq.AddInputParameter("@FO_KeyValue", SelectedValue == null ? (int?)null : (int)PrimaryKey.EOwner.eFringeVarOpt);
            mFringeKey = nq.Run(mFringeKey);
            nq.Close();
            mSavedKey = SelectedValue?.Key;
            mSavedText = text;
        }
    }
}
