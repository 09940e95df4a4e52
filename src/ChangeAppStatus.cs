namespace HQ
{
	/// <summary>
	/// After an application is reviewed: an applicant still applying is offered to be marked
	/// complete (ready), as Application Complete does.
	/// </summary>
	public static class ChangeAppStatus
	{
		/// <summary>
		/// False when the person cannot be found; the review then stays open.
		/// </summary>
		public static bool AskToChangeStatus(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
		{
			Employee.EClassification classification;
			Employee.EStatus status;
			if (!Employee.GetStatus(inConnMgr, inEmployeeKey, out classification, out status))
				return false;
			if (classification == Employee.EClassification.eApplicant && status == Employee.EStatus.eSetup)
				Employee.ApplicationComplete(inConnMgr, inEmployeeKey, out status);
			return true;
		}
	}
}
