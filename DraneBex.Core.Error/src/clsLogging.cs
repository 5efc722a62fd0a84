/*
 * Writes events as rows of the error-log table. On first use it swaps the supplied connection for
 * a fresh instance, then assigns each row an ID and retries the save with a new ID when it fails.
 */
using System;
using Selbenix.Data;
using Selbenix.Data.SQL;
using Selbenix.Data.TableProcessor;


namespace DraneBex.Core.Error
{
	public class clsLogging
	{
		/// <summary>
		/// Set before the connection attempt so setup runs only once. This also stops endless
		/// recursion, because a failed setup calls LogEvent again.
		/// </summary>
		private bool bLoggingDataAccessInitialized = false;
		private clsData cData;

		private void InitLoggingData()
		{
			if (bLoggingDataAccessInitialized)
				return;

			bLoggingDataAccessInitialized = true;

			clsResult res;

			IDataAccessor data = cData.GetNewInstanceOfMe(out res);

			if (res.Result != enResult.rSuccess)
			{
				// The failure is written through the original connection, which is kept in that
				// case.
				LogEvent("clsLogging", "Unable to get new connection for logging object: " + res.Result.ToString() + ": " + res.ErrorMessage, res.ErrorDetails);
				return;
			}

			cData = (clsData)data;
		}

		public clsLogging(clsData Data)
		{
			cData = Data;
		}

		public void LogEvent(String sEvent)
		{
			LogEvent(AppDomain.CurrentDomain.FriendlyName, sEvent);
		}

		public void LogEvent(String sSubsystem, String sEvent)
		{
			LogEvent(sSubsystem, sEvent, "");
		}

		public void LogEvent(string sSubsystem, String sEvent, String sDiagInfo)
		{
			if (!bLoggingDataAccessInitialized)
				InitLoggingData();

			// When there is no connection, the event is dropped without notice.
			if (cData.Connected)
			{
				clsTableProcessor<clsErrorLog> tblErrorTable = new clsTableProcessor<clsErrorLog>(cData);
				clsErrorLog rowErrorRecord = new clsErrorLog();
				int iAttempt = 0;

				rowErrorRecord.LogDate.Value = DateTime.Today.Date;
				// Only the time of day matters here; the date part is fixed at 1 January 1900.
				rowErrorRecord.LogTime.Value = new DateTime(1900, 1, 1, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond);
				rowErrorRecord.SubSystem.Value = sSubsystem;
				rowErrorRecord.Error.Value = sEvent;
				rowErrorRecord.AddInfo.Value = sDiagInfo;
				rowErrorRecord.LogID.Value = rowErrorRecord.GetNextLogID(cData);
				rowErrorRecord.Sent.Value = false;

				//
				// This is necessary to prevent a collision with an id in the DB in a multi-threaded app
				//
				while (!tblErrorTable.Save(rowErrorRecord, false) && (iAttempt < 10))
				{
					// After the first save fails, up to 10 more attempts are made, 100 ms apart.
					// If all of them fail, the event is lost without any error.
					iAttempt++;
					System.Threading.Thread.Sleep(100);
					rowErrorRecord.LogID.Value = rowErrorRecord.GetNextLogID(cData);
				}
			}
		}
	}
}
