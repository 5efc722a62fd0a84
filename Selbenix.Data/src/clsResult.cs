/*
 * Defines the status codes and the result record that data-access calls return.
 */
using System.Data;

namespace Selbenix.Data
{
    public enum enResult
    {
      rSuccess = 0,
      rConnectServerNotFound = 1,
      rConnectPasswordIncorrect = 2,
      rStatementError = 3,
      rNoRegistry = 4,
      rExceptionRaised = 5,
      rNoRecord = 6,
      rLockTimeoutExceeded = 7,
      rInvalid = 8
    }

  public class clsResult
    {
      /// <summary>
      /// A new clsResult reads as rSuccess until this is set, because rSuccess is enResult's zero
      /// value.
      /// </summary>
      public enResult Result;
      public string ErrorMessage;
      public string ErrorDetails;
      public DataSet DataSet;
      public int RecordsAffected;
      public bool RecordRetrieved;
    }
}
