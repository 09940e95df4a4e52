/*
 * Maps each task status to its localized display string, and gives a fixed literal for any value
 * outside the four named members.
 */
using System.Data.SqlClient;
using System.Windows.Forms;

using HQ;

namespace HQ.Sales
{
	public class SalesSupport
	{
		public static string StatusStr( ETaskStatus inStatus )
		{
			switch ( inStatus )
			{
			case ETaskStatus.eUnknown:
				return SalesLocalization.s_Unknown;
			case ETaskStatus.eActive:
				return SalesLocalization.s_Active;
			case ETaskStatus.eComplete:
				return SalesLocalization.s_Complete;
			case ETaskStatus.eCancelled:
				return SalesLocalization.s_Cancelled;
			}
			// Reached by any integer cast to ETaskStatus that matches no named member, such as 15.
			return "<Unknown>";
		}

		public enum ETaskStatus
		{
			eUnknown	= 0,
			/// <summary>
			/// Stored values are spaced by ten rather than numbered in sequence.
			/// </summary>
			eActive		= 10,
			eComplete	= 20,
			eCancelled	= 30
		}
	}
}
