/*
 * Cleans up the phonenums table. All rows are read in one query that is closed before any change
 * is made. Each row with an empty Number is then deleted, and each row whose Number differs from
 * what PhoneNumFilter.Strip returns is rewritten with the stripped text.
 */
using System;
using System.Data;

namespace HQ.App
{
	/////////////////////////////////////////////////////////////
	internal partial class Importers		
	{
		/////////////////////////////////////////////////////////////
		private static void FixPhoneNumbers(ConnMgr inConnMgr)
		{
			string sql = "SELECT PK_Index, Number FROM phonenums";
			Query q = new Query(inConnMgr, sql, "phonenums", false);
			var result = q.Run();
			q.Close();

			int count = 0;
			int countDelete = 0;

			var cmd = new NonQuery(inConnMgr);

			foreach(DataRow row in result.Rows) {
				// A NULL Number becomes null through as, and Length would then throw, so the loop
				// expects every Number to be non-null.
				string number = row["Number"] as string;

				// Delete empty phone numbers!
				if(number.Length == 0) {
					countDelete++;

					sql = "DELETE FROM phonenums WHERE PK_Index=@PK_Index";
					cmd.Reset(sql);
					cmd.AddInputParameter("@PK_Index", row["PK_Index"]);
					cmd.Exec();
					continue;
				}

				string stripped = PhoneNumFilter.Strip(number);
				// Numbers that Strip leaves unchanged get no write.
				if(String.Compare(number, stripped) != 0) {
					count++;

					sql = "UPDATE phonenums SET Number=@Number WHERE PK_Index=@PK_Index";
					cmd.Reset(sql);
					cmd.AddInputParameter("@Number", stripped);
					cmd.AddInputParameter("@PK_Index", row["PK_Index"]);
					cmd.Exec();
				}
			}

			cmd.Close();
		}
	}
}
