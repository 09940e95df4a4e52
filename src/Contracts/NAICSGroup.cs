using System.Data;

namespace HQ.Contracts
{
	///<summary>A naics row flagged IsGroup: a named set of NAICS codes (its codes are ca_naics rows
	///owned by the group, see DefineNAICSGroups), listed and linked like a single code.</summary>
	public class NAICSGroup : NAICS
	{
		public NAICSGroup(DataRow inRow) : base(inRow)
		{
		}
	}
}
