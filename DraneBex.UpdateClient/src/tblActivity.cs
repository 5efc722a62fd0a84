/*
 * Describes the SY_Activity record, which holds a user ID, a login date and time, and the result
 * of the update check. colUpdateStatus stores that result as an Int32 and exposes it as an enum.
 */
using Selbenix.Data.TableProcessor;

namespace DraneBex.UpdateClient
{
    public class tblActivity : iTableRecord
    {
        public string TableName {  get {  return "SY_Activity";} }

        public clsColumnString UserID = new clsColumnString("User ID", 20, 1, true);
        public clsColumnDate LoggedInDate = new clsColumnDate("Logged In Date");
        public clsColumnTime LoggedInTime = new clsColumnTime("Logged In Time");
        public colUpdateStatus UpdateStatus = new colUpdateStatus(0);      
    }

    public class colUpdateStatus : clsColumnInt32
    {
        public enum enUpdateStatus
        {
            usDidntCheck = 0,
            usBusyChecking = 1,
            usServerNotFound = 2,
            usCheckAborted = 3,
            usError = 4,
            usUpdatesDownloaded = 5,
            usUpToDate = 6,
            usApplyingUpdates = 7,
        }

        public colUpdateStatus(int KeyNumber) : base("Update Status", KeyNumber, true) { }

        /// <summary>
        /// The getter casts the stored integer without checking it, so a stored value outside 0 to
        /// 7 comes back as an unnamed enum value. The setter also clears IsNull, so an assigned
        /// status is not treated as null.
        /// </summary>
        public enUpdateStatus Value { get { return (enUpdateStatus)mInt32Value; } set { mInt32Value = (int)value; IsNull = false; } }

    }
}
