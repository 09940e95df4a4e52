/*
 * Defines the typed values a criteria test can hold, each tagged with an EValueTypes code and
 * rendered for display through ToString. Simple values derive from the generic TestValue<T>, whose
 * Value setter marks the object dirty. Table references and periods derive from
 * TestValue_Composite and are built from a tab-separated string. The constructor parses that
 * string into fields, and each read of Value rebuilds the string from the current fields through
 * ComputeValue, so field edits appear the next time Value is read.
 */
using System;
using System.Linq;
using System.Text;

namespace HQ.CriteriaSys
{
    #region TestEnumValue

    /// <summary>
    /// Pairs a display name with an integer code; ToString returns the name, so list controls show
    /// it.
    /// </summary>
    public class TestEnumValue
    {
        public string Name
        {
            get;
            private set;
        }

        public int Code
        {
            get;
            set;
        }

        public TestEnumValue(string inName, int inCode)
        {
            Name = inName;
            Code = inCode;
        }

        override public string ToString()
        {
            return Name;
        }
    }


    #endregion

    public abstract class TestValue
    {
        #region Schema & Properties

        public enum EValueTypes
        {
            eString = 0,
            eBool = 1,
            eNumeric = 2,
            eDate = 3,
            eDateTime = 4,
            eEnum = 10,
            eTableRef = 20,
            ePeriod = 30,
        };

        public EValueTypes ValueType
        {
            get;
            protected set;
        }

        /// <summary>
        /// Set only by the TestValue&lt;T&gt;.Value setter; constructors leave it false, and
        /// nothing in this file clears it.
        /// </summary>
        public bool Dirty
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Default text is the enum member name, e.g. eString; subclasses override it to show the
        /// value.
        /// </summary>
        override public string ToString()
        {
            return ValueType.ToString();
        }

        #region Constructor(s)/Destructor

        protected TestValue(EValueTypes inValueType)
        {
            ValueType = inValueType;
        }


        #endregion
    }

    public class TestValue<T> : TestValue
    {
        #region Schema and Properties

        /// <summary>
        /// Protected so subclasses can format it in ToString; the constructor writes here directly,
        /// so a freshly built value is not dirty.
        /// </summary>
        protected T mValue;
        public T Value
        {
            get
            {
                return mValue;
            }

            set
            {
                mValue = value;
                Dirty = true;
            }
        }
        #endregion

        #region Constructors/Destructors

        protected TestValue(EValueTypes inType, T inValue)
            : base(inType)
        {
            mValue = inValue;
        }

        #endregion

        /// <summary>
        /// Gives an empty string for a null reference value; for value types such as decimal or
        /// DateTime the null test never matches.
        /// </summary>
        override public string ToString()
        {
            if (mValue == null)
            {
                return "";
            }
            return mValue.ToString();
        }
    }


    public class TestValue_String : TestValue<string>
    {
        #region Constructors/Destructors

        public TestValue_String(string inValue)
            : base(EValueTypes.eString, inValue)
        {
        }
        #endregion

        override public string ToString()
        {
            return mValue;
        }
    }


    public class TestValue_Numeric : TestValue<decimal>
    {
        #region Constructors/Destructors

        public TestValue_Numeric(decimal inValue)
            : base(EValueTypes.eNumeric, inValue)
        {
        }

        #endregion

        /// <summary>
        /// Uses decimal's default formatting, which keeps the stored scale, so 2.50m prints as
        /// 2.50.
        /// </summary>
        override public string ToString()
        {
            return mValue.ToString();
        }
    }


    public class TestValue_Bool : TestValue<bool>
    {
        #region Constructors and Destructors

        public TestValue_Bool(bool inValue)
            : base(EValueTypes.eBool, inValue)
        {
        }

        #endregion 

        override public string ToString()
        {
            if (mValue == false)
            {
                return "No";
            }

            return "Yes";
        }
    }

   public class TestValue_Date : TestValue<DateTime>
    {
        #region Constructors and Destructors

        public TestValue_Date(DateTime inValue)
            : base(EValueTypes.eDate, inValue)
        {
        }

        #endregion 

        /// <summary>
        /// Drops the time part and prints only the short date in the current culture.
        /// </summary>
        override public string ToString()
        {
            return mValue.ToShortDateString();
        }
    }

   public class TestValue_DateTime : TestValue<DateTime>
   {
       #region Constructors and Destructors

       public TestValue_DateTime(DateTime inValue)
           : base(EValueTypes.eDateTime, inValue)
       {
       }

       #endregion 

         /// <summary>
         /// The time is added as 24-hour hours and minutes, so 14:05:30 prints as the short date
         /// followed by 14:05, with seconds dropped.
         /// </summary>
         override public string ToString()
        {
            return mValue.ToShortDateString() + " " + mValue.ToString("HH:mm");
        }
   }

    /// <summary>
    /// Has no ToString override; the inherited one prints the TestEnumValue's Name, or an empty
    /// string when no value is set.
    /// </summary>
    public class TestValue_Enum : TestValue<TestEnumValue>
    {

        #region Constructors/Destructors

