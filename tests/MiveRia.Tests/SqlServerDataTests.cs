/*
 * Runs clsData against the test SQL server. Settings stored under a registry key name drive the
 * connection, and bad settings map to distinct clsResult codes. On a database of its own it runs
 * statements, transactions, a second instance and a database switch.
 */
using System;
using Selbenix.Data;
using Selbenix.Data.SQL;
using Xunit;

namespace MiveRia.Tests
{
    public class SqlServerDataTests
    {
        [Fact]
        public void RegistrySettingsConnect()
        {
            clsRegistry reg = new clsRegistry("MiveRiaTests");
            Assert.True(reg.SetRegString("ServerName", SqlServer.ServerName));
            reg.SetRegString("DBName", "registry");
            reg.SetRegString("DBUser", SqlServer.User);
            reg.SetRegString("DBPassword", SqlServer.Password);
            Assert.Equal("registry", reg.GetRegString("DBName"));
            // A value that was never written reads as an empty string rather than failing.
            Assert.Equal("", reg.GetRegString("Missing"));
            Assert.True(reg.GetRegData());
            Assert.Equal(SqlServer.ServerName, reg.sServerName);

            // Built with the same key name, so it connects with the values written above.
            clsData cData = new clsData("MiveRiaTests");
            Assert.Equal(enResult.rSuccess, cData.GetConnected().Result);
            Assert.Equal("registry", cData.DBName);
            Assert.True(cData.Connected);
            cData.Dispose();
        }

        [Fact]
        public void ConnectionFailures()
        {
            clsData cData = new clsData("");
            cData.ServerName = SqlServer.ServerName;
            cData.UserID = SqlServer.User;
            cData.Password = "wrong";
            Assert.Equal(enResult.rConnectPasswordIncorrect, cData.GetConnected().Result);
            // A fresh accessor with an empty key name and no settings of its own reports
            // rNoRegistry.
            Assert.Equal(enResult.rNoRegistry, new clsData("").GetConnected().Result);
            // Port 1 on loopback has no server listening, which the accessor reports as
            // rConnectServerNotFound.
            cData.ServerName = "127.0.0.1,1";
            Assert.Equal(enResult.rConnectServerNotFound, cData.GetConnected().Result);
        }

        [Fact]
        public void StatementsTransactionsAndDatabases()
        {
            // Connect appends eight GUID characters to the database name, so table T starts absent
            // on every run.
            using (clsData cData = SqlServer.Connect("data"))
            {
                Assert.Equal(enResult.rSuccess, cData.Execute("CREATE TABLE [T] ([A] [int] NOT NULL, [B] [nvarchar] (20) NOT NULL)").Result);
                // FixSQLString escapes the apostrophe, so O'Neil is stored and read back
                // unchanged.
                Assert.Equal(1, cData.Execute("INSERT INTO [T] ([A],[B]) VALUES ('1','" + cData.FixSQLString("O'Neil") + "')").RecordsAffected);
                clsResult res = cData.GetData("SELECT [A],[B] FROM [T] WITH (NOLOCK)");
                Assert.True(res.RecordRetrieved);
                Assert.Equal(1, res.DataSet.Tables[0].Rows[0]["A"]);
                Assert.Equal("O'Neil", res.DataSet.Tables[0].Rows[0]["B"]);
                Assert.Equal(enResult.rStatementError, cData.GetData("SELECT nothing FROM nowhere").Result);

                cData.BeginTransaction();
                cData.Execute("INSERT INTO [T] ([A],[B]) VALUES ('2','rolled back')");
                Assert.Equal(enResult.rSuccess, cData.RollbackTransaction().Result);
                cData.BeginTransaction();
                cData.Execute("INSERT INTO [T] ([A],[B]) VALUES ('3','kept')");
                Assert.Equal(enResult.rSuccess, cData.CommitTransaction().Result);
                // Only the rows with A = 1 and A = 3 remain, because the rolled-back insert of 2
                // is gone.
                Assert.Equal(2, cData.GetData("SELECT [A] FROM [T]").DataSet.Tables[0].Rows.Count);

                clsResult copyResult;
                using (IDataAccessor copy = cData.GetNewInstanceOfMe(out copyResult))
                {
                    Assert.Equal(enResult.rSuccess, copyResult.Result);
                    Assert.True(copy.GetData("SELECT [A] FROM [T] WHERE [A] = '3'").RecordRetrieved);
                }

                string sOriginal = cData.DBName;
                Assert.True(cData.ChangeDatabase("other"));
                Assert.Equal("other", cData.DBName);
                // The other database has no table T, so the same query is a statement error until
                // the original name is restored.
                Assert.Equal(enResult.rStatementError, cData.GetData("SELECT [A] FROM [T]").Result);
                Assert.True(cData.ChangeDatabase(sOriginal));
                Assert.True(cData.GetData("SELECT [A] FROM [T]").RecordRetrieved);
            }
        }
    }
}
