/*
 * Maps record objects of type T onto a SQL Server or SQL Server Compact table, and maps table rows
 * back into records. Column metadata comes from reflecting T's public fields whose types derive
 * from clsColumn. The code builds SELECT, INSERT, UPDATE, DELETE and CREATE TABLE text by joining
 * bracketed column names with single-quoted ToSQLString values, runs it through an IDataAccessor,
 * and fills fresh T instances from the returned rows, mostly by column position. Many branches
 * test the exact runtime type of the accessor (SQL.clsData or SQLCE.SQLData). FindAndLockRecord
 * swaps cData for a new transactional accessor and keeps the original in cMainData; a later
 * successful save commits and swaps back, and ReleaseLock rolls back and swaps back.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Reflection;
using System.Collections.Generic;
using Selbenix.Data.SQL;
using Selbenix.Data.SQLCE;


namespace Selbenix.Data.TableProcessor
{
    /// <summary>
    /// The new() constraint lets the class create blank records whenever it only needs the table
    /// name or the column layout, as CreateTable, GetList and the Find methods do.
    /// </summary>
    public class clsTableProcessor<T> where T : iTableRecord, new()
    {
        #region Members

        /// <summary>
        /// Every statement runs through this accessor. While a lock is held it points at the
        /// transactional accessor opened by FindAndLockRecord, so code reading this public field
        /// during that time sees the locked connection rather than the one passed to the
        /// constructor.
        /// </summary>
        public IDataAccessor cData;
        /// <summary>
        /// Blank record created once in the constructor. TableExists, DropTable, GetColumnByName
        /// and FindByPopulatedCols_Range read its table name and column objects, so GetColumnByName
        /// hands out these shared instances.
        /// </summary>
        private T TableInfo;
        
        /// <summary>
        /// Set to true only at the end of a successful FindAndLockRecord. It is cleared by the
        /// commit blocks in the save methods and by ReleaseLock, which both restore cData from
        /// cMainData.
        /// </summary>
        private bool bRecordLocked = false;
        /// <summary>
        /// Holds the caller's original accessor while cData is the locked one, and is null at all
        /// other times; ReleaseLock uses this null as a second guard.
        /// </summary>
        private IDataAccessor cMainData;


        #region Events
        /// <summary>
        /// Raised with the saved record by SaveNew, SaveExisting, SaveNewOrExisting and, once per
        /// record, by both bulk saves, each time only after the write has been judged successful.
        /// </summary>
        public event RecordSavedEvent RecordSaved;
        /// <summary>
        /// Delegate declaration for Record Saved event
        /// </summary>
        /// <param name="Record">Saved Record</param>
        public delegate void RecordSavedEvent(T Record);

        /// <summary>
        /// Raised only by Delete, and only when exactly one row was removed; DeleteByPopulatedCols
        /// never raises it.
        /// </summary>
        public event RecordDeletedEvent RecordDeleted;
        /// <summary>
        /// Delegate declaration for Record Deleted Event
        /// </summary>
        /// <param name="Record">Deleted Record</param>
        public delegate void RecordDeletedEvent(T Record);
        #endregion
        
        #endregion

        #region Ctors

        /// <summary>
        /// The accessor is kept as given, with no null check. Its runtime type later decides
        /// between the SQL Server and Compact code paths.
        /// </summary>
        public clsTableProcessor(IDataAccessor Data)
        {
            TableInfo = new T();
            cData = Data;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Read-only view of bRecordLocked: true between a successful FindAndLockRecord and the
        /// next commit or ReleaseLock.
        /// </summary>
        public bool RecordLocked
        {
            get
            {
                return bRecordLocked;
            }
        }

        #endregion


        #region Methods

        #region Static Methods

        /// <summary>
        /// Uses a throwaway processor on the given accessor. The result is true only when this call
        /// created the table and false when it already existed; lookup or creation errors surface
        /// as exceptions from TableExists or CreateTable, not as false.
        /// </summary>
        public static bool EnsureTableExists(IDataAccessor cData)
        {
            clsTableProcessor<T> cTP = new clsTableProcessor<T>(cData);
            if (!cTP.TableExists())
            {
                cTP.CreateTable();
                return true;
            }
            else
            {
                return false;
            }
        }




        #endregion


        #region Methods private


        #region Column Stuff

        /// <summary>
        /// Creates a list of the clsColumn objects in a record
        /// </summary>
        /// <param name="Record">T</param>
        /// <returns>List of clsColumns</returns>
        public List<clsColumn> GetColumnList(T Record)
        {
            // The runtime type of the record is reflected, not typeof(T), so public column fields
            // added by a subclass of T are included.
            Type RecordType = Record.GetType();
            // Every method that pairs columns with values or result cells by index relies on these
            // calls returning the same field order for the same type.
            FieldInfo[] finfo = RecordType.GetFields();
            List<clsColumn> colList = new List<clsColumn>();
            foreach (FieldInfo fi in finfo)
            {
                // IsSubclassOf is false for a field declared exactly as clsColumn, so only fields
                // of derived column types are collected.
                if (fi.FieldType.IsSubclassOf(typeof(clsColumn)))
                {
                    // The list holds the record's own column objects, not copies, so setting Value
                    // or PointerAddress on an entry changes the record itself; MakeRecord,
                    // PopulateRecord and Find depend on this.
                    colList.Add((clsColumn)fi.GetValue(Record));
                }
            }
            return colList;
        }

        /// <summary>
        /// Same walk as GetColumnList, except that dtPointer (image) columns are dropped when the
        /// accessor is exactly SQLCE.SQLData. SaveNew and Find use it so that Compact statements
        /// never name image columns, while SQL Server statements still select them through TEXTPTR.
        /// </summary>
        private List<clsColumn> GetColumnList_ExcludingImagesForCE(T Record)
        {
            bool Compact = false;
            Type RecordType = Record.GetType();
            FieldInfo[] finfo = RecordType.GetFields();
            List<clsColumn> colList = new List<clsColumn>();

            // Exact type comparison: a subclass of SQLCE.SQLData does not count as Compact here.
            if(cData.GetType() == typeof(SQLCE.SQLData))
            {
                Compact = true;
            }


            foreach (FieldInfo fi in finfo)
            {
                if (fi.FieldType.IsSubclassOf(typeof(clsColumn)))
                {
                    clsColumn cCol = (clsColumn)fi.GetValue(Record);
                    // Example: an image column is kept with a SQL Server accessor (Compact false)
                    // and skipped with a Compact accessor; all other column types are kept either
                    // way.
                    if ((cCol.DataType != enDataType.dtPointer)||(!Compact))
                    {
                        colList.Add((clsColumn)fi.GetValue(Record));
                    }
                }
            }
            return colList;
        }

        /// <summary>
        /// Populates a record with data from an array of objects, ordered the same as the columns in the table
        /// </summary>
        /// <param name="Record">Object T</param>
        /// <param name="ColValues">Array of corresponding column values</param>
        private void PopulateRecord(ref T Record, object[] ColValues)
        {
            // ColValues must hold one entry per column, in GetColumnList order; n walks both
            // together, so a shorter array throws IndexOutOfRangeException and extra entries are
            // ignored.
            int n = 0;
            List<clsColumn> Cols = GetColumnList(Record);
            foreach (clsColumn c in Cols)
            {

                if (c.DataType == enDataType.dtPointer)
                {
                    // For pointer columns an entry whose text is empty leaves PointerAddress
                    // unset. GetList passes String.Empty for pointer columns it did not select, so
                    // those records carry no pointer.
                    if (ColValues[n].ToString() != "")
                    {
                        c.PointerAddress = (byte[])ColValues[n];
                    }
                }
                else
                {
                    // Non-pointer values are handed to the column as they come; any conversion
                    // (GetList passes strings) is up to the column's Value setter.
                    c.Value = ColValues[n];
                }
                n++;
            }
        }

        /// <summary>
        /// Produces one ToSQLString result per column in GetColumnList order, so RecVals[n] lines
        /// up with Cols[n] in the save methods, where a null entry marks a column that is left out
        /// of the UPDATE.
        /// </summary>
        private string[] AssembleRecord(T Record)
        {
            List<string> ColValues = new List<string>();
            List<clsColumn> cCols = GetColumnList(Record);
            foreach (clsColumn c in cCols)
            {
                ColValues.Add(c.ToSQLString());
            }
            return ColValues.ToArray();

        }



        #endregion

        #region Save

        /// <summary>
        /// Shorthand for Save with Overwrite set, so an existing row is replaced rather than
        /// reported as false.
        /// </summary>
        public bool Save(T Record)
        {
            return this.Save(Record, true);
        }

        /// <summary>
        /// Saves the record to the database. If the record exists, it is overwritten. If not, a new record is added.
        /// </summary>
        /// <param name="Record">Object T</param>
        /// <returns>True/False</returns>
        public bool Save(T Record, bool Overwrite)
        {
            // Error logging on the accessor stays off while the existence query and the writes
            // run; the finally block restores it on every exit.
            cData.LogErrors = false;
            // A save that throws turns error logging back on as well.
            try
            {
                if (Overwrite)
                {
                    // With Overwrite on a SQL Server accessor, a single UPDATE-then-INSERT batch
                    // covers both cases, so no separate existence query is sent.
                    if (cData.GetType() == typeof(SQL.clsData))
                    {
                        bool Success = SaveNewOrExisting(Record);
                        cData.LogErrors = true;
                        return Success;
                    }

                }

                // Reached on Compact, on any other accessor type, or when Overwrite is off.
                // RecordExists returns false for a record with no KeyNumber 1 columns, so keyless
                // records always go to SaveNew.
                if (RecordExists(Record))
                {

                    cData.LogErrors = true;
                    // On Compact with Overwrite, the existing row is replaced by Delete followed
                    // by SaveNew, and SaveNew's result is returned. For an existing record in
                    // every other combination (for example SQL Server with Overwrite off) nothing
                    // is written and the method returns false.
                    if (cData.GetType() == typeof(SQLCE.SQLData))
                    {
                        if (Overwrite)
                        {
                            Delete(Record);
                            bool Success = SaveNew(Record);
                            cData.LogErrors = true;
                            return Success;
                        }
                    }
                    return false;
                }

                // New record: plain insert. SaveNew does not commit a held lock, so a processor
                // locked by FindAndLockRecord stays locked after this path.
                bool Rval = SaveNew(Record);
                cData.LogErrors = true;
                return Rval;
            }
            finally
            {
                cData.LogErrors = true;
            }
        }

        /// <summary>
        /// Returns an array of clsColumns that have a value set in this record
        /// </summary>
        /// <param name="Record">T</param>
        /// <returns>clsColumn[]</returns>
        public clsColumn[] GetPopulatedColumns(T Record)
        {
            // Keeps GetColumnList order and includes only columns whose IsNull is false, whatever
            // their key number or type.
            List<clsColumn> PopCols = new List<clsColumn>();
            clsColumn[] Cols = GetColumnList(Record).ToArray();
            foreach (clsColumn c in Cols)
            {
                if (!c.IsNull)
                {
                    PopCols.Add(c);
                }
            }
            return PopCols.ToArray();
        }

        /// <summary>
        /// Uses a blank record because only the names matter. Example: key columns Id and Code give
        /// "[Id],[Code]"; with no key columns the result is an empty string.
        /// </summary>
        private string GetPKColumnNamesInSQLFormat()
        {
            string sRval = "";
            T cRec = new T();
            clsColumn[] cCols = GetPKColumnsAndValues(cRec);
            foreach (clsColumn cCol in cCols)
            {
                sRval += "[" + cCol.Name + "],";
            }
            return sRval.TrimEnd(',');
        }

        /// <summary>
        /// Returns an array of clsColumns that have data in the primary key fields.
        /// </summary>
        public clsColumn[] GetPKColumnsAndValues(T Record)
        {
            // Only KeyNumber 1 marks the primary key; columns with KeyNumber 2 to 10 become unique
            // indexes in CreateTable and are not returned. Every KeyNumber 1 column is returned
            // whether or not it holds a value.
            List<clsColumn> PopPKCols = new List<clsColumn>();
            clsColumn[] Cols = GetColumnList(Record).ToArray();
            foreach (clsColumn c in Cols)
            {
                if (c.KeyNumber == 1)
                {
                    PopPKCols.Add(c);
                }
            }
            return PopPKCols.ToArray();
        }

        /// <summary>
        /// Checks the DB to determine if the record already exists
        /// </summary>
        /// <param name="Record">T</param>
        private bool RecordExists(T Record)
        {
            string SQLStr;
            string WhereStr;

            // With no primary key columns there is nothing to match on, so the record is reported
            // as absent and Save goes on to insert it.
            clsColumn[] PKCols = GetPKColumnsAndValues(Record);
            if (PKCols.Length == 0)
            {
                return false;
            }

            SQLStr = "SELECT ";
            WhereStr = "WHERE ";

            // Example with keys Id=5 and Code=A: "SELECT [Id], [Code] " and "WHERE [Id] = '5'  and
            // [Code] = 'A'  ", joined around " FROM [table] ".
            for (int i = 0; i < PKCols.Length; i++)
            {
                SQLStr += "[" + PKCols[i].Name + "]";
                WhereStr += "[" + PKCols[i].Name + "] = ";

                // The check runs before any query is sent, so a record with a date key column
                // always throws here, even if other key columns came first.
                if (PKCols[i].DataType == enDataType.dtDate)
                {
                    throw new Exception("clsTableProcessor: RecordExists: Date key fields are not supported");
                }

                // Each key value is wrapped in single quotes whatever its data type.
                WhereStr += "'" + PKCols[i].ToSQLString() + "' ";

                if (i < PKCols.Length - 1)
                {
                    SQLStr += ", ";
                    WhereStr += " and ";
                }
                else
                {
                    SQLStr += " ";
                    WhereStr += " ";
                }
            }
            SQLStr += " FROM [" + Record.TableName + "] " + WhereStr;

            clsResult cResult = cData.GetData(SQLStr);

            // A retrieved row means the key exists. A malformed statement and any other
            // non-success result both throw TPSelectFailedException carrying the SQL text; only a
            // successful query with no rows returns false.
            if (cResult.RecordRetrieved)
            {
                return true;
            }
            else
            {
                if (cResult.Result == enResult.rStatementError)
                {
                    throw new TPSelectFailedException("Select from table " + Record.TableName + " failed. Malformed statement", SQLStr);
                }

                if (cResult.Result != enResult.rSuccess)
                {
                    throw new TPSelectFailedException("Select from table " + Record.TableName + " failed: " + cResult.ErrorMessage, SQLStr);
                }
                return false;
            }
        }


        #region Binary Objects

        public bool SaveBinaryObject(T Record, clsColumn Column, byte[] Pointer, byte[] BinaryObject)
        {
            // Size in bytes of each UPDATETEXT call on the SQL Server path.
            int ChunkSize = 10240;
   
            // Any accessor that is not exactly SQL.clsData is treated as Compact: the whole array
            // is written with one parameterized UPDATE, and Pointer is not used. Every failure,
            // including a failed cast to SQLCE.SQLData, is rethrown as TPBinaryOpFailedException
            // with the exception text.
            if (cData.GetType() != typeof(SQL.clsData))
            {
                try
                {
                    clsColumn[] PKCols = GetPKColumnsAndValues(Record);
                    SQLCE.SQLData cD = (SQLCE.SQLData)cData;
                    SqlCeCommand Command;
                    // The WHERE clause comes from the key columns; AssembleSQLWhere skips null
                    // ones, so the record's key values must be set to target a single row.
                    string SQLStr = "UPDATE [" + Record.TableName + "] SET [" + Column.Name + "] = @Param1 " + AssembleSQLWhere(PKCols);
                    using (Command = new SqlCeCommand(SQLStr, cD.pConnection))
                    {
                        Command.Parameters.Add("@Param1", SqlDbType.Image).Value = BinaryObject;
                        Command.ExecuteNonQuery();
                    }
                    return true;
                }
                catch(Exception ex)
                {
                    throw new TPBinaryOpFailedException(ex.ToString(), "");
                }

            }
            else
            {
                // The SQL Server path needs the 16-byte text pointer that AssembleSQLQuery selects
                // through TEXTPTR and that Find or MakeRecord store in PointerAddress; with no
                // pointer it returns false and writes nothing.
                SQL.clsData cD = (SQL.clsData)cData;
                byte[] DataChunk = new byte[0];
                if (Pointer == null)
                {
                    return false;
                }

                //First write zero bytes
                string SQLStr = "WRITETEXT " + Record.TableName + ".[" + Column.Name + "] @Pointer @Bytes";
                SqlCommand cCommand = new SqlCommand(SQLStr, cD.pConnection) ;
                // ADO.NET command timeouts are in seconds.
                cCommand.CommandTimeout = 900000;

                SqlParameter Param = cCommand.Parameters.Add("@Pointer", SqlDbType.Binary, 16);
                Param.Value = Pointer;

                Param = cCommand.Parameters.Add("@Bytes", SqlDbType.Image, ChunkSize);
                Param.Value = DataChunk;
                try
                {
                    cCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw new TPBinaryOpFailedException("Binary write against table " + Record.TableName + " failed", ex, cCommand.CommandText);
                }
                finally
                {
                    cCommand.Dispose();
                }
                
                //And then chunk the damn thing up
                SQLStr = "UPDATETEXT " + Record.TableName + ".[" + Column.Name + "] @Pointer @Offset 0 @Bytes";
                SqlCommand cChunkCommand = new SqlCommand(SQLStr, cD.pConnection) ;
                cChunkCommand.CommandTimeout = 900000;

                Param = cChunkCommand.Parameters.Add("@Pointer", SqlDbType.Binary, 16);
                Param.Value = Pointer;

                Param = cChunkCommand.Parameters.Add("@Bytes", SqlDbType.Image, ChunkSize);

                SqlParameter cParamOffset = cChunkCommand.Parameters.Add("@Offset", SqlDbType.Int);
                cParamOffset.Value = 0;

                int cpos = 0;

                // Example with 25000 bytes: chunks of 10240 at offset 0, 10240 at offset 10240 and
                // 4520 at offset 20480, after which cpos is 25000. An empty array skips the loop
                // and leaves the column empty.
                while (cpos < BinaryObject.Length)
                {
                    if (ChunkSize < BinaryObject.Length - cpos)
                    {
                        DataChunk = new byte[ChunkSize];
                        Array.Copy(BinaryObject, cpos, DataChunk, 0, ChunkSize);
                        cpos += ChunkSize;
                    }
                    else
                    {
                        DataChunk = new byte[BinaryObject.Length - cpos];
                        Array.Copy(BinaryObject, cpos, DataChunk, 0, BinaryObject.Length - cpos);
                        cpos += BinaryObject.Length - cpos;
                    }
                    Param.Value = DataChunk;
                    try
                    {
                        cChunkCommand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        cChunkCommand.Dispose();
                        throw new TPBinaryOpFailedException("Binary write against table " + Record.TableName + " failed", ex, cChunkCommand.CommandText);
                    }
                    // The offset is advanced only after a chunk has been written, so it always
                    // equals the number of bytes already stored.
                    cParamOffset.Value = cpos;
                }
                cChunkCommand.Dispose();
                return true;//SUCCESS
            }
        }

        /// <summary>
        /// Loads a binary object, given a record and a column
        /// </summary>
        /// <param name="Record">Record T</param>
        /// <param name="Column">ref clsColumn</param>
        /// <returns>ref byte[]</returns>
        public bool LoadBinaryObject(T Record, ref clsColumn Column)
        {
            // Delegates to the out overload and copies the bytes into Column.Value only on
            // success; on failure the column keeps its previous value.
            byte[] BinaryObject;
            bool Success = LoadBinaryObject(Record, Column, out BinaryObject);
            if (Success)
            {
                Column.Value = BinaryObject;
            }
            return Success;
        }

        /// <summary>
        /// Loads a binary object, given a record and a column
        /// </summary>
        /// <param name="Record">Record T</param>
        /// <param name="Column">clsColumn</param>
        /// <param name="BinaryObject">out byte[]</param>
        /// <returns>True, if the load was successful</returns>
        public bool LoadBinaryObject(T Record, clsColumn Column, out byte[] BinaryObject)
        {
            // The table name comes from a blank T and the row is chosen by the record's key
            // columns. The read uses a NOLOCK hint, so it does not wait on locked rows.
            string SQLString = "SELECT [" + Column.Name + "] FROM [" + new T().TableName + "] with (nolock)";
            clsColumn[] PKCols = GetPKColumnsAndValues( Record);
            byte[] Bytes = null;

            {
                SQLString += AssembleSQLWhere(PKCols);
                clsResult cRes = cData.GetData(SQLString);
                try
                {
                    // Any exception while reading the first row is reported as false with an empty
                    // array: no rows, a DBNull value that fails the byte[] cast, or a result with
                    // no data set.
                    Bytes = (Byte[])cRes.DataSet.Tables[0].Rows[0][Column.Name];
                }
                catch
                {
                    BinaryObject = new byte[0];
                    return false;
                }
            }
            BinaryObject = Bytes;
            return true;
        }
        #endregion

        #region Save

        /// <summary>
        /// Saves multiple records at once, in batches of 100 records per DB call. 
        /// Existing records are updated, new records are inserted.
        /// </summary>
        private bool SaveBulkAndOverwrite(T[] Records)
        {
            
            // Statements for up to 100 records are joined with line breaks and sent as one batch.
            // Each record gets an UPDATE followed by an INSERT guarded by @@ROWCOUNT, or a plain
            // INSERT when it has nothing to update.
            string SQLStr, SQLInsVals;
            string CurrentRecordSQL = "";;
            string WhereClause = "";
            bool Updated = false;
            clsResult cRes;
            clsColumn[] Cols;
            string[] RecVals;
            int n;

            int nRecords = 0;
            bool Error = false;
            SQLStr = "";
            foreach (T r in Records)
            {
                Updated = false;
                nRecords++;
                // Example with 250 records: the batch is sent when record 101 arrives (records 1
                // to 100) and again at record 201 (101 to 200), and the loop's end sends 201 to
                // 250. A failed batch only sets Error, so later batches still run. An empty array
                // still sends one Execute with empty text.
                if (nRecords > 100)
                {
                    cRes = cData.Execute(SQLStr);
                    if (cRes.Result != enResult.rSuccess)
                    {
                        Error = true;
                    }
                    SQLStr = "";
                    nRecords = 1;
                }
                Cols = GetColumnList(r).ToArray();
                RecVals = AssembleRecord(r);

                CurrentRecordSQL = "UPDATE [" + r.TableName + "] SET ";
                WhereClause =" WHERE ";

                for (n = 0; n < Cols.Length; n++)
                {

                    // Key columns build the WHERE clause. Any other column with a non-null
                    // assembled value counts as an update, but pointer columns are never put in
                    // SET, so a record whose only non-key value is a pointer produces an UPDATE
                    // with an empty SET list.
                    if (Cols[n].KeyNumber == 1)
                    {
                        WhereClause += "[" + Cols[n].Name + "] = '" + RecVals[n].ToString() + "' and ";
                    }
                    else  if(RecVals[n] != null)
                    {
                        Updated = true;
                        if (Cols[n].DataType != enDataType.dtPointer)
                        {
                            CurrentRecordSQL += "[" + Cols[n].Name + "] = '" + RecVals[n].ToString() + "',";
                        }
                    }
                }
                // Cutting the last four characters removes the trailing "and "; this needs at
                // least one KeyNumber 1 column.
                WhereClause = WhereClause.Substring(0,WhereClause.Length - 4);
                CurrentRecordSQL = CurrentRecordSQL.Trim(',');
                CurrentRecordSQL += WhereClause;
                CurrentRecordSQL += " ";
                // Example: "UPDATE [T] SET [Name] = 'x' WHERE [Id] = '5' IF @@ROWCOUNT = 0 BEGIN
                // INSERT INTO [T] ([Id],[Name]) VALUES ('5','x') END", so the insert runs only
                // when no row matched.
                CurrentRecordSQL += "IF @@ROWCOUNT = 0 BEGIN ";


                //Insert
                if(Updated == false)
                {
                    // With nothing to update the UPDATE text is discarded and only the INSERT is
                    // kept; the END below is added only when there is a matching BEGIN.
                    CurrentRecordSQL = "";
                }
                CurrentRecordSQL += "INSERT INTO [" + r.TableName + "] (";
                SQLInsVals = "VALUES (";
                for (n = 0; n < Cols.Length; n++)
                {
                    CurrentRecordSQL += "[" + Cols[n].Name + "],";
                    var Val = Cols[n].ToSQLString();

                    SQLInsVals += "'" + Val + "',";
                }
                CurrentRecordSQL = CurrentRecordSQL.TrimEnd(',') + ") ";
                SQLInsVals = SQLInsVals.TrimEnd(',') + ") ";
                CurrentRecordSQL += SQLInsVals;
                if (Updated)
                {
                    CurrentRecordSQL += "END ";
                }
                SQLStr += CurrentRecordSQL;
                SQLStr += "\r\n";
            }

            cRes = cData.Execute(SQLStr);
            if (cRes.Result != enResult.rSuccess)
            {
                Error = true;
            }
            if (Error)
            {
                // A single exception covers all failed batches. Its SQL text is only the last
                // record's statement, not the batch that failed.
                throw new TPUpdateFailedException("Update/Insert of table " + Records[0].TableName + " failed", CurrentRecordSQL);
            }
            // A held lock is committed only after every batch succeeded, and then the original
            // accessor is restored.
            if (bRecordLocked)
            {
                cData.CommitTransaction();
                cData.Dispose();
                cData = cMainData;
                cMainData = null;
                bRecordLocked = false;
            }

            if (RecordSaved != null)
            {
                foreach (T a in Records)
                {
                    RecordSaved(a);
                }
            }

            return true;
        }

        /// <summary>
        /// Inserts multiple records at once, in batches of 100 records per DB call.
        /// </summary>
        private bool SaveBulkNoOverwrite(T[] Records)
        {
            // Same batching as SaveBulkAndOverwrite, with one INSERT per record and no existence
            // handling.
            string SQLStr, SQLInsVals;
            string CurrentRecordSQL;
            clsResult cRes;
            clsColumn[] Cols;
            int n;
            int nRecords = 0;
            int nAffected = 0;          // rows inserted by all the batches
            bool Error = false;
            SQLStr = "";
            foreach (T r in Records)
            {
                nRecords++;
                if (nRecords > 100)
                {
                    cRes = cData.Execute(SQLStr);
                    if (cRes.Result != enResult.rSuccess)
                    {
                        Error = true;
                    }
                    // Affected counts are summed across batches so the final check can compare
                    // them with the number of records.
                    nAffected += cRes.RecordsAffected;
                    SQLStr = "";
                    nRecords = 1;
                }
                Cols = GetColumnList(r).ToArray();
                string[] RecVals = this.AssembleRecord(r);

                CurrentRecordSQL = "INSERT INTO [" + r.TableName + "] (";
                SQLInsVals = "VALUES (";
                for (n = 0; n < Cols.Length; n++)
                {
                    CurrentRecordSQL += "[" + Cols[n].Name + "],";
                    var Val = Cols[n].ToSQLString();

                    SQLInsVals += "'" + Val + "',";
                }
                CurrentRecordSQL = CurrentRecordSQL.TrimEnd(',') + ") ";
                SQLInsVals = SQLInsVals.TrimEnd(',') + ") ";
                CurrentRecordSQL += SQLInsVals;
                SQLStr += CurrentRecordSQL;
                SQLStr += "\r\n";
            }
            cRes = cData.Execute(SQLStr);
            if (cRes.Result != enResult.rSuccess)
            {
                Error = true;
            }

            if (Error)
            {
                throw new TPUpdateFailedException("Update/Insert of table " + Records[0].TableName + " failed", SQLStr);
            }

            // Success requires the total affected count to equal the record count; otherwise the
            // method returns false with no commit and no events, and rows from batches that
            // already ran are left as the accessor left them.
            if (nAffected + cRes.RecordsAffected == Records.Length)
            {
                if (bRecordLocked)
                {
                    cData.CommitTransaction();
                    cData.Dispose();
                    cData = cMainData;
                    cMainData = null;
                    bRecordLocked = false;
                }

                if (RecordSaved != null)
                {
                    foreach (T a in Records)
                    {
                        RecordSaved(a);
                    }
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Chooses between update-or-insert and insert-only batching; both throw
        /// TPUpdateFailedException when a batch fails.
        /// </summary>
        public bool SaveBulk(T[] Records, bool OverwriteExisting)
        {
            if (OverwriteExisting)
            {
                return SaveBulkAndOverwrite(Records);
            }
            else
            {
                return this.SaveBulkNoOverwrite(Records);
            }
        }

        /// <summary>
        /// Saves the record to the database. If the record exists, it is overwritten. If not, a new record is added.
        /// </summary>
        /// <param name="Record">Object T</param>
        /// <returns>True/False</returns>
        private bool SaveNewOrExisting(T Record)
        {
            // Single-record form of the bulk update-or-insert. SQL values come from ToSQLString
            // directly, and RecVals is used only to decide which columns are non-null.
            string SQLStr, SQLInsVals;
            clsResult cRes;
            clsColumn[] Cols;
            Cols = GetColumnList(Record).ToArray();
            string[] RecVals = AssembleRecord(Record);
            
            SQLStr = "UPDATE [" + Record.TableName + "] SET ";

            string WhereClause = " WHERE ";
            bool DoUpdateCols = false;
            for(int i = 0; i < Cols.Length; i++)
            {
                if (Cols[i].KeyNumber == 1)
                {
                    // Every KeyNumber 1 column goes into the WHERE clause, and the trimming below
                    // needs at least one of them.
                    WhereClause += "[" + Cols[i].Name + "] = '" + Cols[i].ToSQLString() + "' and ";
                }
                else if(RecVals[i] != null)
                {
                    DoUpdateCols = true;
                    if(Cols[i].DataType != enDataType.dtPointer)
                    {
                        SQLStr += "[" + Cols[i].Name + "] = '" + Cols[i].ToSQLString() + "',";
                    }
                }
            }
            
            WhereClause = WhereClause.Substring(0,WhereClause.Length - 4);
            SQLStr = SQLStr.Trim(',');
            SQLStr += WhereClause ;
            SQLStr += " ";
            SQLStr += "IF @@ROWCOUNT = 0 BEGIN ";


                            
            //Insert
            if (!DoUpdateCols)
            {
                SQLStr = "";
            }
            SQLStr += "INSERT INTO [" + Record.TableName + "] (";
            SQLInsVals = "VALUES (";
            for (int n = 0; n < Cols.Length; n++)
            {
                SQLStr += "[" + Cols[n].Name + "],";
                string Val = Cols[n].ToSQLString();

                SQLInsVals += "'" + Val + "',";
            }
            SQLStr = SQLStr.TrimEnd(',') + ") ";
            SQLInsVals = SQLInsVals.TrimEnd(',') + ") ";
            SQLStr += SQLInsVals;
            if (DoUpdateCols)
            {
                SQLStr += "END ";
            }
            cRes = cData.Execute(SQLStr);
            if (cRes.Result != enResult.rSuccess)
            {
                throw new TPUpdateFailedException("Update/Insert of table " + Record.TableName + " failed", SQLStr);
            }

            // Only an affected count of exactly 1 counts as success. That case commits a held
            // lock, restores the original accessor and raises RecordSaved; any other count returns
            // false and leaves a lock held.
            if (cRes.RecordsAffected == 1)
            {
                if (bRecordLocked)
                {
                    cData.CommitTransaction();
                    cData.Dispose();
                    cData = cMainData;
                    cMainData = null;
                    bRecordLocked = false;
                }

                if (RecordSaved != null)
                {
                    RecordSaved(Record);
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// UPDATE only, matched on the KeyNumber 1 columns. Non-null non-pointer columns are set,
        /// and a missing row gives an affected count of 0 and returns false.
        /// </summary>
        private bool SaveExisting(T Record)
        {
            string SQLStr;
            clsResult cRes;
            clsColumn[] Cols = GetColumnList(Record).ToArray();
            string[] RecVals = AssembleRecord(Record);
            SQLStr = "UPDATE [" + Record.TableName + "] SET ";

            string WhereClause = " WHERE ";
            for(int i = 0; i < Cols.Length; i++)
            {
                if (Cols[i].KeyNumber == 1)
                {
                    WhereClause += "[" + Cols[i].Name + "] = '" + Cols[i].ToSQLString() + "' and ";
                }
                else if(RecVals[i] != null)
                {
                    if (Cols[i].DataType != enDataType.dtPointer)
                    {
                        SQLStr += "[" + Cols[i].Name + "] = '" + Cols[i].ToSQLString() + "',";
                    }
                }
            }
            WhereClause = WhereClause.Substring(0,WhereClause.Length - 4);
            SQLStr = SQLStr.Trim(',');
            SQLStr += WhereClause ;

            cRes = cData.Execute(SQLStr);
            if (cRes.Result != enResult.rSuccess)
            {
                throw new TPUpdateFailedException("Update of table " + Record.TableName + " failed", SQLStr);
            }

            // As in SaveNewOrExisting, exactly one affected row commits a held lock and raises
            // RecordSaved.
            if (cRes.RecordsAffected == 1)
            {
                if (bRecordLocked)
                {
                    cData.CommitTransaction();
                    cData.Dispose();
                    cData = cMainData;
                    cMainData = null;
                    bRecordLocked = false;
                }

                if (RecordSaved != null)
                {
                    RecordSaved(Record);
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Plain INSERT of every column; on Compact, image columns are left out so they take the
        /// NULL the table allows. A held lock is not committed here.
        /// </summary>
        private bool SaveNew(T Record)
        {
            string SQLStr, SQLValStr;
            clsResult cRes;

            clsColumn[] Cols = GetColumnList_ExcludingImagesForCE(Record).ToArray();
            SQLStr = "INSERT INTO [" + Record.TableName + "] (";
            SQLValStr = "VALUES (";

            for (int i = 0; i < Cols.Length; i++)
            {
                    string Val = "" ;

                    SQLStr += "[" + Cols[i].Name + "],";
                    Val = Cols[i].ToSQLString();

                    // Every value is single-quoted regardless of type.
                    SQLValStr += "'" + Val + "',";
                
            }

            SQLStr = SQLStr.TrimEnd(',') + ") ";
            SQLValStr = SQLValStr.TrimEnd(',') + ") ";
            SQLStr += SQLValStr;
            cRes = cData.Execute(SQLStr);
            if (cRes.Result != enResult.rSuccess)
            {
                throw new TPInsertFailedException("Insert into table " + Record.TableName + " failed", SQLStr);
            }

            // A non-success result throws TPInsertFailedException. A successful execution reports
            // success only when exactly one row was inserted.
            if (cRes.RecordsAffected == 1)
            {

                if (RecordSaved != null)
                {
                    RecordSaved(Record);
                }

                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion


        /// <summary>
        /// Deletes a record from the database
        /// </summary>
        /// <param name="Record">Object T</param>
        /// <returns>True if delete successful</returns>
        public bool DeleteByPopulatedCols(T Record)
        {
            // Unlike Delete, this matches on every populated column, so it can remove any number
            // of rows. It returns true for any successful execution, including zero rows, and
            // raises no RecordDeleted event.
            clsColumn[] Cols;
            try
            {
                Cols = GetPopulatedColumns(Record);
            }
            catch(Exception ex)
            {
                throw new Exception("Error in GetPopulatedColumns", ex);
            }

            // An empty filter would produce a DELETE with no WHERE clause, so a record with no
            // populated columns is rejected before any SQL is built.
            if (Cols.Length == 0)
            {
                throw new Exception("clsTableProcessor.DeleteByPopulatedCols: No populated columns");
            }
            string SQLStr = "DELETE FROM [" + Record.TableName + "] ";
            SQLStr += AssembleSQLWhere(Cols);


            clsResult cRes = cData.Execute(SQLStr);
            if (cRes.Result != enResult.rSuccess)
            {
                throw new Exception("SQL DELETE statement failed");
            }

            return true;
        }


        /// <summary>
        /// Deletes a record from the database
        /// </summary>
        /// <param name="Record">Object T</param>
        /// <returns>True if delete successful</returns>
        public bool Delete(T Record)
        {
            // Matches on all KeyNumber 1 columns, whatever their values. Example: keys Id=5 and
            // Code=A give "DELETE FROM [T] WHERE [Id] = '5' AND [Code] = 'A' ".
            string SQLStr;

            clsColumn[] PKCols = GetPKColumnsAndValues(Record);

            SQLStr = "DELETE FROM [" + Record.TableName + "] WHERE ";

            for (int i = 0; i < PKCols.Length; i++)
            {

                SQLStr += "[" + PKCols[i].Name + "] = '" + PKCols[i].ToSQLString() + "' ";

                if (i < PKCols.Length - 1)
                {
                    SQLStr += "AND ";
                }

            }

            clsResult cRes = cData.Execute(SQLStr);

            if (cRes.Result != enResult.rSuccess)
            {
                throw new Exception("SQL Statement failed");
            }

            // One row removed raises RecordDeleted and returns true; zero rows returns false.
            if (cRes.RecordsAffected == 1)
            {

                if (RecordDeleted != null)
                {
                    RecordDeleted(Record);
                }

                return true;
            }
            else
            {
                if (cRes.RecordsAffected == 0)
                {
                    return false;
                }
                else
                {
                    // The exception is raised after the statement has already run, reporting the
                    // count and the SQL text.
                    throw new Exception("Too many records (" + cRes.RecordsAffected.ToString() + ") affected by delete operation: " + SQLStr);
                }
            }
        }


        /// <summary>
        /// Releases the transaction lock on this TP's data object
        /// Throws no errors
        /// </summary>
        public void ReleaseLock()
        {
            // Does nothing unless a lock from FindAndLockRecord is held and the original accessor
            // was saved.
            if (!bRecordLocked)
            {
                return;
            }
            if (cMainData == null)
            {
                return;
            }

            // Rolls back, so any writes made through the locked accessor without a commit are
            // undone. It then disposes that accessor and puts the original back.
            cData.RollbackTransaction();
            cData.Dispose();
            cData = cMainData;
            cMainData = null;
            bRecordLocked = false;
        }


        /// <summary>
        /// Finds an existing record (by primary key) in the database and locks it for writing
        /// </summary>
        /// <param name="Record">Object T</param>
        /// <returns>Object T that represents the incomming Record. If no record exsits, that still may be created based on Overwrite value during save operations.</returns>
        public T FindAndLockRecord(T Record)
        {
            // Opens a second accessor, begins a transaction on it and reads the record with an
            // XLOCK hint, so the row stays exclusively locked until a save commits or ReleaseLock
            // rolls back.
            IDataAccessor cDataNew;
            clsColumn[] PKCols = GetPKColumnsAndValues(Record);

            clsResult cLocalRes;
            cDataNew = cData.GetNewInstanceOfMe(out cLocalRes);
            if (cLocalRes.Result != enResult.rSuccess)
            {
                return default(T);
            }
            // LOCK_TIMEOUT is in milliseconds, so waiting on a row locked elsewhere fails after
            // one second and reaches the catch block below. The result of this statement is not
            // checked.
            cDataNew.Execute("SET LOCK_TIMEOUT 1000");
            cLocalRes = cDataNew.BeginTransaction();
            if (cLocalRes.Result != enResult.rSuccess)
            {
                cDataNew.Dispose();
                return default(T);
            }

            // The swap happens before the Find call so that Find runs inside the new transaction.
            cMainData = cData;
            cData = cDataNew;

            T[] Records;

            try
            {
               // Every failure path below undoes the swap, rolls back and returns default(T)
               // without setting bRecordLocked.
               Records = Find(PKCols, true,"");
            }
            catch(Exception)
            {
                // Something bad happened with a lock timeout
                // so rollback and get out.
                cDataNew.RollbackTransaction();
                cDataNew.Dispose();
                cData = cMainData;
                cMainData = null;
                return default(T);
            }

            if (Records == null)
            {
                cDataNew.RollbackTransaction();
                cDataNew.Dispose();
                cData = cMainData;
                cMainData = null;
                return default(T);
            }
            if (Records.Length == 0)
            {
                cDataNew.RollbackTransaction();
                cDataNew.Dispose();
                cData = cMainData;
                cMainData = null;
                return default(T);
            }

            // Only the first matching row is returned, although every row the query matched is
            // locked.
            bRecordLocked = true; 


            return (Records[0]);
        }


        /// <summary>
        /// Finds an existing record (by primary key) in the database
        /// </summary>
        /// <param name="Record">Object T</param>
        /// <returns>Object T that represents the incomming Record. If no record exsits, that still may be created based on Overwrite value during save operations.</returns>
        public T FindByPK(T Record)
        {

            // Matches on the KeyNumber 1 columns only, without a lock hint beyond the NOLOCK that
            // Find adds, and returns the first match or default(T).
            clsColumn[] PKCols = GetPKColumnsAndValues(Record);

            T[] Records = Find(PKCols);

            if (Records == null)
            {
                return default(T);
            }
            if (Records.Length == 0)
            {
                return default(T);
            }
            return (Records[0]);
        }
        /// <summary>
        /// Returns the next sequence number for a column: the highest value among the records
        /// matching the populated columns of the record, plus one
        /// </summary>
        /// <param name="Record">Object T</param>
        /// <param name="Column">Sequence column</param>
        /// <returns>Next sequence number, 1 if there are no values yet</returns>
        public long GetNextSequenceNumber(T Record, clsColumnInt64 Column)
        {
            // Filters on every populated column of the record. If the sequence column itself is
            // populated on that record, it becomes part of the filter too.
            clsColumn[] Cols;
            string Where = "";
            string SQLStr = "";
            try
            {
                Cols = GetPopulatedColumns(Record);
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error in GetPopulatedColumns: " + ex.Message, ex);
            }

            if (Cols.Length > 0)
            {
                Where = AssembleSQLWhere(Cols);
            }
            // Example: with OrderId=7 populated, "SELECT MAX([LineNo]) FROM [T] WHERE [OrderId] =
            // '7'". A maximum of 3 returns 4, and no matching rows gives NULL and returns 1.
            SQLStr = "SELECT MAX([" + Column.Name + "]) FROM [" + Record.TableName + "] " + Where;
            clsResult cRes = cData.GetData(SQLStr);
            if (cRes.Result != enResult.rSuccess)
            {
                
                    throw new ApplicationException("Select statement failed: " + cRes.ErrorMessage);
 
            }
            if (cRes.RecordRetrieved)
            {
                if (cRes.DataSet.Tables[0].Rows[0][0] == DBNull.Value)
                {
                    return 1;
                }
                return Convert.ToInt64(cRes.DataSet.Tables[0].Rows[0][0]) + 1;
            }
            else
            {
                return 1;
            }

        }


        /// <summary>
        /// Finds the records in the database that match the populated columns of the record
        /// </summary>
        /// <param name="Record">Object T</param>
        /// <param name="AddSQL">SQL appended to the query</param>
        /// <returns>Found records, null if none were found</returns>
        public T[] FindByPopulatedCols(T Record, string AddSQL)
        {
            // Populated columns become the WHERE clause (none means the whole table), and AddSQL
            // is appended after it, for example an ORDER BY.
            clsColumn[] Cols;
            T[] Records;
            try
            {
                Cols = GetPopulatedColumns(Record);
            }
            catch(Exception ex)
            {
                throw new ApplicationException("Error in GetPopulatedColumns: " + ex.Message, ex);
            }
            try
            {
                Records = Find(Cols, AddSQL);
            }
            catch(Exception ex)
            {
                throw new TableProcessorException("Error in Find", ex,"");
            }
            // Unlike Find, which returns an empty array, this returns null when nothing matched.
            if (Records == null)
            {
                return null;
            }
            if (Records.Length == 0)
            {
                return null;
            }
            return (Records);
        }

        /// <summary>
        /// Same as the two-argument overload with no extra SQL.
        /// </summary>
        public T[] FindByPopulatedCols(T Record)
        {
            return FindByPopulatedCols(Record, "");
        }

        /// <summary>
        /// Selects only ReturnColumns, filtered by the non-null WhereColumns, under NOLOCK. A
        /// non-success result gives null instead of an exception.
        /// </summary>
        public DataSet GetColValues(clsColumn[] WhereColumns, clsColumn[] ReturnColumns, string AddSQL)
        {
            string SQLStr;

            SQLStr = AssembleSQLQuery(WhereColumns, ReturnColumns, false, AddSQL);

            clsResult cRes = cData.GetData(SQLStr);
            if (cRes.Result != enResult.rSuccess)
            {
                return null;
            }
            return cRes.DataSet;
        }

        /// <summary>
        /// Null columns, pointer columns and dtPointerData columns are skipped, and each remaining
        /// column becomes a quoted equality joined by AND.
        /// </summary>
        private string AssembleSQLWhere(clsColumn[] WhereColumns)
        {
            if (WhereColumns.Length == 0)
            {
                return "";
            }

            string WhereStr = "WHERE ";
            for (int i = 0; i < WhereColumns.Length; i++)
            {
                if (!WhereColumns[i].IsNull &&
                    WhereColumns[i].DataType != enDataType.dtPointer &&
                    WhereColumns[i].DataType != enDataType.dtPointerData)
                {
                    WhereStr += "[" + WhereColumns[i].Name + "] = '" + WhereColumns[i].ToSQLString() + "' AND ";
                }
            }

            // Example: Id=5, Name null, Code=A gives "WHERE [Id] = '5' AND [Code] = 'A' " after
            // the trailing "AND " is cut.
            if (WhereStr.Substring(WhereStr.Length - 4, 4) == "AND ")
            {
                WhereStr = WhereStr.Substring(0, WhereStr.Length - 4);
            }
            return WhereStr;
        }

        /// <summary>
        /// Case-insensitive match against TableInfo's columns. It returns those shared column
        /// objects, so setting Value on the result changes TableInfo, and it returns null when no
        /// name matches.
        /// </summary>
        public clsColumn GetColumnByName(string sColumnName)
        {
            clsColumn[] Cols = GetColumnList(TableInfo).ToArray();
            for (int i = 0; i < Cols.Length; i++)
            {
                if (Cols[i].Name.ToUpper() == sColumnName.ToUpper())
                {
                    return Cols[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Counts every row in the table. A failure throws TableProcessorException with the result
        /// code, message and details joined together.
        /// </summary>
        public int GetRowCount()
        {
            T tTableInfo = new T();
            string Query;
            clsResult cRes;

                    Query = "SELECT COUNT(*) as NUMROWS FROM [" + tTableInfo.TableName + "]";
                    cRes = cData.GetData(Query);
                    if (cRes.Result != enResult.rSuccess)
                {
                    throw new TableProcessorException(cRes.Result + ": " + cRes.ErrorMessage + ": " + cRes.ErrorDetails, Query);
                }
            return Convert.ToInt32(cRes.DataSet.Tables[0].Rows[0][0]);
        }

        /// <summary>
        /// Counts rows matching the populated columns. A record with nothing populated throws
        /// instead of counting the whole table.
        /// </summary>
        public int GetRowCountByPopulatedColumns(T Record)
        {
            T tTableInfo = new T();
            string Where = "";
            string Query;
            clsResult cRes;
            clsColumn[] PopCols = GetPopulatedColumns(Record);
           
            if (PopCols == null)
            {
                throw new TableProcessorException("GetRowCountByPopulatedColumns: No Columns Populated");
            }
            if (PopCols.Length == 0)
            {
                throw new TableProcessorException("GetRowCountByPopulatedColumns: No Columns Populated");
            }
            Where = AssembleSQLWhere(PopCols);

            Query = "SELECT COUNT(*) as NUMROWS FROM [" + tTableInfo.TableName + "] " + Where;
            cRes = cData.GetData(Query);
            if (cRes.Result != enResult.rSuccess)
            {
                throw new TableProcessorException(cRes.Result + ": " + cRes.ErrorMessage + ": " + cRes.ErrorDetails, Query);
            }
            return Convert.ToInt32(cRes.DataSet.Tables[0].Rows[0][0]);
        }

        /// <summary>
        /// Builds "SELECT cols FROM [table] WITH (hint) WHERE ... AddSQL". The table name comes
        /// from a local blank record that hides the field of the same name.
        /// </summary>
        private string AssembleSQLQuery(clsColumn[] WhereColumns, clsColumn[] SelectColumns, bool bLock, string AddSQL)
        {
            string SQLStr;

            T TableInfo = new T(); //just used for the table name

            SQLStr = "SELECT ";

            for (int i = 0; i < SelectColumns.Length; i++)
            {
                // Pointer columns are read as TEXTPTR aliased to the column's own name, so the row
                // carries the text pointer that SaveBinaryObject needs instead of the image data.
                if (SelectColumns[i].DataType == enDataType.dtPointer)
                {
                    SQLStr += "TEXTPTR([" + SelectColumns[i].Name + "]) as [" + SelectColumns[i].Name + "],";
                }
                else
                {
                    SQLStr += "[" + SelectColumns[i].Name + "],";
                }
            }

            SQLStr = SQLStr.TrimEnd(',') + " FROM [" + TableInfo.TableName + "] ";

            // XLOCK is used only by FindAndLockRecord, inside its transaction; every other caller
            // reads with NOLOCK.
            if (bLock)
            {
                SQLStr += "WITH (XLOCK) ";
            }
            else
            {
                SQLStr += "WITH (NOLOCK) ";
            }
            SQLStr += AssembleSQLWhere(WhereColumns);
            // AddSQL must not be null, since its Length is read.
            if (AddSQL.Length != 0)
            {
                SQLStr += " " + AddSQL;
            }
            return SQLStr;
        }

        /// <summary>
        /// Finds records by searching through the columns that are passed in. Records returned are full records.
        /// </summary>
        /// <param name="Columns">clsColumn[]</param>
        /// <returns>T[]</returns>
        public T[] Find(clsColumn[] Columns)
        {
            // Searches with the given columns' non-null values and no extra SQL.
            return Find(Columns, "");
        }
        /// <summary>
        /// Finds records by searching through the columns that are passed in. Records returned are full records.
        /// </summary>
        /// <param name="Columns">clsColumn[]</param>
        /// <returns>T[]</returns>
        public T[] Find(clsColumn[] Columns, string AddSQL)
        {
            // Unlocked form of the three-argument Find.
            return Find(Columns, false, AddSQL);
        }

        /// <summary>
        /// Returns a generic list of records built from the rows of a table
        /// </summary>
        /// <param name="dt">System.Data.DataTable</param>
        /// <returns>List</returns>
        public List<T> MakeRecordList(DataTable dt)
        {
            // Builds one record per row by matching column names. Columns missing from the table
            // stay as a blank T created them, and an empty table gives an empty list.
            List<T> RecList = new List<T>();
            T rRec;
            List<clsColumn> Cols;

            foreach (DataRow dr in  dt.Rows)
            {
                rRec = new T();
                Cols = GetColumnList(rRec);

                for (int n = 0; n < Cols.Count; n++)
                {
                    if (dr.Table.Columns.Contains(Cols[n].Name))
                    {
                        if (Cols[n].DataType == enDataType.dtPointer)
                        {
                            if (dr[Cols[n].Name] != DBNull.Value)
                            {
                                // A pointer cell must hold byte[], as a TEXTPTR selection does;
                                // DBNull leaves PointerAddress unset.
                                Cols[n].PointerAddress = (byte[])dr[Cols[n].Name];
                            }
                        }
                        else
                        {
                            // Non-pointer cells are passed as is, DBNull included.
                            Cols[n].Value = dr[Cols[n].Name];
                        }
                    }
                }
                RecList.Add(rRec);
            }
            return RecList;
        }

        /// <summary>
        /// Same name-based mapping as MakeRecordList for a single row.
        /// </summary>
        public T MakeRecord(DataRow dr)
        {
            T Rec = new T();
            List<clsColumn> Cols = GetColumnList(Rec);

            for (int n = 0; n < Cols.Count; n++)
            {
                if (dr.Table.Columns.Contains(Cols[n].Name))
                {
                    if (Cols[n].DataType == enDataType.dtPointer)
                    {
                        if (dr[Cols[n].Name] != DBNull.Value)
                        {
                            Cols[n].PointerAddress = (byte[])dr[Cols[n].Name];
                        }
                    }
                    else
                    {
                        Cols[n].Value = dr[Cols[n].Name];
                    }
                }
            }
            return Rec;
        }

        /// <summary>
        /// Finds records by populated columns, returning the rows numbered iStart to iEnd in primary key order
        /// </summary>
        public T[] FindByPopulatedCols_Range(T Record, int iStart, int iEnd)
        {
            // Returns rows iStart through iEnd of the filtered set, numbered from 1 in primary key
            // order; BETWEEN is inclusive, so iStart 11 and iEnd 20 gives at most 10 records.
            string strQuery;
            String strInnerQuery;
            clsColumn[] WhereColumns, colValues;
            List<T> RecList = new List<T>();
            clsResult Result;
            colValues = GetColumnList(TableInfo).ToArray();

            WhereColumns = GetPopulatedColumns(Record);
            strQuery = "SELECT ";
            string strOuterColumns = "";    // the outer select reads the inner one's columns by name

            for (int i = 0; i < colValues.Length; i++)
            {
                if (colValues[i].DataType == enDataType.dtPointer)
                {
                    strQuery += "TEXTPTR([" + colValues[i].Name + "]) as [" + colValues[i].Name + "],";
                }
                else
                {
                    strQuery += "[" + colValues[i].Name + "],";
                }
                // The outer select lists plain names because the inner select has already aliased
                // TEXTPTR columns, and this keeps the rownumber column out of the result.
                strOuterColumns += "[" + colValues[i].Name + "],";
            }



            // The inner query appends ROW_NUMBER after the trailing comma of the column list,
            // ordered by the key column names from GetPKColumnNamesInSQLFormat.
            strInnerQuery = strQuery + " ROW_NUMBER() over (order by " + GetPKColumnNamesInSQLFormat() + ") as rownumber from [" + Record.TableName + "] " + AssembleSQLWhere(WhereColumns);

            strQuery = "SELECT " + strOuterColumns.TrimEnd(',') + " FROM (" + strInnerQuery + ") a where rownumber between " + iStart.ToString() + " and " + iEnd.ToString();




            Result = cData.GetData(strQuery);
            if (Result.Result == enResult.rStatementError)
            {
                throw new TableProcessorException("SQL Statement failed: " + Result.ErrorMessage, strQuery);
            }
            if (Result.Result == enResult.rExceptionRaised)
            {
                throw new TableProcessorException(Result.ErrorMessage, strQuery);
            }

            if (Result.DataSet.Tables[0].Rows.Count == 0)
            {
                return RecList.ToArray();
            }
            else if (Result.Result == enResult.rExceptionRaised)
            {
                return null;
            }
            T rRec;
            List<clsColumn> RecCols;
            foreach (DataRow drValues in Result.DataSet.Tables[0].Rows)
            {


                rRec = new T();

                RecCols = GetColumnList(rRec);
                // Result cells map to columns by position; colValues and RecCols both come from
                // GetColumnList on T, so index i names the same column in both.
                for (int i = 0; i < drValues.ItemArray.Length; i++)
                {
                    
                if (colValues[i].DataType == enDataType.dtPointer)
                {
                    if (drValues.ItemArray[i] != DBNull.Value)
                    {

                        RecCols[i].PointerAddress = (byte[])drValues.ItemArray[i];
                    }

                }
                else
                {
                    RecCols[i].Value = drValues.ItemArray[i];
                }
                }
                RecList.Add(rRec);
            }




            return RecList.ToArray();

        }



        /// <summary>
        /// Finds records by searching through the columns that are passed in. Records returned are full records.
        /// </summary>
        /// <param name="Columns">Search columns</param>
        /// <returns>Found records</returns>
        public T[] Find(clsColumn[] Columns, bool bLock, string AddSQL)
        {
            // Selects every column (on Compact, all but image columns), filters by the non-null
            // search columns and appends AddSQL, then maps each row positionally into a fresh
            // record.
            T TableInfo = new T();
            string SQLStr;
            List<T> RecList = new List<T>();
            clsColumn[] colValues = GetColumnList_ExcludingImagesForCE(TableInfo).ToArray();

            SQLStr = AssembleSQLQuery(Columns, colValues, bLock, AddSQL);
            
            clsResult Result = cData.GetData(SQLStr);
            // Statement errors and raised exceptions both throw TableProcessorException with the
            // SQL text; an empty result returns an empty array, not null.
            if (Result.Result == enResult.rStatementError)
            {
                throw new TableProcessorException("SQL Statement failed: " + Result.ErrorMessage, SQLStr);
            }
            if (Result.Result == enResult.rExceptionRaised)
            {
                throw new TableProcessorException(Result.ErrorMessage, SQLStr);
            }  

            if (Result.DataSet.Tables[0].Rows.Count == 0)
            {
                return RecList.ToArray();
            }
            else if (Result.Result == enResult.rExceptionRaised)
            {
                return null;
            }
            foreach( DataRow drValues in Result.DataSet.Tables[0].Rows)
            {


                T rRec = new T();
                // The record's columns come from the same filtered walk as the query, so on
                // Compact the dropped image columns do not shift the positions.
                List<clsColumn> RecCols = GetColumnList_ExcludingImagesForCE(rRec);
                for (int i = 0; i < drValues.ItemArray.Length; i++)
                {


                    if (colValues[i].DataType == enDataType.dtPointer)
                    {
                        if (drValues.ItemArray[i] != DBNull.Value)
                        {
                            
                            RecCols[i].PointerAddress = (byte[])drValues.ItemArray[i];
                        }

                    }
                    else
                    {
                        RecCols[i].Value = drValues.ItemArray[i];
                    }
                }
                RecList.Add(rRec);
            }
            return RecList.ToArray();
        }

        #endregion

        #region Table Methods

        /// <summary>
        /// Compact is queried through INFORMATION_SCHEMA.TABLES and any other accessor through
        /// sysobjects, where xtype 'U' marks user tables. A failed query throws
        /// ApplicationException instead of returning false.
        /// </summary>
        public bool TableExists()
        {
            clsResult Res;
            string SQLStr = "";
            if (cData.GetType() == typeof(SQLCE.SQLData))
            {
                SQLStr = "SELECT TABLE_NAME as [Name] FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = '" + TableInfo.TableName + "'";
            }
            else
            {
                SQLStr = "select [Name] from sysobjects where xtype = 'U' and [name] = '" + TableInfo.TableName + "' ";
            }
            Res = cData.GetData(SQLStr);
            


            if (Res.Result == enResult.rSuccess)
            {
                if (!Res.RecordRetrieved)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                throw new ApplicationException("clsTableProcessor.TableExists: Error in SQL Statement: " + Res.ErrorMessage);
            }
        }

        /// <summary>
        /// Drops this table, will delete all data.
        /// </summary>
        public bool DropTable()
        {
            // A missing table counts as success; false means the DROP itself failed.
            if (TableExists())
            {
                string SQLStr = "DROP TABLE [" + TableInfo.TableName + "] ";
                clsResult cRes = cData.Execute(SQLStr);
                if (cRes.Result == enResult.rSuccess)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Returns true without comparing columns when the table already exists, and throws
        /// ApplicationException if the CREATE batch fails.
        /// </summary>
        public bool CreateTable()
        {
            string SQLStr;
            string ColumnType ;
            string OtherKeys ;
            T TableInfo = new T();
            clsColumn[] Cols;
            clsResult cRes;

            Cols = GetColumnList(TableInfo).ToArray();

            if (TableExists())
            {
                return true;
            }
            SQLStr = "CREATE TABLE [" + TableInfo.TableName + "] (";
            OtherKeys = "";

            for (int i = 0; i < Cols.Length; i++)
            {
                ColumnType = "";
                SQLStr += "[" + Cols[i].Name + "] ";

                // Every column is NOT NULL except image columns. A string column with Length 0
                // becomes nvarchar(max), and any other length becomes nvarchar of that size.
                switch (Cols[i].DataType)
                {
                    case enDataType.dtBoolean:
                        ColumnType += "[bit] NOT NULL";
                        break;
                    case enDataType.dtByte:
                        ColumnType += "[smallint] NOT NULL";
                        break;
                    case enDataType.dtDate:
                        ColumnType += "[datetime] NOT NULL";
                        break;
                    case enDataType.dtTime:
                        ColumnType += "[datetime] NOT NULL";
                        break;
                    case enDataType.dtInt32:
                        ColumnType += "[int] NOT NULL";
                        break;
                    case enDataType.dtInt64:
                        ColumnType += "[bigint] NOT NULL";
                        break;
                    case enDataType.dtMoney:
                        ColumnType += "[numeric] (19,5) NOT NULL";
                        break;
                    case enDataType.dtPointer:
                        ColumnType += "[image] NULL";
                        break;
                    case enDataType.dtString:
                        if (Cols[i].Length == 0)
                        {
                            ColumnType += "[nvarchar] (max) " +  "NOT NULL";
                        }
                        else
                        {
                            ColumnType += "[nvarchar] (" + Cols[i].Length.ToString() + ") NOT NULL";
                        }
                        break;
                }

                SQLStr += ColumnType + ",";
            }
            // Key numbers 1 through 10 are read: 1 becomes the primary key (clustered on SQL
            // Server) and each of 2 to 10 becomes one unique index over all columns sharing that
            // number. Key numbers outside 1 to 10 are ignored.
            for (int j = 1; j < 11; j++)
            {
                List<clsColumn> cPKs = new List<clsColumn>();

                for (int n = 0; n < Cols.Length; n++)
                {
                    if (Cols[n].KeyNumber == j)
                    {
                        cPKs.Add(Cols[n]);
                    }
                }
                if (cPKs.Count >= 1)
                {

                    if (j == 1)
                    {
                        if (cData.GetType() == typeof(SQL.clsData))
                        {
                            SQLStr += "CONSTRAINT [PK_" + TableInfo.TableName + "] PRIMARY KEY CLUSTERED (";
                        }
                        else
                        {
                            SQLStr += "CONSTRAINT [PK_" + TableInfo.TableName + "] PRIMARY KEY (";
                        }
                        foreach (clsColumn k in cPKs)
                        {
                            SQLStr += "[" + k.Name + "],";
                        }
                        SQLStr = SQLStr.TrimEnd(',') + "),";
                    }
                    else
                    {
                        // Example: table Orders with Id as key 1 and Code as key 2 produces "...
                        // CONSTRAINT [PK_Orders] PRIMARY KEY CLUSTERED ([Id])) CREATE UNIQUE INDEX
                        // [IX_Orders2] ON [Orders] ([Code]) ", sent as one batch.
                        OtherKeys += "CREATE UNIQUE INDEX [IX_" + TableInfo.TableName + j.ToString() + "] ";
                        OtherKeys += "ON [" + TableInfo.TableName + "] (";
                        foreach (clsColumn m in cPKs)
                        {
                            OtherKeys += "[" + m.Name + "],";
                        }
                        OtherKeys = OtherKeys.TrimEnd(',') + ") ";
                    }
                }
            }

            SQLStr = SQLStr.TrimEnd(',') + ") ";
            SQLStr += OtherKeys;

            cRes = cData.Execute(SQLStr);
            if (cRes.Result != enResult.rSuccess)
            {
                throw new ApplicationException("Unable to create table " + TableInfo.TableName + ": SQL Statement execution error: " + cRes.ErrorMessage);
            }

            return true;
        }


        /// <summary>
        /// Returns a list of records from a Table Processor pointed to this table. This is a distinct 
        /// list based on columns that are keys, or have the ListColumn property set to true.
        /// </summary>
        public T[] GetList()
        {
            // Unordered form of GetList.
            return GetList("");
        }

        /// <summary>
        /// Returns a list of records from a Table Processor pointed to this table. This is a distinct 
        /// list based on columns that are keys, or have the ListColumn property set to true.
        /// </summary>

        public T[] GetList(string sOrderBy)
        {
            // Selects the columns flagged ListColumn plus the KeyNumber 1 columns under NOLOCK.
            // sOrderBy is appended verbatim, so it must include the ORDER BY keywords itself.
            string SQLString = "";
            T tRecord = new T();
            clsColumn[] cCols;
            List<T> RecList = new List<T>();
            int n;
            clsResult cRes;

            cCols = GetColumnList(tRecord).ToArray();
            SQLString = "SELECT ";
            
            for (n = 0; n < cCols.Length; n++)
            {
                if ((cCols[n].ListColumn)||(cCols[n].KeyNumber == 1))
                {
                    SQLString += "[" + cCols[n].Name + "],";
                }
            }
            SQLString = SQLString.TrimEnd(',');
            SQLString += " FROM [" + tRecord.TableName + "] WITH (NOLOCK)";
            SQLString = SQLString + " " + sOrderBy;
            cRes = cData.GetData(SQLString);

            if(cRes.Result == enResult.rStatementError)
            {
                throw new TableProcessorException("SQL Statement error: " + cRes.ErrorMessage, SQLString);
            }
            try
            {
                // The throw inside this try is caught just below and wrapped again, so a
                // non-success result reaches the caller as a TableProcessorException whose inner
                // exception carries the SQL text.
                if (cRes.Result != enResult.rSuccess)
                {
                    throw new TableProcessorException("SQL Statement error: " + cRes.ErrorMessage, SQLString);
                }
            }
            catch (Exception ex)
            {
                throw new TableProcessorException(ex.Message, ex, "");
            }
            foreach (DataRow dr in cRes.DataSet.Tables[0].Rows)
            {
                T rRec = new T();

                List<object> ColVals = new List<object>();

                // nRetCol advances only for selected columns, pairing each with its cell in the
                // returned row while unselected columns are filled in between.
                int nRetCol = 0;
                for (int i = 0; i < cCols.Length; i++)
                {
                    if ((cCols[i].ListColumn) || (cCols[i].KeyNumber == 1))
                    {
                        if (dr.IsNull(dr.Table.Columns[nRetCol]))
                        {
                            ColVals.Add(null);
                        }
                        else
                        {
                            // Selected cells arrive as trimmed text, for example " abc " becomes
                            // "abc", and DBNull becomes null.
                            ColVals.Add(dr[nRetCol].ToString().Trim());
                        }
                        nRetCol++;
                    }
                    else
                    {
                        // Unselected columns receive type-based placeholders, such as 0 for
                        // numbers, "1900-01-01" for dates and an empty string for strings and
                        // pointers, so PopulateRecord sees exactly one value per column.
                        switch (cCols[i].DataType)
                        {
                            case enDataType.dtBoolean:
                                ColVals.Add(0);
                                break;
                            case enDataType.dtByte:
                                ColVals.Add(0);
                                break;
                            case enDataType.dtDate:
                                ColVals.Add("1900-01-01");
                                break;
                            case enDataType.dtInt32:
                                ColVals.Add(0);
                                break;
                            case enDataType.dtInt64:
                                ColVals.Add(0);
                                break;
                            case enDataType.dtMoney:
                                ColVals.Add(0);
                                break;
                            case enDataType.dtPointer:
                                ColVals.Add(String.Empty);
                                break;
                            case enDataType.dtString:
                                ColVals.Add(String.Empty);
                                break;
                            case enDataType.dtTime:
                                ColVals.Add("00:00:00.000");
                                break;
                        }
                    }
                }
                // The array now matches GetColumnList order one-to-one, as PopulateRecord
                // requires.
                PopulateRecord(ref rRec, ColVals.ToArray());
                RecList.Add(rRec);
            }
         
         return RecList.ToArray();
        }

        #endregion

        #endregion




        #endregion

    }
}