        public TestValue_Enum(TestEnumValue inValue)
            : base(EValueTypes.eEnum, inValue)
        {
        }
        #endregion
    }

    /// <summary>
    /// Keeps its value as a serialized string that subclasses regenerate from their parsed fields
    /// on every read of Value.
    /// </summary>
    public abstract class TestValue_Composite : TestValue
    {
        #region Properties

        string mValue;
        /// <summary>
        /// Text shown to the user; for table references it is the third serialized field, and for
        /// periods it is rebuilt from Start and End.
        /// </summary>
        public string DisplayValue
        {
            get;
            set;
        }

        public string Value
        {
            get
            {
                // Each read first calls ComputeValue, which writes back through the setter; the
                // setter only stores the string, so there is no recursion, and unlike TestValue<T>
                // it never sets Dirty.
                ComputeValue();
                return mValue;
            }

            set
            {
                mValue = value;
            }
        }
        #endregion

        #region Constructors and Destructors

        protected TestValue_Composite(EValueTypes inType, string inValue)
            : base(inType)
        {
            // Stores the raw string before the subclass constructor body runs, which then parses
            // inValue itself.
            Value = inValue;
        }
        #endregion

        #region Compute internal value to represent a stream

        protected abstract void ComputeValue();

        #endregion 
    }


    public class TestValue_TableRef : TestValue_Composite
    {
        #region Properties 

        public PrimaryKey.EOwner Owner
        {
            get;
            set;
        }

        public PrimaryKey OwnerKey
        {
            get;
            set;
        }

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Parses up to three tab-separated fields: owner code, key index and display text. For
        /// example 3, tab, 42, tab, Item gives Owner cast from 3, an OwnerKey with index 42 and
        /// DisplayValue Item. Empty fields keep the defaults set below, and a non-numeric first or
        /// second field makes Parse throw.
        /// </summary>
        public TestValue_TableRef(string inValue)
            : base(EValueTypes.eTableRef, inValue)
        {
            Owner = PrimaryKey.EOwner.eUnknown;
            OwnerKey = null;

            if (inValue == null || inValue.Length == 0)
            {
                return;
            }

            char[] vToks = { '\t' };
            string[] vStrToks = inValue.Split(vToks);

            if (vStrToks.Length > 0)
            {
                if (vStrToks[0].Length > 0)
                {
                    Owner = (PrimaryKey.EOwner)Int32.Parse(vStrToks[0]);
                }
            }

            if (vStrToks.Length > 1)
            {
                if (vStrToks[1].Length > 0)
                {
                    // The key is created with an unknown owner; the owner type is kept separately
                    // in Owner.
                    OwnerKey = new PrimaryKey(Int64.Parse(vStrToks[1]), PrimaryKey.EOwner.eUnknown);
                }
            }

            if (vStrToks.Length > 2)
            {
                DisplayValue = vStrToks[2];
            }
        }
        #endregion

        #region Convert native to string stream representation

        /// <summary>
        /// Serializes into the same three-field layout the constructor reads; without a key it
        /// yields an empty string, which drops Owner and DisplayValue.
        /// </summary>
        protected override void ComputeValue()
        {
            if (OwnerKey == null)
            {
                Value = "";
                return;
            }

            Value = String.Format("{0}\t{1}\t{2}", (int)Owner, OwnerKey.Index, DisplayValue);
        }

        #endregion 

        public override string ToString()
        {
            return DisplayValue;
        }
    }


    public class TestValue_Period : TestValue_Composite
    {
        #region Constants and Structures

        /// <summary>
        /// Each member's number is its index into the coefficient table in DurationAs, so
        /// renumbering would change conversions.
        /// </summary>
        public enum EDuration
        {
            eNone = 0,
            eSeconds = 1,
            eMinutes = 2,
            eHours = 3,
            eDays = 4,
            eWeeks= 5,
            eMonths = 6,
            eYears = 7,
        };

        public struct SValue
        {
            public EDuration Duration;
            public decimal Length;

            public SValue(EDuration inDuration, decimal inLength)
            {
                Duration = inDuration;
                Length = inLength;
            }

            /// <summary>
            /// Returns Length untouched when the units already match, avoiding rounding from the
            /// coefficient arithmetic.
            /// </summary>
            public decimal DurationAs(EDuration inDesiredDuration)
            {
                if (Duration == inDesiredDuration)
                {
                    return Length;
                }
                return DurationAs(Length, Duration, inDesiredDuration);
            }

            public static decimal DurationAs(decimal inLength, EDuration inCurDuration, EDuration inDesiredDuration)
            {
                // Each coefficient is the unit's length in seconds, indexed by EDuration: a month
                // is 52/12 weeks, 2,620,800 seconds, and a year is 52 weeks, 31,449,600 seconds.
                // Conversion goes through seconds, so 2 hours to minutes is 2 × 3600 / 60 = 120.
                decimal[] vCoefficients = new decimal[] { 0m, 1m, 60m, 60m * 60m, 60m * 60m * 24, 60m * 60m * 24 * 7, 60m * 60m * 24 * 7 * (52m / 12), 60m * 60m * 24 * 7 * 52 };
                return inLength * vCoefficients[(int)inCurDuration] / vCoefficients[(int)inDesiredDuration];
            }
        }
        #endregion

