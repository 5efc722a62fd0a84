/*
 * Describes the SY_Update_Log record. Each row holds one text line of an update log, with its
 * client name, sequence number, line number and a Sent flag.
 */
using Selbenix.Data.TableProcessor;

namespace DraneBex.UpdateClient
{
    public class tblUpdateLog : iTableRecord
    {
        public string TableName { get { return "SY_Update_Log"; }}

        public clsColumnString ClientName = new clsColumnString("Client", 20, 1, true);
        public clsColumnInt64 SequenceNo = new clsColumnInt64("Sequence No", 1, true);
        public clsColumnInt64 LineNo = new clsColumnInt64("Line No", 1, true);
        public clsColumnString Line = new clsColumnString("Line", 255);
        public clsColumnBoolean Sent = new clsColumnBoolean("Sent");
    }
}
