/*
 * A list-view row for one employee that holds either the loaded Employee or only its key, and
 * loads the Employee on demand. EmployeeItemComparer sorts such rows by one column and breaks ties
 * with the other of the first two columns.
 */
using System.Windows.Forms;

using HQ;

namespace HQ
{
	/// <summary>
	/// Summary description for EmployeeListItem.
	/// </summary>
	public class EmployeeListItem : ListViewItem
	{
		Employee mEmployee;
		PrimaryKey mKey;

		public EmployeeListItem(PrimaryKey inKey, string[] inItems) : base(inItems)	//modified to allow different columns
		{
			mKey = inKey;
		}
		public EmployeeListItem(Employee inEmployee) : base(new string[] {
			inEmployee.NameLFM, inEmployee.EmpTypeAbbr })
		{
			mEmployee = inEmployee;
		}
		/// <summary>
		/// Loads by key once and caches the result; a row built from an Employee returns it without
		/// loading, and its Key stays null.
		/// </summary>
		public Employee LoadEmployee(ConnMgr inConnMgr)
		{
			if (mEmployee == null)
			{
				mEmployee = Employee.Load(inConnMgr, mKey);
			}
			return mEmployee;
		}
		public PrimaryKey Key { get { return mKey; } }
		public Employee Employee { get { return mEmployee; } }
	}
	public class EmployeeItemComparer : StringSorter
	{
		public EmployeeItemComparer(ListView inListView, int inColumn) : base(inListView, inColumn, true) { }
		public override int DoCompare(ListViewItem x, ListViewItem y)
		{
			int result = base.DoCompare(x, y);
			if (result == 0)
			{
				//tiebreak by the other column
				if (mColumn == 0)
				{
					result = CompareAltColumn(x, y, 1);
				}
				else
				{
					result = CompareAltColumn(x, y, 0);
				}
			}
			return result;
		}
	}
}