        #region Properties

         /// <summary>
         /// Assigning Start or End does not update DisplayValue until ComputeDisplayValue is
         /// called.
         /// </summary>
         public SValue  Start;

         public SValue End;

        #endregion 

        #region Constructors and Destructors

        /// <summary>
        /// Reads pairs of duration code and length: 4, 3, 5, 1 separated by tabs gives Start = 3
        /// days and End = 1 week. Start needs at least two fields and End four; missing pairs stay
        /// at the default eNone with length 0.
        /// </summary>
        public TestValue_Period(string inValue)
            : base(EValueTypes.ePeriod, inValue)
        {
            // Returning here skips ComputeDisplayValue, so DisplayValue stays null.
            if (inValue == null || inValue.Length == 0)
            {
                return;
            }

            char[] vToks = { '\t' };
            string[] vStrToks = inValue.Split(vToks);

            // Any parse failure is swallowed. A pair parsed before the failure is kept, the rest
            // stay at defaults, and the display text is still built.
            try
            {
                if (vStrToks.Length > 1)
                {
                    Start = new SValue((EDuration)Int32.Parse(vStrToks[0]), Decimal.Parse(vStrToks[1]));           
                }

                if (vStrToks.Length > 3)
                {
                    End = new SValue((EDuration)Int32.Parse(vStrToks[2]), Decimal.Parse(vStrToks[3]));
                }
                
            }
            catch
            {
            }

            ComputeDisplayValue();

        }
        #endregion


        #region Convert native to string stream representation

        protected override void ComputeValue()
        {
            // Writes all four fields even for eNone, so the string always has the four
            // tab-separated fields the constructor reads back.
            Value = String.Format("{0}\t{1}\t{2}\t{3}" , (int)Start.Duration , Start.Length, (int)End.Duration , End.Length);
         
        }
        #endregion 

        #region Construct display value

        /// <summary>
        /// Builds text such as From 3 days to 1 week, or 3 days when End is eNone. A Start of eNone
        /// gives None, followed by a to part if End is set. Any length other than exactly 1 takes a
        /// plural s, so 0.5 hours stays plural.
        /// </summary>
        public void ComputeDisplayValue()
        {
            StringBuilder vSB = new StringBuilder();
            if (Start.Duration == EDuration.eNone)
            {
                vSB.Append("None");
            }
            else
            {
                if (End.Duration != EDuration.eNone)
                {
                    vSB.Append("From ");
                }

                bool vToPlural = (Start.Length != 1);
                switch (Start.Duration)
                {
                    case EDuration.eSeconds:
                        vSB.AppendFormat("{0} second{1}", Start.Length, vToPlural ? "s" : "");
                        break;
                    case EDuration.eMinutes:
                        vSB.AppendFormat("{0} minute{1}", Start.Length, vToPlural ? "s" : "");
                        break;
                    case EDuration.eHours:
                        vSB.AppendFormat("{0} hour{1}", Start.Length, vToPlural ? "s" : "");
                        break;
                    case EDuration.eDays:
                        vSB.AppendFormat("{0} day{1}", Start.Length, vToPlural ? "s" : "");
                        break;
                    case EDuration.eWeeks:
                        vSB.AppendFormat("{0} week{1}", Start.Length, vToPlural ? "s" : "");
                        break;
                    case EDuration.eMonths:
                        vSB.AppendFormat("{0} month{1}", Start.Length, vToPlural ? "s" : "");
                        break;
                    case EDuration.eYears:
                        vSB.AppendFormat("{0} year{1}", Start.Length, vToPlural ? "s" : "");
                        break;
                }
            }


            if (End.Duration != EDuration.eNone)
            {
                vSB.Append(" to ");
                bool vToPlural = (End.Length != 1);
                switch (End.Duration)
                {
                    case EDuration.eSeconds:
                        vSB.AppendFormat("{0} second{1}", End.Length, vToPlural ? "s" : "");
                        break;
                    case EDuration.eMinutes:
                        vSB.AppendFormat("{0} minute{1}", End.Length, vToPlural ? "s" : "");
                        break;
                    case EDuration.eHours:
                        vSB.AppendFormat("{0} hour{1}", End.Length, vToPlural ? "s" : "");
                        break;
                    case EDuration.eDays:
                        vSB.AppendFormat("{0} day{1}", End.Length, vToPlural ? "s" : "");
                        break;
                    case EDuration.eWeeks:
                        vSB.AppendFormat("{0} week{1}", End.Length, vToPlural ? "s" : "");
                        break;
                    case EDuration.eMonths:
                        vSB.AppendFormat("{0} month{1}", End.Length, vToPlural ? "s" : "");
                        break;
                    case EDuration.eYears:
                        vSB.AppendFormat("{0} year{1}", End.Length, vToPlural ? "s" : "");
                        break;
                }
            }

            DisplayValue = vSB.ToString();
        }
        #endregion 
        public override string ToString()
        {
            return DisplayValue;
        }
    }
}
