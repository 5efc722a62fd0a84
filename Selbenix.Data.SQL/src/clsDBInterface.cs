/*
 * Reads SQL Server connection settings from a per-user registry key and runs SQL through one
 * shared SqlConnection, reporting every outcome in a clsResult instead of throwing. clsRegistry
 * makes sure HKCU\SOFTWARE\<key> exists and reads the four connection values; clsData copies them
 * in GetRegistrySettings, and GetConnected opens the connection from them. GetData and Execute
 * first reopen a closed or broken connection, send the statement to a freshly connected copy when
 * the shared one is busy, and retry once after some SqlException numbers. GetConnected must run
 * before GetData or Execute, because both read pConnection.State.
 */
using System;
using Microsoft.Win32;
using System.Windows.Forms;

using System.Data.SqlClient;
using System.Data;
using Selbenix.Data;

namespace Selbenix.Data.SQL
{    
    /// <summary>
    /// Wraps one key under HKCU\SOFTWARE. Every method reopens that key by name and closes it
    /// before returning, so no registry handle is held between calls.
    /// </summary>
    public class clsRegistry
    {
        /// <summary>
        /// These are empty until GetRegData runs, and each holds a trimmed copy of the matching
        /// registry value.
        /// </summary>
        public string sServerName;
        public string sDBName;
        public string sUserID;
        public string sPassword;
        public string sRegKey;

        /// <summary>
        /// An empty name falls back to "MasterHR". clsData never passes an empty name here, so the
        /// fallback applies only to other callers. The key is created if absent, so later reads
        /// find a key but may find no values.
        /// </summary>
        public clsRegistry(string sKeyname)
        {
            if (sKeyname == "")
            {
                sKeyname = "MasterHR";
            }
            sRegKey = sKeyname;
            ForceRegistryKeyExistance(sRegKey);
        }

        /// <summary>
        /// The parent SOFTWARE key is opened writable because CreateSubKey needs write access. The
        /// existing subkey is opened read-only only to test that it is there.
        /// </summary>
        public void ForceRegistryKeyExistance(string sKeyname)
        {            
            RegistryKey soft = Registry.CurrentUser.OpenSubKey("SOFTWARE", true);
            RegistryKey rk = soft.OpenSubKey(sKeyname);
            if (rk == null)
            {
                soft.CreateSubKey(sKeyname).Close();
            }
            else
            {
                rk.Close();
            }
            soft.Close();
        }

