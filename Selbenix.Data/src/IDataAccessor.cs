/*
 * Declares a disposable database-access contract whose connection, transaction, query and command
 * operations each return a clsResult, plus a delegate for error notifications carrying message,
 * details, source object and SQL text.
 */
using System;

namespace Selbenix.Data
{
    public delegate void dlgError(string ErrorMessage, string ErrorDetails, string SourceObject, string SQL);
    public interface IDataAccessor : IDisposable
    {
        event dlgError ExceptionRaisedEvent;

        IDataAccessor GetNewInstanceOfMe(out clsResult Result);
        clsResult BeginTransaction();
        clsResult CommitTransaction();
        clsResult RollbackTransaction();
        Boolean ChangeDatabase(String sDBName);
        clsResult GetData(String sSQL);
        clsResult Execute(string sSQL);
        clsResult GetConnected();
        bool LogErrors { get; set; }
    }
}
