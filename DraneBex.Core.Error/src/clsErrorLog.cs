/*
 * Describes one row of the AS_Error_LOG table as typed column objects and works out the next free
 * log ID. The ID is read from the database as the current maximum plus one, so it is only free
 * until another row is saved.
 */
using System;
using System.Data;
using Selbenix.Data;
using Selbenix.Data.SQL;
using Selbenix.Data.TableProcessor;


namespace DraneBex.Core.Error
{
	public class clsErrorLog : iTableRecord
	{
		public clsColumnInt64 LogID = new clsColumnInt64("Log ID", 1, true);
		public clsColumnDate LogDate = new clsColumnDate("Date", 0, true);
		public clsColumnTime LogTime = new clsColumnTime("Time", 0, true);
		public clsColumnString Error = new clsColumnString("Error", 1000, 0, true);
		public clsColumnString SubSystem = new clsColumnString("System", 255, 0, true);
		public clsColumnString AddInfo = new clsColumnString("AddInfo", 1000, 0, true);
		public clsColumnBoolean Sent = new clsColumnBoolean("Sent", 0, true);

		public clsErrorLog()
		{
		}

		public string TableName
		{
			get { return "AS_Error_LOG"; }
		}

		public long GetNextLogID(clsData cData)
		{
			string sSQL;

			// Builds SELECT MAX([Log ID]) as HIGHEST FROM [AS_Error_LOG]; the brackets are needed
			// because the column name contains a space.
			sSQL = "SELECT MAX([";
			sSQL += LogID.Name;
			sSQL += "]) as HIGHEST FROM [";
			sSQL += TableName;
			sSQL += "] ";

			DataSet dsData = cData.GetData(sSQL).DataSet;

			// A missing result set, table or row gives 0.
			if (dsData == null)
				return 0;

			if (dsData.Tables.Count == 0)
				return 0;

			if (dsData.Tables[0].Rows.Count == 0)
				return 0;

			try
			{
				// On an empty table MAX yields DBNull, which Convert.ToInt64 rejects, so the catch
				// returns 1.
				long lValue = Convert.ToInt64(dsData.Tables[0].Rows[0][0]);

				if (lValue == 0)
					return 1;

				// For example, a highest ID of 41 gives 42.
				return lValue + 1;
			}
			catch (Exception)
			{
				return 1;
			}
		}
	}
			
}