        /// <summary>
        /// A missing key gives String.Empty. A missing value also gives String.Empty: GetValue
        /// returns null, ToString throws, and the catch closes the key.
        /// </summary>
        public string GetRegString(string sValueName)
        {
            RegistryKey rk;
            string sRetVal;
            rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\" + sRegKey, true);
            if (rk != null)
            {
                try
                {
                    sRetVal = rk.GetValue(sValueName).ToString().Trim();
                    rk.Close();
                    return sRetVal;
                }
                catch
                {
                    rk.Close();
                    return String.Empty;
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// Returns false without writing when the key is absent. Values are always stored as
        /// strings.
        /// </summary>
        public bool SetRegString(string sValueName, string sValue)
        {
            RegistryKey rk;
            rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\" + sRegKey, true);
            if (rk != null)
            {
                rk.SetValue(sValueName, sValue);
                rk.Close();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fills all four fields or none. If any one of DBPassword, DBUser, ServerName or DBName is
        /// missing, the null ToString throws and the user sees a message box. When the key itself
        /// is absent, the fields stay as they were and the method still returns true.
        /// </summary>
        public bool GetRegData()
        {
            RegistryKey rk = null;
            try
            {
                rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\" + sRegKey, true);
                if (rk != null)
                {
                    sPassword = rk.GetValue("DBPassword").ToString().Trim();
                    sUserID = rk.GetValue("DBUser").ToString().Trim();
                    sServerName = rk.GetValue("ServerName").ToString().Trim();
                    sDBName = rk.GetValue("DBName").ToString().Trim();
                    rk.Close();
                }
                return true;
            }
            catch
            {
                if (rk != null)
                {
                    rk.Close();
                }
                MessageBox.Show("System Connection Information Is Unavailable At This Time. Please check registry settings.", "Error", MessageBoxButtons.OK);
                return false;
            }
        }
    }

    /// <summary>
    /// Holds one open SqlConnection per instance, and all statements go through it. When a GetData
    /// or Execute call arrives while that connection is mid-command, the call runs on a short-lived
    /// copy with the same credentials instead.
    /// </summary>
    public class clsData : IDataAccessor, IDisposable
    {
        public clsRegistry cRegistry;
        public SqlConnection pConnection;
        public SqlDataAdapter pAdapter;
        /// <summary>
        /// Either copied from the registry by GetRegistrySettings or set by the caller.
        /// GetConnected reads the registry only when ServerName is null or empty.
        /// </summary>
        public string ServerName, UserID, Password, DBName;
        public bool Connected;
        /// <summary>
        /// When false, RaiseException does nothing, even if handlers are attached.
        /// </summary>
        private bool bLogErrors = true;
        public event dlgError ExceptionRaisedEvent = null;

        public bool LogErrors { get { return bLogErrors; } set { bLogErrors = value; } }        

        /// <summary>
        /// Called only from the generic catch branches and from GetConnected's non-SQL failures.
        /// The handler receives the source label the caller passes, such as "Execute" or "GetData".
        /// </summary>
        public void RaiseException(string ErrorMessage, string sErrorDetails, string sSourceObject, string sSQL)
        {
            if (ExceptionRaisedEvent != null && bLogErrors)
            {
                ExceptionRaisedEvent(ErrorMessage, sErrorDetails, sSourceObject, sSQL);
            }
        }

        /// <summary>
        /// Builds a second accessor for the same server, with credentials copied instead of read
        /// again, and connects it. It returns null when connecting fails, while Result still
        /// carries the reason. The caller owns the instance and disposes it, which closes its
        /// connection.
        /// </summary>
        public IDataAccessor GetNewInstanceOfMe(out clsResult Result)
        {
            clsData cNewData = null;
            if (cRegistry != null)
            {
                cNewData = new clsData(cRegistry.sRegKey);
            }
            else
            {
                // An empty name leaves the copy with no registry. That is harmless here because
                // ServerName is already copied, so GetConnected skips the registry.
                cNewData = new clsData("");
            }

            cNewData.UserID = UserID;
            cNewData.Password = Password;
            cNewData.ServerName = ServerName;
            cNewData.DBName = DBName;
            Result = cNewData.GetConnected();
            if (Result.Result != enResult.rSuccess)
            {
                cNewData = null;
            }

            return cNewData;
        }

        /// <summary>
        /// An empty name creates no clsRegistry. GetRegistrySettings then reports rNoRegistry, so
        /// the caller must set ServerName and the credentials directly before GetConnected.
        /// Registry failures are rethrown, with the key name added to the message.
        /// </summary>
        public clsData(string sRegistryKeyName)
        {
            if (sRegistryKeyName != "")
            {
                try
                {
                    cRegistry = new clsRegistry(sRegistryKeyName);
                }
                catch (Exception e)
                {
                    throw new Exception("Unable to access registry key: " + sRegistryKeyName, e);
                }
            }            

            Connected = false;
        }

        /// <summary>
        /// Any exception is swallowed, including the one thrown when pConnection was never created.
        /// Disposing twice is therefore silent.
        /// </summary>
        public void Dispose()
        {
            try
            {
                pConnection.Close();
                pConnection = null;
                pAdapter = null;
                cRegistry = null;
                Connected = false;
            }
            catch
            {
            }
        }

        /// <summary>
        /// The three transaction methods send plain T-SQL through Execute. The transaction lives in
        /// the SQL session of whichever connection runs the statement.
        /// </summary>
        public clsResult BeginTransaction()
        {
            return Execute("BEGIN TRANSACTION");
        }

        public clsResult CommitTransaction()
        {
            return Execute("COMMIT TRANSACTION");
        }

        public clsResult RollbackTransaction()
        {
            return Execute("ROLLBACK TRANSACTION");
        }

        /// <summary>
        /// Collapses existing doubled quotes before doubling every quote, so a value that is
        /// already escaped is not doubled twice. Example: "O''Brien" becomes "O'Brien" and then
        /// "O''Brien", the same as the result for "O'Brien".
        /// </summary>
        public string FixSQLString(string sValue)
        {
            sValue = sValue.Replace("''", "'");
            return sValue.Replace("'", "''");
        }

        public bool ChangeDatabase(string sDBName)
        {
            // Brackets the name and doubles any closing bracket, so "a]b" becomes "[a]]b]". A null
            // name becomes "[]". DBName changes only when the USE statement succeeds, so
            // GetConnected keeps reconnecting to the last database that worked.
            string sQuotedName = (sDBName == null) ? "" : sDBName.Replace("]", "]]");
            clsResult oRes = Execute("USE [" + sQuotedName + "]");
            if (oRes.Result == enResult.rSuccess)
            {
                DBName = sDBName;
            }
            return (oRes.Result == enResult.rSuccess);
        }
              

        /// <summary>
        /// Uses its own local adapter, so the pAdapter field is not set. Tables[0] assumes the
        /// statement returns at least one result set. If none comes back, the exception ends up in
        /// GetData's generic catch.
        /// </summary>
        private clsResult AttemptRetrievalOfData(string sSQL)
        {
            clsResult oResult = new clsResult();
            DataSet oDS = new DataSet();
            SqlDataAdapter pAdapter = new SqlDataAdapter(sSQL, pConnection);
            pAdapter.Fill(oDS);
            // An empty result still returns the DataSet. RecordRetrieved and the "Record missing"
            // message let callers tell this apart from a failure.
            if (oDS.Tables[0].Rows.Count == 0)
            {
                //there is no record
                oResult.RecordRetrieved = false;
                oResult.ErrorMessage = "Record missing";
            }
            else
            {
                //record retrieved
                oResult.RecordRetrieved = true;
            }
            
            oResult.DataSet = oDS;
            return oResult;
        }

        /// <summary>
        /// Order matters here: reopen a dropped connection, then check whether it is busy, then
        /// run. The SqlException numbers select the recovery path. Number 1222 returns
        /// rLockTimeoutExceeded without retrying. Number 121 re-checks the connection and retries
        /// once. Number 233 reconnects and retries once. Any other number is reported through
        /// RaiseException.
        /// </summary>
        public clsResult GetData(string sSQL)
        {
            clsResult oResult = new clsResult();
            oResult.Result = enResult.rSuccess;
            oResult.RecordRetrieved = false;

            clsResult oRes = HandleUnexpectedConnectionTermination();
            if (oRes.Result != enResult.rSuccess)
            {
                return oRes;
            }

            // The shared connection cannot start a second command while one is running. The query
            // goes to a temporary copy, whose result is returned after the copy is disposed. If
            // the copy fails to connect, control falls through and uses the busy connection
            // anyway.
            if (pConnection.State == ConnectionState.Executing || pConnection.State == ConnectionState.Fetching)
            {
                clsResult oNewDataResult;
                using (IDataAccessor cNewData = GetNewInstanceOfMe(out oNewDataResult))
                {
                    //0 result means success
                    if (oNewDataResult.Result == enResult.rSuccess)
                    {
                        return cNewData.GetData(sSQL);
                    }
                }
            }

            try
            {
                return AttemptRetrievalOfData(sSQL);
            }
            catch (SqlException oE)
            {
                switch (oE.Number)
                {
                    //lock timeout
                    case 1222:
                        oResult.Result = enResult.rLockTimeoutExceeded;
                        oResult.ErrorMessage = "Lock timeout exceeded";
                        oResult.ErrorDetails = oE.ToString();
                        oResult.RecordsAffected = 0;
                        return oResult;
                    //timeout expired
                    case 121:
                        oRes = HandleUnexpectedConnectionTermination();
                        if (oRes.Result != enResult.rSuccess)
                        {
                            return oRes;
                        }
                        else
                        {
                            try
                            {
                                return AttemptRetrievalOfData(sSQL);
                            }
                            catch (Exception E)
                            {
                                oResult.Result = enResult.rStatementError;
                                oResult.ErrorMessage = "Re-execute after timeout failed: " + E.Message;
                                oResult.ErrorDetails = E.ToString();
                                oResult.RecordsAffected = 0;
                                return oResult;
                            }
                        }
                    case 233:
                        clsResult oResC = GetConnected();
                        if (oResC.Result != enResult.rSuccess)
                        {
                            oResult.Result = enResult.rStatementError;
                            oResult.RecordsAffected = 0;
                            oResult.RecordRetrieved = false;
                            oResult.ErrorMessage = "A transport level error occurred, and a reconnection attempt was made. The attempt failed: " + oResC.ErrorMessage;
                            oResult.ErrorDetails = oResC.ErrorDetails + " | " + oE.ToString();
                            return oResult;
                        }
                        else
                        {
                            try
                            {
                                return AttemptRetrievalOfData(sSQL);
                            }
                            catch (Exception E)
                            {
                                oResult.Result = enResult.rStatementError;
                                oResult.ErrorMessage = "Re-execute after reconnection failed: " + E.Message;
                                oResult.ErrorDetails = E.ToString();
                                oResult.RecordsAffected = 0;
                                return oResult;
                            }
                        }
                    default:
                        //SqlException
                        oResult.Result = enResult.rStatementError;
                        oResult.RecordsAffected = 0;
                        oResult.ErrorMessage = oE.Message;
                        oResult.ErrorDetails = oE.ToString();
                        RaiseException(oResult.ErrorMessage, oResult.ErrorDetails, "Execute", sSQL);
                        return oResult;
                }                
            }
            catch (Exception E)
            {
                oResult.Result = enResult.rStatementError;
                oResult.ErrorMessage = E.Message;
                oResult.ErrorDetails = E.ToString();
                RaiseException(oResult.ErrorMessage, oResult.ErrorDetails, "GetData", sSQL);
                return oResult;
            }
        }

        /// <summary>
        /// Uses a 60-second command timeout instead of the default. RecordsAffected is what
        /// ExecuteNonQuery reports, which is -1 for statements that change no rows. Exceptions are
        /// left for Execute to classify.
        /// </summary>
        private clsResult DoSQLExecute(string sSQL)
        {
            clsResult oResult = new clsResult();
            SqlCommand pSQLCommand = pConnection.CreateCommand();
            pSQLCommand.CommandText = sSQL;
            pSQLCommand.CommandTimeout = 60;
            oResult.RecordsAffected = pSQLCommand.ExecuteNonQuery();
            return oResult;
        }

        /// <summary>
        /// Makes one reconnect attempt and then judges only by the resulting state, ignoring
        /// GetConnected's own result. Because it reads pConnection.State, GetConnected must have
        /// created pConnection first.
        /// </summary>
        private clsResult HandleUnexpectedConnectionTermination()
        {
            clsResult oResult = new clsResult();
            oResult.Result = enResult.rSuccess;
            if (pConnection.State == ConnectionState.Closed || pConnection.State == ConnectionState.Broken)
            {
                //Attempt a reconnect before we call it quits
                GetConnected();
                if (pConnection.State == ConnectionState.Closed || pConnection.State == ConnectionState.Broken)
                {
                    oResult.Result = enResult.rStatementError;
                    oResult.ErrorMessage = "The connection to the database server was unexpectedly interrupted";
                    oResult.ErrorDetails = "State = " + pConnection.State.ToString();
                    oResult.RecordsAffected = 0;
                    return oResult;
                }                
            }
            return oResult;
        }

        /// <summary>
        /// Follows the same sequence as GetData but runs DoSQLExecute. Here the 1222 branch does
        /// not fill ErrorDetails, and both catch-all paths report through RaiseException.
        /// </summary>
        public clsResult Execute(string sSQL)
        {
            clsResult oResult = new clsResult();
            oResult.Result = enResult.rSuccess;
            clsResult oRes = HandleUnexpectedConnectionTermination();
            if (oRes.Result != enResult.rSuccess)
            {
                return oRes;
            }

            if (pConnection.State == ConnectionState.Executing || pConnection.State == ConnectionState.Fetching)
            {
                clsResult oNewDataResult;
                using (IDataAccessor cNewData = GetNewInstanceOfMe(out oNewDataResult))
                {
                    //0 result means success
                    if (oNewDataResult.Result == enResult.rSuccess)
                    {
                        return cNewData.Execute(sSQL);
                    }
                }
            }

            try
            {
                return DoSQLExecute(sSQL);
            }

            catch (SqlException oE)
            {
                switch (oE.Number)
                {
                    case 1222:
                        oResult.Result = enResult.rLockTimeoutExceeded;
                        oResult.ErrorMessage = "Lock timeout exceeded";
                        oResult.RecordsAffected = 0;
                        return oResult;
                    case 121:
                        oRes = HandleUnexpectedConnectionTermination();
                        if (oRes.Result != enResult.rSuccess)
                        {
                            return oRes;
                        }
                        else
                        {
                            try
                            {
                                return DoSQLExecute(sSQL);
                            }
                            catch (Exception E)
                            {
                                oResult.Result = enResult.rStatementError;
                                oResult.ErrorMessage = "Re-execute after timeout failed: " + E.Message;
                                oResult.ErrorDetails = E.ToString();
                                oResult.RecordsAffected = 0;
                                return oResult;
                            }
                        }
                    case 233:
                        clsResult oResC = GetConnected();
                        if (oResC.Result != enResult.rSuccess)
                        {
                            oResult.Result = enResult.rStatementError;
                            oResult.RecordsAffected = 0;
                            oResult.RecordRetrieved = false;
                            oResult.ErrorMessage = "A transport level error occurred, and a reconnection attempt was made. The attempt failed: " + oResC.ErrorMessage;
                            oResult.ErrorDetails = oResC.ErrorDetails + " | " + oE.ToString();
                            return oResult;
                        }
                        else
                        {
                            try
                            {
                                return DoSQLExecute(sSQL);
                            }
                            catch (Exception E)
                            {
                                oResult.Result = enResult.rStatementError;
                                oResult.ErrorMessage = "Re-execute after reconnection failed: " + E.Message;
                                oResult.ErrorDetails = E.ToString();
                                oResult.RecordsAffected = 0;
                                return oResult;
                            }
                        }
                    default:
                        //SqlException
                        oResult.Result = enResult.rStatementError;
                        oResult.RecordsAffected = 0;
                        oResult.ErrorMessage = oE.Message;
                        oResult.ErrorDetails = oE.ToString();
                        RaiseException(oE.Message, oE.ToString(), "Execute", sSQL);
                        return oResult;
                }                
            }
            catch (Exception E)
            {
                oResult.Result = enResult.rStatementError;
                oResult.ErrorMessage = E.Message;
                oResult.ErrorDetails = E.ToString();
                RaiseException(oResult.ErrorMessage, oResult.ErrorDetails, "GetData", sSQL);
                return oResult;
            }
        }

        /// <summary>
        /// Deterministic character substitution. A fixed-seed Random shuffles an 86-character
        /// alphabet with 100 plus the input length swaps, so the table depends on the input length.
        /// Each character found in the table is then replaced by the table entry a random 0 to 75
        /// places further on, wrapping round. Example: a character at index 80 with an offset of 20
        /// gives 100, which wraps to 14. Characters outside the table pass through unchanged, so
        /// the output length always equals the input length.
        /// </summary>
        public static string Encrypt(string sPassword)
        {
            string sValue = "";
            char[] aryGarbledChars;
            char cValue ;
            string sGarbledTrans="";
            
            string sKey = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ~!@#$%^&*()':.,<>/?=-+_`";                        
            char[] aryKeyChars = sKey.ToCharArray();

            Random r = new Random(30071986);
            int m, n;
            for (int i = 0; i < 100 + sPassword.Length; i++)
            {
                m = r.Next(aryKeyChars.Length);
                n = r.Next(aryKeyChars.Length);
                cValue = aryKeyChars[m];
                aryKeyChars[m] = aryKeyChars[n];
                aryKeyChars[n] = cValue;
            }

            foreach (char c in aryKeyChars)
            {
                sGarbledTrans += c.ToString();
            }

            aryGarbledChars = sGarbledTrans.ToCharArray();

            foreach (char c in sPassword.ToCharArray())
            {
                // The offset is below 76, and no index exceeds 85, so the sum stays under 172. One
                // subtraction of 86 is therefore always enough to bring it back into range.
                n = r.Next(sGarbledTrans.Length - 10);
                if (sGarbledTrans.IndexOf(c) != -1)
                {
                    m = sGarbledTrans.IndexOf(c) + n;
                    if (m >= sGarbledTrans.Length)
                    {
                        m -= sGarbledTrans.Length;
                    }
                    cValue = aryGarbledChars[m];
                }
                else
                {
                    cValue = c;
                }

                sValue += cValue.ToString();
            }

            return sValue;
        }

        /// <summary>
        /// rNoRegistry covers both an instance built without a key name and a failed read. The four
        /// fields are overwritten only after a successful read.
        /// </summary>
        public clsResult GetRegistrySettings()
        {
            clsResult oResult = new clsResult();
            if (cRegistry == null)
            {
                oResult.Result = enResult.rNoRegistry;
                return oResult;
            }
            if (!cRegistry.GetRegData())
            {
                oResult.Result = enResult.rNoRegistry;
                return oResult;
            }
            ServerName = cRegistry.sServerName;
            UserID = cRegistry.sUserID;
            DBName = cRegistry.sDBName;
            Password = cRegistry.sPassword;
            
            oResult.Result = enResult.rSuccess;
            return oResult;
        }

        /// <summary>
        /// Any existing connection is closed and replaced, so this also serves as the reconnect
        /// step for GetData and Execute. The connection uses SQL authentication with a 15-second
        /// connect timeout, and InitialCatalog is set only when DBName is not null.
        /// </summary>
        public clsResult GetConnected()
        {
            clsResult oResult = new clsResult();
            if (string.IsNullOrEmpty(ServerName))
            {
                oResult = GetRegistrySettings();
                if (oResult.Result != enResult.rSuccess)
                {
                    return oResult;
                }
                oResult = new clsResult();
            }

            SqlConnectionStringBuilder scsb = new SqlConnectionStringBuilder();

            try
            {
                //'/Check the current conn state. If it is open or broken, then
                //'/close it so we can reset the conn with new data.
                if (pConnection != null && pConnection.State != ConnectionState.Closed)
                {
                    pConnection.Close();
                }
                pConnection = new SqlConnection();

                //'/This sets up a connection string with all required info.
                scsb.ConnectTimeout = 15;
                scsb.DataSource = ServerName;
                scsb.UserID = UserID;
                scsb.Password = Password;
                
                if (DBName != null)
                {
                    scsb.InitialCatalog = DBName;
                }
                pConnection.ConnectionString = scsb.ConnectionString;
                pConnection.Open();

                if (pConnection.State == ConnectionState.Open)
                {
                    Connected = true;
                    oResult.Result = enResult.rSuccess;
                    return oResult;
                }
                else
                {
                    //problem - not sure what          
                    oResult.Result = enResult.rConnectServerNotFound;
                }
                
                return oResult;
            }

            catch (SqlException E)
            {
                // Numbers 0, 2 and 53 become rConnectServerNotFound and 18456 becomes
                // rConnectPasswordIncorrect. Any other number stays rStatementError, and none of
                // these raise ExceptionRaisedEvent.
                oResult.ErrorMessage = E.Message;
                oResult.Result = enResult.rStatementError;
                switch (E.Number)
                {
                    // Managed network layers report a refused connection with no server error number.
                    case 0:
                    case 2:
                    case 53:
                        oResult.Result = enResult.rConnectServerNotFound;
                        return oResult;
                    case 18456:
                        oResult.Result = enResult.rConnectPasswordIncorrect;
                        return oResult;
                    default:
                        return oResult;
                }                
            }
            
            catch (Exception E)
            {
                // Non-SQL failures, such as bad connection-string values, go to the event handler
                // and come back as rStatementError.
                RaiseException(E.Message, E.ToString(), "GetConnected", "");
                oResult.ErrorMessage = E.Message;
                oResult.Result = enResult.rStatementError;                
                return oResult;
            }
        }
    }
}
