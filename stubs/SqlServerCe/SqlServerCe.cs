// Stand-in for System.Data.SqlServerCe (SQL Server Compact), which exists only for Windows.
// It holds only the members the project calls and hands every statement to SQLite through
// Mono.Data.Sqlite, translating the few SQL Server Compact forms the project sends that SQLite
// lacks: table hints WITH (NOLOCK)/(XLOCK), INFORMATION_SCHEMA.TABLES, SELECT TOP (n) and the
// bracketed column types of CREATE TABLE. A statement's error comes back as SqlCeException, with
// native error 25090 when a lock held by another connection is still held after 2 seconds.
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeException : DbException
    {
        public SqlCeException(string message, Exception inner) : base(message, inner) { }

        public int NativeError { get; private set; }

        internal static SqlCeException From(SqliteException e)
        {
            bool busy = e.ErrorCode == SQLiteErrorCode.Busy || e.ErrorCode == SQLiteErrorCode.Locked;
            return new SqlCeException(busy ? "SQL Server Compact timed out waiting for a lock." : e.Message, e) { NativeError = busy ? 25090 : 0 };
        }
    }

    /// <summary>Turns the project's SQL Server Compact statements into SQLite ones.</summary>
    internal static class SqlCeDialect
    {
        static readonly Regex Hint = new Regex(@"\s*\bWITH\s*\(\s*(NOLOCK|XLOCK)\s*\)\s*", RegexOptions.IgnoreCase);
        static readonly Regex Top = new Regex(@"^\s*SELECT\s+TOP\s*\(\s*(\d+)\s*\)", RegexOptions.IgnoreCase);
        static readonly Regex BracketType = new Regex(@"\[(bit|smallint|int|bigint|datetime|numeric|image|nvarchar)\]( (?=\())?", RegexOptions.IgnoreCase);

        public static string Translate(string sql)
        {
            sql = Hint.Replace(sql, " ");
            sql = Regex.Replace(sql, @"INFORMATION_SCHEMA\.TABLES", "(SELECT name AS TABLE_NAME FROM sqlite_master WHERE type = 'table')", RegexOptions.IgnoreCase);
            if (sql.TrimStart().StartsWith("CREATE TABLE", StringComparison.OrdinalIgnoreCase))
            {
                // A size joins its type, as SQLite reads the declared type only so.
                sql = BracketType.Replace(sql, "$1");
            }
            Match m = Top.Match(sql);
            if (m.Success)
            {
                sql = "SELECT" + sql.Substring(m.Length) + " LIMIT " + m.Groups[1].Value;
            }
            return sql;
        }

        public static string FileOf(string connectionString)
        {
            Match m = Regex.Match(connectionString, @"Data Source\s*=\s*'?([^';]*)'?", RegexOptions.IgnoreCase);
            return m.Groups[1].Value;
        }
    }

    public class SqlCeEngine : IDisposable
    {
        private readonly string sFile;

        public SqlCeEngine(string connectionString)
        {
            sFile = SqlCeDialect.FileOf(connectionString);
        }

        public void CreateDatabase()
        {
            // Mono.Data.Sqlite's CreateFile replaces an existing file with an empty one, whereas
            // SqlCeEngine.CreateDatabase throws when the database file already exists.
            SqliteConnection.CreateFile(sFile);
        }

        public void Dispose() { }
    }

    public class SqlCeConnection : IDisposable
    {
        internal readonly SqliteConnection Inner;

        public SqlCeConnection(string connectionString)
        {
            // Only Data Source is taken from the given connection string, and a password or any
            // other keyword is dropped, where SqlCeConnection honours them.
            Inner = new SqliteConnection("Data Source=" + SqlCeDialect.FileOf(connectionString) + ";Version=3;FailIfMissing=True;Default Timeout=2");
        }

        public ConnectionState State { get { return Inner.State; } }

        public void Open()
        {
            try
            {
                Inner.Open();
            }
            catch (Exception e)
            {
                throw new SqlCeException(e.Message, e);
            }
        }

        public void Close() { Inner.Close(); }

        public void Dispose() { Inner.Dispose(); }

        public SqlCeCommand CreateCommand() { return new SqlCeCommand("", this); }
    }

    public class SqlCeParameterCollection
    {
        private readonly SqliteCommand cCommand;

        internal SqlCeParameterCollection(SqliteCommand command) { cCommand = command; }

        public SqlCeParameter Add(string name, SqlDbType type)
        {
            // Every type but Image gives an untyped SQLite parameter, so the value's own .NET type
            // decides how it is stored, where SqlCeParameter converts the value to the SqlDbType
            // it was given.
            SqliteParameter p = new SqliteParameter(name, type == SqlDbType.Image ? DbType.Binary : DbType.Object);
            cCommand.Parameters.Add(p);
            return new SqlCeParameter(p);
        }
    }

    public class SqlCeParameter
    {
        private readonly SqliteParameter cInner;

        internal SqlCeParameter(SqliteParameter inner) { cInner = inner; }

        public object Value { get { return cInner.Value; } set { cInner.Value = value; } }
    }

    public class SqlCeCommand : IDisposable
    {
        private readonly SqliteCommand cInner;

        public SqlCeCommand(string sql, SqlCeConnection connection)
        {
            cInner = new SqliteCommand(connection.Inner);
            CommandText = sql;
            Parameters = new SqlCeParameterCollection(cInner);
        }

        public string CommandText { get; set; }

        public SqlCeParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            cInner.CommandText = SqlCeDialect.Translate(CommandText);
            try
            {
                return cInner.ExecuteNonQuery();
            }
            catch (SqliteException e)
            {
                throw SqlCeException.From(e);
            }
        }

        public void Dispose() { cInner.Dispose(); }
    }

    public class SqlCeDataAdapter : IDisposable
    {
        private readonly SqliteDataAdapter cInner;

        public SqlCeDataAdapter(string sql, SqlCeConnection connection)
        {
            cInner = new SqliteDataAdapter(SqlCeDialect.Translate(sql), connection.Inner);
        }

        public int Fill(DataSet dataSet)
        {
            try
            {
                return cInner.Fill(dataSet);
            }
            catch (SqliteException e)
            {
                throw SqlCeException.From(e);
            }
        }

        public void Dispose() { cInner.Dispose(); }
    }
}
