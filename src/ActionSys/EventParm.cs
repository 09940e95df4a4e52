/*
 * Holds a numeric code and an optional text value for an event parameter, read from a data row's
 * ParmCode and ParmValue columns or passed in directly.
 */
using System.Data;

namespace HQ.ActionSys
{
    public class EventParm : PKItem
    {
        long mParmCode;
        string mParmValue;

        public EventParm(DataRow inRow) : base(inRow)
        {
            mParmCode = (long)inRow["ParmCode"];
            // Using as means a DBNull or non-string column leaves Value null instead of throwing.
            mParmValue = inRow["ParmValue"] as string;
        }

        public EventParm(long inCode, string inValue)
        {
            mParmCode = inCode;
            mParmValue = inValue;
        }
        public long Code
        {
            get { return mParmCode; }
        }

        public string Value
        {
            get { return mParmValue; }
        }
    }
}
