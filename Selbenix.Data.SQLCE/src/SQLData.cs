/*
 * Wraps a SQL Server Compact database file behind IDataAccessor. GetConnected creates the file if
 * it is absent and opens the shared pConnection, which GetData and Execute then use. Both query
 * paths first reopen a closed or broken connection and hand the work to a fresh instance when the
 * connection is busy. They turn SqlCeException native codes into clsResult outcomes, retrying once
 * after a reconnect for codes 121 and 233. Failures come back in the returned clsResult, and
 * several also go through ExceptionRaisedEvent when LogErrors is on; Encrypt is a standalone
 * static helper that maps a password through a shuffled character table.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;

namespace Selbenix.Data.SQLCE
{
    public class SQLData : IDataAccessor, IDisposable
    {
        /// <summary>
        /// GetConnected must succeed before GetData or Execute, because both read this connection's
        /// State before entering any try block.
        /// </summary>
        public SqlCeConnection pConnection;
        public SqlCeDataAdapter pAdapter;
        /// <summary>
        /// Set true only when GetConnected sees the connection open, and reset to false by Dispose;
        /// a failed connect attempt does not clear it.
        /// </summary>
        public bool Connected;
        /// <summary>
        /// Path of the .sdf file, used both in the connection string and in the file existence
        /// checks, and copied to clones by GetNewInstanceOfMe.
        /// </summary>
        public string DatabaseFileName = "";

        public event dlgError ExceptionRaisedEvent;
        /// <summary>
        /// When false, RaiseException drops the notification even if handlers are attached;
        /// returned results are unaffected.
        /// </summary>
        private bool bLogErrors = true;
        public bool LogErrors
        {
            get { return bLogErrors;}
            set { bLogErrors = value;}
        }
        /// <summary>
        /// Forwards an error only when at least one handler is attached and LogErrors is true, so
        /// with no subscribers the call does nothing.
        /// </summary>
        public void RaiseException(string ErrorMessage, string sErrorDetails, 
            string sSourceObject, string sSQL)
        {
            if(this.ExceptionRaisedEvent != null && bLogErrors)
            {
                ExceptionRaisedEvent(ErrorMessage, sErrorDetails, sSourceObject, sSQL);    
            }
        }
        
        public SQLData()
        {
            Connected = false;
        }


        #region Interface Functions

        /// <summary>
        /// Builds a separate accessor on the same database file with its own connection. On a
        /// connect failure it returns null and puts the reason in Result; GetData and Execute use
        /// it when pConnection is busy.
        /// </summary>
        public IDataAccessor GetNewInstanceOfMe(out clsResult Result)
        {
            SQLData pCopy = new SQLData();
            pCopy.DatabaseFileName = this.DatabaseFileName;
            Result = pCopy.GetConnected();
            if(Result.Result != enResult.rSuccess)
            {
                pCopy = null;
            }
            return pCopy;
        }


        /// <summary>
        /// Any exception while closing is swallowed, including the NullReferenceException from an
        /// instance that never connected, so a using block can always dispose a clone.
        /// </summary>
        public void Dispose()
        {
            try
            {
                this.pConnection.Close();
                this.pConnection = null;
                this.pAdapter = null;
                this.Connected = false;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns rSuccess without touching the connection; CommitTransaction behaves the same
        /// way.
        /// </summary>
        public clsResult BeginTransaction()
        {
            clsResult pResult = new clsResult();
            pResult.Result = enResult.rSuccess;
            return pResult;
        }
        public clsResult CommitTransaction()
        {
            clsResult pResult = new clsResult();
            pResult.Result = enResult.rSuccess;
            return pResult;
        }
        public clsResult RollbackTransaction()
        {
            // Goes through Execute, so it gets the same reconnect and error handling as any other
            // statement.
            return this.Execute("ROLLBACK TRANSACTION");
        }

        public string FixSQLString(string sValue)
        {
            // replace single-quote quote only apostrophes which are NOT
            // already double quoted.
            sValue = sValue.Replace("''", "'");
            // Collapsing first and then doubling means O'Brien and O''Brien both end as O''Brien,
            // so text that is already escaped is not escaped twice.
            sValue = sValue.Replace("'", "''");
            return sValue;
        }

        public bool ChangeDatabase(string sDBName)
        {
            // Always throws, so callers cannot switch databases through this accessor.
            throw new Exception("Changing databases is not currently supported on SQL CE Databases");
        }

        /// <summary>
        /// Fills a new DataSet through a short-lived adapter on the shared connection; exceptions
        /// from Fill propagate to the caller, which classifies them. Result is not set here.
        /// </summary>
        private clsResult AttemptRetrievalOfData(string sSQL)
        {
            clsResult pResult = new clsResult();
            DataSet pSet = new DataSet();
            using (SqlCeDataAdapter pAdapter = new SqlCeDataAdapter(sSQL, pConnection))
            {
                pAdapter.Fill(pSet);
            }

            // Assumes Fill produced at least one table. An empty first table marks the record as
            // missing, but the DataSet is still returned.
            if (pSet.Tables[0].Rows.Count == 0)
            {
                pResult.RecordRetrieved = false;
                pResult.ErrorMessage = "Record missing";
            }
            else
            {
                pResult.RecordRetrieved = true;
            }
            pResult.DataSet = pSet;

            return pResult;
        }

        /// <summary>
        /// Maps SqlCeException native codes to outcomes. 25090 returns rLockTimeoutExceeded, 121
        /// runs a reconnect check and one retry, and 233 forces a fresh GetConnected and one retry.
        /// Any other error returns rExceptionRaised and is raised to subscribers.
        /// </summary>
        public clsResult GetData(string sSQL)
        {
            clsResult pResult = new clsResult();
            pResult.Result = enResult.rSuccess;
            pResult.RecordRetrieved = false;

            // Reopens a closed or broken connection first; if that fails, its result, carrying the
            // connection state, is returned as is.
            clsResult pSubResult = HandleUnexpectedConnectionTermination();
            if (pSubResult.Result != enResult.rSuccess)
            {
                return pSubResult;
            }
            // if we're currently waiting to retrieve or store data, open a new connection
            // and carry on.
            if (pConnection.State == ConnectionState.Executing ||
                pConnection.State == ConnectionState.Fetching)
            {
                // The clone owns its own connection and is disposed when the using block ends. If
                // the clone cannot connect, control falls through and the query runs on the
                // current connection.
                using (IDataAccessor pNewAccessor = this.GetNewInstanceOfMe(out pSubResult))
                {
                    if (pSubResult.Result == enResult.rSuccess)
                    {
                        return pNewAccessor.GetData(sSQL);
                    }
                }
            }
            try
            {
                return AttemptRetrievalOfData(sSQL);
            }
            // there are a lot of possible reasons for a SQL exception to be raised.
            // Try to see if we need to do anything to handle it first based on SQL vals
            // then decide to blanket return or continue
            catch (SqlCeException sqlex)
            {
                if (sqlex.NativeError == 25090)
                {
                    // lock request timeout
                    pResult.Result = enResult.rLockTimeoutExceeded;
                    pResult.ErrorMessage = "Lock timeout exceeded";
                    pResult.ErrorDetails = sqlex.ToString();
                    pResult.RecordsAffected = 0;
                    return pResult;
                }
                if (sqlex.NativeError == 121)
                {
                    // try to reconnect to db, and re-execute query, the first 
                    // method will guarantee a connection if possible
                    pSubResult = HandleUnexpectedConnectionTermination();
                    if (pSubResult.Result != enResult.rSuccess)
                    {
                        return pSubResult;
                    }
                    // This retry sits outside any try, so a second failure here leaves GetData as
                    // an exception rather than as a clsResult.
                    return AttemptRetrievalOfData(sSQL);
                }
                if (sqlex.NativeError == 233)
                {
                    // connection timed out or was aborted
                    clsResult pConnectResult = GetConnected();
                    if (pConnectResult.Result != enResult.rSuccess)
                    {
                        pResult.Result = enResult.rExceptionRaised;
                        pResult.RecordsAffected = 0;
                        pResult.RecordRetrieved = false;
                        pResult.ErrorMessage = "A transport level error occurred, and a reconnection attempt was made. " +
                                                "The attempt failed: " + pConnectResult.ErrorMessage;
                        pResult.ErrorDetails = pConnectResult.ErrorDetails + " | " + sqlex.ToString();
                        return pResult;
                    }
                    else
                    {
                        // The retry here is wrapped, so a second failure comes back as
                        // rExceptionRaised without raising the event.
                        try
                        {
                            return AttemptRetrievalOfData(sSQL);
                        }
                        catch (Exception ex)
                        {
                            pResult.Result = enResult.rExceptionRaised;
                            pResult.ErrorMessage = "Re-execute after reconnection failed: " + ex.Message;
                            pResult.ErrorDetails = ex.ToString();
                            pResult.RecordsAffected = 0;
                            return pResult;
                        }
                    }

                }
                pResult.Result = enResult.rExceptionRaised;
                pResult.RecordsAffected = 0;
                pResult.ErrorMessage = sqlex.Message;
                pResult.ErrorDetails = sqlex.ToString();
                // Only SQL errors with unhandled codes reach subscribers; the 25090, 121 and 233
                // paths return without raising the event.
                RaiseException(pResult.ErrorMessage, pResult.ErrorDetails, "Execute", sSQL);
                return pResult;
            }
            catch (Exception ex)
            {
                pResult.Result = enResult.rExceptionRaised;
                pResult.ErrorMessage = ex.Message;
                pResult.ErrorDetails = ex.ToString();
                RaiseException(pResult.ErrorMessage, pResult.ErrorDetails, "GetData", sSQL);
                return pResult;
            }
        }


        /// <summary>
        /// Runs a non-query on the shared connection and stores the affected row count. Result is
        /// not set here, and exceptions propagate to Execute.
        /// </summary>
        private clsResult DoSQLExecute(string sSQL)
        {
            clsResult pResult = new clsResult();
            using (SqlCeCommand pCommand = pConnection.CreateCommand())
            {
                pCommand.CommandText = sSQL;
                pResult.RecordsAffected = pCommand.ExecuteNonQuery();
            }
            return pResult;
        }


        /// <summary>
        /// Makes at most one reconnect through GetConnected. Success is judged by the connection
        /// state afterwards, not by GetConnected's result, so any state other than Closed or Broken
        /// counts as success.
        /// </summary>
        private clsResult HandleUnexpectedConnectionTermination()
        {
            // checks Open, and if needed reopens connection
            clsResult pResult = new clsResult();
            pResult.Result = enResult.rSuccess;		// until proven wrong

            if ((pConnection.State == ConnectionState.Closed) || pConnection.State == ConnectionState.Broken)
            {   // try to reconnect...
                // GetConnected replaces pConnection, so the check below reads the new connection.
                // If GetConnected returns before replacing it, for example with an empty file
                // name, the old state is read again.
                this.GetConnected();
                if ((pConnection.State == ConnectionState.Closed) || pConnection.State == ConnectionState.Broken)
                {
                    pResult.Result = enResult.rExceptionRaised;
                    pResult.ErrorMessage = "The connection to the database server was unexpectedly interrupted";
                    pResult.ErrorDetails = "State = " + pConnection.State.ToString();
                    pResult.RecordsAffected = 0;
                    return pResult;
                }
            }
            return pResult;
        }

        /// <summary>
        /// Follows the same steps as GetData for non-query statements, with DoSQLExecute in place
        /// of AttemptRetrievalOfData; the lock-timeout result here carries no ErrorDetails.
        /// </summary>
        public clsResult Execute(string sSQL)
        {
            clsResult pResult = new clsResult();
            pResult.Result = enResult.rSuccess;

            clsResult pSubResult = HandleUnexpectedConnectionTermination();
            if (pSubResult.Result != enResult.rSuccess)
            {
                return pSubResult;
            }
            // if we're currently waiting to retrieve or store data, open a new connection
            // and carry on.
            if (pConnection.State == ConnectionState.Executing ||
                pConnection.State == ConnectionState.Fetching)
            {
                using (IDataAccessor pNewAccessor = this.GetNewInstanceOfMe(out pSubResult))
                {
                    if (pSubResult.Result == enResult.rSuccess)
                    {
                        return pNewAccessor.Execute(sSQL);
                    }
                }
            }
            // at this point the connection is good. If something goes wrong, fix it and
            // try again
            try
            {
                return DoSQLExecute(sSQL);
            }
            // there are a lot of possible reasons for a SQL exception to be raised.
            // Try to see if we need to do anything to handle it first based on SQL vals
            // then decide to blanket return or continue
            catch (SqlCeException sqlex)
            {
                if (sqlex.NativeError == 25090)
                {
                    // lock request timeout
                    pResult.Result = enResult.rLockTimeoutExceeded;
                    pResult.ErrorMessage = "Lock timeout exceeded";
                    pResult.RecordsAffected = 0;
                    return pResult;
                }
                if (sqlex.NativeError == 121)
                {
                    // try to reconnect to db, and re-execute query, the first 
                    // method will guarantee a connection if possible
                    pSubResult = HandleUnexpectedConnectionTermination();
                    if (pSubResult.Result != enResult.rSuccess)
                    {
                        return pSubResult;
                    }
                    // As in GetData, this retry is unguarded, so a second SqlCeException leaves
                    // Execute as an exception.
                    return DoSQLExecute(sSQL);
                }
                if (sqlex.NativeError == 233)
                {
                    // connection timed out or was aborted
                    clsResult pConnectResult = GetConnected();
                    if (pConnectResult.Result != enResult.rSuccess)
                    {
                        pResult.Result = enResult.rExceptionRaised;
                        pResult.RecordsAffected = 0;
                        pResult.RecordRetrieved = false;
                        pResult.ErrorMessage = "A transport level error occurred, and a reconnection attempt was made. " +
                                                "The attempt failed: " + pConnectResult.ErrorMessage;
                        pResult.ErrorDetails = pConnectResult.ErrorDetails + " | " + sqlex.ToString();
                        return pResult;
                    }
                    else
                    {
                        try
                        {
                            return DoSQLExecute(sSQL);
                        }
                        catch (Exception ex)
                        {
                            pResult.Result = enResult.rExceptionRaised;
                            pResult.ErrorMessage = "Re-execute after reconnection failed: " + ex.Message;
                            pResult.ErrorDetails = ex.ToString();
                            pResult.RecordsAffected = 0;
                            return pResult;
                        }
                    }

                }
                pResult.Result = enResult.rExceptionRaised;
                pResult.RecordsAffected = 0;
                pResult.ErrorMessage = sqlex.Message;
                pResult.ErrorDetails = sqlex.ToString();
                RaiseException(sqlex.Message, sqlex.ToString(), "Execute", sSQL);
                return pResult;
            }
            catch (Exception ex)
            {
                pResult.Result = enResult.rExceptionRaised;
                pResult.ErrorMessage = ex.Message;
                pResult.ErrorDetails = ex.ToString();
                RaiseException(pResult.ErrorMessage, pResult.ErrorDetails, "GetData", sSQL);
                return pResult;
            }
        }
        #endregion

        #region Static Encrypt Function

        /// <summary>
        /// Maps each password character to another character of the same table, so the output is as
        /// long as the input.
        /// </summary>
        public static string Encrypt(string sPassword)
        {
            string sEncrypt = "";

            // The table holds 86 characters. Every shuffle and lookup below depends on this
            // length, so adding or removing characters changes every result.
            char[] cBase = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ~!@#$%^&*()':.,<>/?=-+_`".ToCharArray();
            string sTranslation = "";
            char cTemp;
            int iPos1, iPos2;
            // A new generator with a fixed seed is made on every call, so equal passwords get the
            // same swaps and offsets and therefore the same output.
            Random cRandom = new Random(30071986);
            // Makes 100 plus the password length random swaps, so passwords of different lengths
            // get differently shuffled tables; a 5-character password gives 105 swaps.
            for (int i = 0; i < 100 + sPassword.Length; i++)
            {
                iPos1 = cRandom.Next(cBase.Length);
                iPos2 = cRandom.Next(cBase.Length);
                cTemp = cBase[iPos1];
                cBase[iPos1] = cBase[iPos2];
                cBase[iPos2] = cTemp;

            }

            // cBase now contains the translation table broken
            // into chars.
            //
            foreach (char c in cBase)
            {
                // Rebuilds the shuffled array as a string so IndexOf can find each password
                // character in it.
                sTranslation += c.ToString();
            }

            // now for every char in the password, come up with an
            // encrypted character by looking it up in the translation
            // string and grabbing a few characters down from its spot
            foreach (char c in sPassword.ToCharArray())
            {
                // An offset is drawn for every character, even one outside the table, which keeps
                // later offsets in step. For the 86-character table it ranges from 0 to 75.
                iPos2 = cRandom.Next(sTranslation.Length - 10);
                if (sTranslation.IndexOf(c) != -1)
                {
                    iPos1 = sTranslation.IndexOf(c) + iPos2;
                    // Wraps past the end once: a character at index 80 with offset 10 reaches 90,
                    // which becomes 4. One subtraction suffices because the sum is at most 85 plus
                    // 75.
                    if (iPos1 >= sTranslation.Length)
                    {
                        iPos1 -= sTranslation.Length;
                    }
                    cTemp = sTranslation[iPos1];
                }
                else
                {
                    // Characters outside the table, such as spaces, pass through unchanged.
                    cTemp = c;
                }
                sEncrypt += cTemp.ToString();
            }
            return sEncrypt;
        }


        #endregion

        public clsResult GetRegistrySettings()
        {
            // Always throws, so this accessor offers no registry settings.
            throw new NotImplementedException("This method is not implemented for SQL CE Connections");
        }

        /// <summary>
        /// Deletes the database file; a missing file returns rNoRecord. Any exception from Delete,
        /// such as one for a file in use, comes back as rExceptionRaised without raising the event.
        /// </summary>
        public clsResult DropDatabase()
        {
            clsResult pResult = new clsResult();
            try
            {
                if (System.IO.File.Exists(DatabaseFileName))
                {
                    System.IO.File.Delete(DatabaseFileName);
                    pResult.Result = enResult.rSuccess;
                    return pResult;
                }
                else
                {
                    pResult.Result = enResult.rNoRecord;
                    pResult.ErrorMessage = "Database file does not exist";
                    return pResult;
                }
            }
            catch (Exception ex)
            {
                pResult.Result = enResult.rExceptionRaised;
                pResult.ErrorMessage = ex.Message;
                pResult.ErrorDetails = ex.ToString();
                return pResult;
            }


        }


        /// <summary>
        /// Creates the database file if it does not exist, then replaces pConnection with a newly
        /// opened connection to that file.
        /// </summary>
        public clsResult GetConnected()
        {
            clsResult pResult = new clsResult();
            // An empty name is rejected before any file or engine call is made.
            if (DatabaseFileName == "")
            {
                pResult.Result = enResult.rInvalid;
                pResult.ErrorMessage = "No Database File Name was specified. See .DatabaseFileName";
                pResult.ErrorDetails = "A Database File Name is required for SQL CE Connections";
                return pResult;
            }
            // The engine only creates a missing file and is disposed before the connection opens.
            // It runs outside the try, so an exception from CreateDatabase reaches the caller.
            using (SqlCeEngine pDB = new SqlCeEngine("Data Source='" + DatabaseFileName + "'"))
            {
                if (!System.IO.File.Exists(DatabaseFileName))
                {
                    pDB.CreateDatabase();
                }
            }

            try
            {
                // A connection made before is closed, so the new one replaces it.
                if (pConnection != null && pConnection.State != ConnectionState.Closed)
                {
                    pConnection.Close();
                }
                pConnection = new SqlCeConnection("Data Source='" + DatabaseFileName + "'");
                pConnection.Open();
                // If Open returns without reaching the Open state, rInvalid is returned with no
                // message and Connected is left unchanged.
                if (pConnection.State == ConnectionState.Open)
                {
                    Connected = true;
                    pResult.Result = enResult.rSuccess;
                    return pResult;
                }
                else
                {
                    pResult.Result = enResult.rInvalid;
                    return pResult;
                }
            }
            catch (SqlCeException ex)
            {
                // SqlCeException failures are returned without raising the event; only other
                // exceptions reach subscribers.
                pResult.ErrorMessage = ex.Message;
                pResult.Result = enResult.rExceptionRaised;
                return pResult;
            }
            catch (Exception e)
            {
                RaiseException(e.Message, e.ToString(), "GetConnected", "");
                pResult.ErrorMessage = e.Message;
                pResult.Result = enResult.rExceptionRaised;
                return pResult;
            }
        }

    }
}
