/*
 * Exercises the file-based SQLData accessor on a TempCeDatabase. Connecting creates the file, and
 * statements report their outcomes through clsResult codes. Dropping deletes the file, a second
 * instance opens the same file, and Encrypt agrees with clsData.
 */
using System.IO;
using Selbenix.Data;
using Selbenix.Data.SQL;
using Selbenix.Data.SQLCE;
using Xunit;

namespace MiveRia.Tests
{
    public class SqlCeDataTests
    {
        [Fact]
        public void ConnectCreatesTheFileAndRunsStatements()
        {
            using (TempCeDatabase db = new TempCeDatabase())
            {
                Assert.True(File.Exists(db.Data.DatabaseFileName));
                Assert.True(db.Data.Connected);
                Assert.Equal(enResult.rSuccess, db.Data.Execute("CREATE TABLE [T] ([A] int NOT NULL)").Result);
                // The quoted '7' is stored in the int column and is read back as the number 7.
                Assert.Equal(1, db.Data.Execute("INSERT INTO [T] ([A]) VALUES ('7')").RecordsAffected);

                clsResult res = db.Data.GetData("SELECT [A] FROM [T] WITH (NOLOCK)");
                Assert.Equal(enResult.rSuccess, res.Result);
                Assert.True(res.RecordRetrieved);
                Assert.Equal(7, System.Convert.ToInt32(res.DataSet.Tables[0].Rows[0][0]));

                // A query that matches nothing still succeeds but retrieves no record. An invalid
                // statement reports rExceptionRaised here, where the SQL Server accessor reports
                // rStatementError.
                Assert.False(db.Data.GetData("SELECT [A] FROM [T] WHERE [A] = '8'").RecordRetrieved);
                Assert.Equal(enResult.rExceptionRaised, db.Data.GetData("SELECT nothing FROM nowhere").Result);
            }
        }

        [Fact]
        public void GetConnectedWithoutAFileNameIsInvalid()
        {
            Assert.Equal(enResult.rInvalid, new SQLData().GetConnected().Result);
        }

        [Fact]
        public void DropDatabaseDeletesTheFileAndReportsAMissingOne()
        {
            using (TempCeDatabase db = new TempCeDatabase())
            {
                // The connection is disposed before the drop. A second drop finds no file and
                // reports rNoRecord.
                db.Data.Dispose();
                Assert.Equal(enResult.rSuccess, db.Data.DropDatabase().Result);
                Assert.False(File.Exists(db.Data.DatabaseFileName));
                Assert.Equal(enResult.rNoRecord, db.Data.DropDatabase().Result);
            }
        }

        [Fact]
        public void GetNewInstanceOfMeOpensTheSameFile()
        {
            using (TempCeDatabase db = new TempCeDatabase())
            {
                db.Data.Execute("CREATE TABLE [T] ([A] int NOT NULL)");
                clsResult res;
                using (IDataAccessor copy = db.Data.GetNewInstanceOfMe(out res))
                {
                    Assert.Equal(enResult.rSuccess, res.Result);
                    // The table created on the first connection is visible to the copy, which
                    // shows that both connections open one file.
                    Assert.True(copy.GetData("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'T'").RecordRetrieved);
                    // While the copy holds a lock on the file (SQLite's form, through the stand-in),
                    // reads and writes on the first connection time out as such.
                    copy.Execute("BEGIN EXCLUSIVE TRANSACTION");
                    Assert.Equal(enResult.rLockTimeoutExceeded, db.Data.Execute("INSERT INTO [T] ([A]) VALUES ('1')").Result);
                    Assert.Equal(enResult.rLockTimeoutExceeded, db.Data.GetData("SELECT [A] FROM [T]").Result);
                    copy.Execute("ROLLBACK");
                }
            }
        }

        [Fact]
        public void EncryptIsRepeatableAndMatchesTheSqlServerAccessor()
        {
            string once = SQLData.Encrypt("Secret#1");
            Assert.Equal(once, SQLData.Encrypt("Secret#1"));
            Assert.Equal(once, clsData.Encrypt("Secret#1"));
            Assert.NotEqual("Secret#1", once);
            // The output has as many characters as the input, eight for eight, and the same input
            // gives the same output from both classes.
            Assert.Equal(8, once.Length);
            // Characters outside the translation table pass through unchanged.
            Assert.Equal(" ", SQLData.Encrypt(" "));
        }
    }
}
