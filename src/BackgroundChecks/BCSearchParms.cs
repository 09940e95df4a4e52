/*
 * Carries the criteria for a background-check search: employee, test series, test types, lock
 * status and owner, plus the person's SSN, names and optional date of birth.
 */
using System;
using System.Collections.Generic;

namespace HQ.BackgroundChecks
{
	public class BCSearchParms
	{
		public PrimaryKey				EmployeeKey { get; set; }
		public PrimaryKey				TestSeriesKey { get; set; }
		public List<PrimaryKey>			TestTypes { get; set; }
		public HQ.Tests.ELockStatus		Locked { get; set; }
		public PrimaryKey				OwnerKey { get; set; }
		public PrimaryKey.EOwner		Owner { get; set; }

		public string					Search_SSN { get; set; }
		public string					Search_FName { get; set; }
		public string					Search_MName { get; set; }
		public string					Search_LName { get; set; }
		public DateTime?				Search_DOB { get; set; }
		/// <summary>
		/// Gives an empty string when no date of birth is set. Otherwise it gives the short date in
		/// the current culture.
		/// </summary>
		public string					Search_DOB_Normal
		{
			get { return Search_DOB == null ? "" : Search_DOB.Value.ToShortDateString(); }
		}
	}
}
