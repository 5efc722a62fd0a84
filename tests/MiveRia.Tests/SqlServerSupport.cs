using System;
using System.IO;
using Selbenix.Data.SQL;
using SqlServerStandIn;

namespace MiveRia.Tests
{
    /// <summary>One SQL Server stand-in for the test run, on a free loopback port.</summary>
    public static class SqlServer
    {
        public const string User = "sa", Password = "Secret#1";
        public static readonly TdsServer Server = StartServer();

        static TdsServer StartServer()
        {
            TdsServer server = new TdsServer(0, Path.Combine(Path.GetTempPath(), "miveria-sql-" + Guid.NewGuid().ToString("N")), User, Password);
            server.Start();
            return server;
        }

        public static string ServerName { get { return "127.0.0.1," + Server.Port; } }

        /// <summary>A connected accessor on a database of its own.</summary>
        public static clsData Connect(string sDatabase)
        {
            clsData cData = new clsData("");
            cData.ServerName = ServerName;
            cData.UserID = User;
            cData.Password = Password;
            cData.DBName = sDatabase + Guid.NewGuid().ToString("N").Substring(0, 8);
            cData.GetConnected();
            return cData;
        }
    }
}
