namespace HQ
{
	/// <summary>
	/// Asks for an applicant to be hired: the hire request event (the event server notifies HR)
	/// and a history entry. The applicant manager and a completed employment checklist send it.
	/// </summary>
	public static class RequestHire
	{
		public static void MakeRequest(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
		{
			Employee.RecordEvent(inEmployeeKey, inConnMgr, Employee.EEvents.eHireRequest);
			Employee.AddHistoryEntry(inEmployeeKey, inConnMgr, Employee.EEvents.eHireRequest, EmployeeLocalization.s_AppHireRequest);
		}
	}
}
