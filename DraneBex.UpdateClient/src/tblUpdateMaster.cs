/*
 * Describes the SY_Update_MSTR record for one update: its number, description, date, length,
 * binary file, mode and server compatibility ID. A static helper finds the next free Index by
 * reading the highest existing one.
 */
using System;
using Selbenix.Data.TableProcessor;
using Selbenix.Data;
using Selbenix.Data.SQL;

namespace DraneBex.UpdateClient
{
    public class tblUpdateMaster : iTableRecord
    {
        public string TableName { get { return "SY_Update_MSTR"; } }
       
        public clsColumnInt64 Index = new clsColumnInt64("Index", 1, true);
        public clsColumnInt64 UpdateNumber = new clsColumnInt64("Update Number");       
        public clsColumnString Description = new clsColumnString("Description", 100);
        public clsColumnDate Date = new clsColumnDate("Date");
        public clsColumnInt64 Length = new clsColumnInt64("Length");
        public clsColumnBinary UpdateFile = new clsColumnBinary("Update File");
        public clsColumnByte Mode = new clsColumnByte("Mode");
        public clsColumnInt32 ServerCompatibilityID = new clsColumnInt32("ServerCompatibilityID");

        /// <summary>
        /// Returns -1 if the query fails, 0 if the table has no rows, and otherwise the highest
        /// Index plus one. For example, a highest Index of 41 gives 42.
        /// </summary>
        public static long GetNextIndexNumber(IDataAccessor cData)
        {
            string strSQL = "";

            // This instance is used only for its column and table names, so the SQL follows the
            // record's definitions.
            tblUpdateMaster cUpdateMaster = new tblUpdateMaster();

            // Only the exact clsData type gets the unparenthesized TOP form; any other accessor,
            // including a subclass, gets TOP (1).
            if (cData.GetType() == typeof(clsData))
            {
                strSQL = "SELECT TOP 1 [" + cUpdateMaster.Index.Name + "] " +
                    "FROM [" + cUpdateMaster.TableName + "] ORDER BY [" + cUpdateMaster.Index.Name + "] DESC";
            }
            else
            {
                strSQL = "SELECT TOP (1) [" + cUpdateMaster.Index.Name + "] " +
                    "FROM [" + cUpdateMaster.TableName + "] ORDER BY [" + cUpdateMaster.Index.Name + "] DESC";
            }


            clsResult cResult = cData.GetData(strSQL);

            if (cResult.Result != enResult.rSuccess)
            {
                // -1 keeps a failed query apart from an empty table, which returns 0. Callers must
                // check for it before using the result as an index.
                return -1;
            }

            //this means the table is empty.
            if (cResult.RecordRetrieved == false)
            {
                return 0;
            }
                      
            // The descending ORDER BY puts the largest Index in the first cell of the first row.
            // Adding one gives the next value.
            return Convert.ToInt64(cResult.DataSet.Tables[0].Rows[0][0]) + 1;
        }
    }
}
