namespace HQ
{
	/// <summary>
	/// Type and status of a row in the leaves table (leaves.Type, leaves.Status), with their
	/// display names. Leaves lists and EditLeave edits the rows; the event server moves the
	/// status on as a leave starts, ends or is cancelled.
	/// </summary>
	public static class Leave
	{
		/// <summary>
		/// Stored in leaves.Type; also the choices of the leave triggers.
		/// </summary>
		public enum EType
		{
			eUnknown = 0,
			eVacation = 1,
			eSickLeave = 2,
			ePersonalLeave = 3,
			eMilitaryLeave = 4,
			eJuryDuty = 5,
			eSuspension = 6
		}

		/// <summary>
		/// Stored in leaves.Status. The queries rely on the order: everything up to eActive is a
		/// leave still to come or under way, eComplete and eCancelled are closed. A new row takes
		/// the column default, ePending. Leaves.b_Cancel_Click writes 10 for a cancellation.
		/// </summary>
		public enum EStatus
		{
			ePending = 0,
			eWaiting = ePending,
			eNew = ePending,
			ePreApproved = 1,
			eApproved = 2,
			eActive = 3,
			eProcessing = eActive,
			eComplete = 4,
			eCompleted = eComplete,
			eCancelled = 10
		}

		public static string TypeName(EType inType)
		{
			switch (inType)
			{
				case EType.eVacation:
					return EmployeeLocalization.s_LeaveVacation;
				case EType.eSickLeave:
					return EmployeeLocalization.s_LeaveSickLeave;
				case EType.ePersonalLeave:
					return EmployeeLocalization.s_LeavePersonal;
				case EType.eMilitaryLeave:
					return EmployeeLocalization.s_LeaveMilitary;
				case EType.eJuryDuty:
					return EmployeeLocalization.s_LeaveLegal;
				case EType.eSuspension:
					return EmployeeLocalization.s_LeaveSuspension;
			}
			return EmployeeLocalization.s_LeaveUnknown;
		}

		public static string StatusName(EStatus inStatus)
		{
			switch (inStatus)
			{
				case EStatus.ePending:
					return EmployeeLocalization.s_LeavePending;
				case EStatus.ePreApproved:
					return "Pre-approved";
				case EStatus.eApproved:
					return "Approved";
				case EStatus.eActive:
					return EmployeeLocalization.s_LeaveActive;
				case EStatus.eComplete:
					return EmployeeLocalization.s_LeaveComplete;
				case EStatus.eCancelled:
					return EmployeeLocalization.s_LeaveCancelled;
			}
			return inStatus.ToString();
		}
	}
}
