/*
 * Represents one employee restriction row, resolving its employee from a list the caller already
 * holds and mapping its type code to a localized display name. The codes are grouped by tens:
 * employee preference below 10, company rules from 10 to 19 and client rules from 20 to 29.
 */
using System;
using System.Data;
using System.Collections;

namespace HQ.Scheduling
{
    public class Restriction
    {
        public enum EType
        {
            eNoRestriction = 0,
            eEmployeePreference = 1,

            eCompanyPreference = 10,
            eCompanyNoNights = 11,
            eCompanyBarred = 19,
            
            eClientPreference = 20,
            eClientNoNights = 21,
            eClientBarred = 29,
        }

        EType mType;
        PrimaryKey mEmployeeKey;
        Employee mEmployee;

        /// <summary>
        /// Unboxes the Restriction column straight to EType, so the column must hold an int. The
        /// employee is found by a linear scan comparing keys with ==, and the first match wins.
        /// When none matches, Employee stays null while EmployeeKey is still set.
        /// </summary>
        public Restriction(DataRow inRow, System.Collections.ArrayList inEmployees)
        {
            mType = (EType)inRow["Restriction"];
            mEmployeeKey = new PrimaryKey(inRow, "FK_Employees");
            foreach ( Employee emp in inEmployees )
            {
                if ( emp.Key == mEmployeeKey )
                {
                    mEmployee = emp;
                    break;
                }
            }
        }

        public EType Type
        {
            get { return mType; }
        }

        public PrimaryKey EmployeeKey
        {
            get { return mEmployeeKey; }
        }

        public Employee Employee
        {
            get { return mEmployee; }
        }

        public string Name
        {
            get { return TypeName(mType); }
        }

        /// <summary>
        /// Any value not listed, such as a code cast from an unlisted number like 12, falls through
        /// to the fixed English text below.
        /// </summary>
        public static string TypeName(EType inType)
        {
            switch ( inType )
            {
                case EType.eNoRestriction:
                    return SchedulingLocalization.s_ResNone;
                case EType.eClientPreference:
                    return SchedulingLocalization.s_ResClientPref;
                case EType.eClientNoNights:
                    return SchedulingLocalization.s_ResClientNoNights;
                case EType.eClientBarred:
                    return SchedulingLocalization.s_ResClientBarred;
                case EType.eEmployeePreference:
                    return SchedulingLocalization.s_ResEmpPref;
                case EType.eCompanyPreference:
                    return SchedulingLocalization.s_ResCompanyPref;
                case EType.eCompanyNoNights:
                    return SchedulingLocalization.s_ResCompanyNoNights;
                case EType.eCompanyBarred:
                    return SchedulingLocalization.s_ResCompanyBarred;
            }
            return "Unknown Restriction";
        }
    }
}
