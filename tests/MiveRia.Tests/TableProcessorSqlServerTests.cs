/*
 * Checks the generic table processor against SQL Server connections, and in one test also against
 * a temporary SQL CE database. Each test opens a connection under its own name, makes sure the
 * record's table exists, saves records and reads them back. The tests cover single and bulk saves
 * that overwrite existing keys, row ranges, an unlimited-length string, money under a
 * decimal-comma culture, row locks held across two connections, binary data written through a
 * pointer, and error-log numbering. Most tests share the tblWidget record and its Make helper.
 */
using System.Diagnostics;
using System.Linq;
using DraneBex.Core.Error;
using DraneBex.UpdateClient;
using Selbenix.Data;
using Selbenix.Data.SQL;
using Selbenix.Data.TableProcessor;
using Xunit;

namespace MiveRia.Tests
{
    public class TableProcessorSqlServerTests
    {
        [Fact]
        public void SaveOverwriteBulkAndRanges()
        {
            using (clsData cData = SqlServer.Connect("tp"))
            {
                clsTableProcessor<tblWidget> tp = new clsTableProcessor<tblWidget>(cData);
                // The table must be both created and then reported as existing before any save
                // runs.
                Assert.True(tp.CreateTable());
                Assert.True(tp.TableExists());

                // The UPDATE ... IF @@ROWCOUNT = 0 INSERT path, new then existing.
                Assert.True(tp.Save(tblWidget.Make("A", 1, "first")));
                // This second save reuses key A, so it must overwrite the first row rather than
                // add one. The FindByPK checks that follow therefore expect Counter 2.
                Assert.True(tp.Save(tblWidget.Make("A", 2, "second")));
                tblWidget key = new tblWidget();
                key.WidgetID.Value = "A";
                tblWidget found = tp.FindByPK(key);
                Assert.Equal(2, found.Counter.Value);
                // Make fills Price, Made and At with the same values for every key, so these
                // asserts check that each column kind comes back unchanged.
                Assert.Equal(12.5m, found.Price.Value);
                Assert.Equal(new System.DateTime(2026, 12, 18), found.Made.Value);
                // Only the time of day of At is compared, down to the millisecond (7 ms gives
                // ".007").
                Assert.Equal("09:05:03.007", ColumnUtils.FormatTimeSTD(found.At.Value));

                // Passing false inserts B and C. The note on B holds an apostrophe and a CR/LF
                // pair, and a later assert checks that they come back as written.
                Assert.True(tp.SaveBulk(new[] { tblWidget.Make("B", 3, "it's\r\nbulk"), tblWidget.Make("C", 4, "bulk") }, false));
                // Passing true repeats key C and adds D. The count of 4 (A, B, C, D) and C's
                // Counter of 5 show that C was overwritten in place.
                Assert.True(tp.SaveBulk(new[] { tblWidget.Make("C", 5, "again"), tblWidget.Make("D", 6, "new") }, true));
                Assert.Equal(4, tp.GetRowCount());
                key.WidgetID.Value = "B";
                Assert.Equal("it's\r\nbulk", tp.FindByPK(key).Note.Value);
                key.WidgetID.Value = "C";
                Assert.Equal(5, tp.FindByPK(key).Counter.Value);

                // The empty filter record matches every row, and the range 2, 3 yields the second
                // and third keys of A to D, which are B and C.
                Assert.Equal(new[] { "B", "C" }, tp.FindByPopulatedCols_Range(new tblWidget(), 2, 3).Select(w => w.WidgetID.Value));
                // GetList takes raw SQL ordering text, so a column name with a space must be
                // bracketed.
                Assert.Equal(new[] { "A", "B", "C", "D" }, tp.GetList("ORDER BY [Widget ID]").Select(w => w.WidgetID.Value));

                // A string of Length 0 is an [nvarchar] (max) column that keeps the whole text.
                clsTableProcessor<tblMemo> memos = new clsTableProcessor<tblMemo>(cData);
                Assert.True(memos.CreateTable());
                tblMemo memo = new tblMemo();
                memo.MemoID.Value = "M";
                memo.Text.Value = "a long memo text";
                Assert.True(memos.Save(memo));
                Assert.Equal("a long memo text", memos.FindByPK(memo).Text.Value);

                // More than 100 new records go in two batches, and all of them count as saved.
                int saved = 0;
                // The handler runs once for each record the processor reports as saved, so the
                // count covers both batches.
                tp.RecordSaved += w => saved++;
                Assert.True(tp.SaveBulk(Enumerable.Range(0, 101).Select(i => tblWidget.Make("N" + i, i, "")).ToArray(), false));
                // All 101 records are counted, including the one past the first hundred.
                Assert.Equal(101, saved);
            }
        }

        [Fact]
        public void MoneyKeepsItsDecimalsOnBothAccessors()
        {
            // Also on a machine whose culture writes a decimal comma.
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under de-DE, decimal.ToString writes a comma, so the price keys and any text
            // formatting of money use that culture. The original culture is restored after the
            // using block.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            using (clsData cData = SqlServer.Connect("money"))
            using (TempCeDatabase db = new TempCeDatabase())
            {
                // The same steps run over both the SQL Server and the SQL CE accessor through the
                // shared IDataAccessor interface.
                foreach (IDataAccessor data in new IDataAccessor[] { cData, db.Data })
                {
                    clsTableProcessor<tblWidget>.EnsureTableExists(data);
                    clsTableProcessor<tblWidget> tp = new clsTableProcessor<tblWidget>(data);
                    foreach (decimal price in new[] { 1m, 1.25m, 3.5m })
                    {
                        // Each key is the price as text: "1", "1,25" and "3,5". Ordering these
                        // strings by Widget ID gives the same order as the prices, so the expected
                        // array can be compared directly.
                        tblWidget w = tblWidget.Make(price.ToString(), 1, "");
                        w.Price.Value = price;
                        tp.Save(w);
                    }
                    Assert.Equal(new[] { 1m, 1.25m, 3.5m }, tp.FindByPopulatedCols(new tblWidget(), "ORDER BY [Widget ID]").Select(w => w.Price.Value));
                }
            }
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }

        [Fact]
        public void FindAndLockRecordThenSaveOrRelease()
        {
            using (clsData cData = SqlServer.Connect("lock"))
            {
                clsTableProcessor<tblWidget>.EnsureTableExists(cData);
                clsTableProcessor<tblWidget> tp = new clsTableProcessor<tblWidget>(cData);
                tp.Save(tblWidget.Make("L", 1, "before"));
                tblWidget key = new tblWidget();
                key.WidgetID.Value = "L";

                // The record comes back with the lock held, and RecordLocked reports it.
                tblWidget locked = tp.FindAndLockRecord(key);
                Assert.True(tp.RecordLocked);
                // Another connection cannot write the table while the lock is held.
                clsResult res;
                // A second accessor gives a separate session, so that session's writes contend
                // with the held lock.
                IDataAccessor otherData = cData.GetNewInstanceOfMe(out res);
                // On SQL Server this makes the session wait at most 500 ms for a lock before
                // failing the statement.
                otherData.Execute("SET LOCK_TIMEOUT 500");
                // The blocked UPDATE must fail with the lock-timeout result instead of waiting.
                Assert.Equal(enResult.rLockTimeoutExceeded, otherData.Execute("UPDATE [TST_Widget_MSTR] SET [Note] = 'blocked'").Result);
                clsTableProcessor<tblWidget> other = new clsTableProcessor<tblWidget>(otherData);
                // Its own lock attempt gives up after the 1 second lock timeout.
                Stopwatch wait = Stopwatch.StartNew();
                Assert.Null(other.FindAndLockRecord(key));
                // The failed lock attempt must return within 0.5 to 5 seconds, neither at once nor
                // hanging.
                Assert.InRange(wait.Elapsed.TotalSeconds, 0.5, 5);
                locked.Note.Value = "after";
                // Saving the locked record succeeds and also gives the lock up.
                Assert.True(tp.Save(locked));
                Assert.False(tp.RecordLocked);
                Assert.Equal("after", tp.FindByPK(key).Note.Value);

                tp.FindAndLockRecord(key);
                // ReleaseLock frees the lock without a save, after which the other session can
                // write key L.
                tp.ReleaseLock();
                Assert.False(tp.RecordLocked);
                Assert.True(other.Save(tblWidget.Make("L", 9, "free")));
            }
        }

        [Fact]
        public void UpdateFileThroughTheTextPointer()
        {
            using (clsData cData = SqlServer.Connect("update"))
            {
                // The result is -1 while the table does not exist, 0 on an empty table, and
                // afterwards one past the highest Index, so saving 41 gives 42.
                Assert.Equal(-1, tblUpdateMaster.GetNextIndexNumber(cData));
                clsTableProcessor<tblUpdateMaster>.EnsureTableExists(cData);
                Assert.Equal(0, tblUpdateMaster.GetNextIndexNumber(cData));
                clsTableProcessor<tblUpdateMaster> tp = new clsTableProcessor<tblUpdateMaster>(cData);
                tblUpdateMaster m = new tblUpdateMaster();
                m.Index.Value = 41;
                m.Description.Value = "update 41";
                tp.Save(m);
                Assert.Equal(42, tblUpdateMaster.GetNextIndexNumber(cData));

                // The pointer comes back with the record, and the file is written in chunks through it.
                tblUpdateMaster found = tp.FindByPK(m);
                byte[] file = new byte[25000];
                // The fixed seed makes the 25000 bytes the same on every run.
                new System.Random(3).NextBytes(file);
                // The pointer is taken from the record just read back, because the write goes
                // through that address.
                Assert.True(tp.SaveBinaryObject(found, found.UpdateFile, found.UpdateFile.PointerAddress, file));
                clsColumn column = found.UpdateFile;
                Assert.True(tp.LoadBinaryObject(found, ref column));
                Assert.Equal(file, found.UpdateFile.Value);
                // Without a pointer address the save must report failure.
                Assert.False(tp.SaveBinaryObject(found, found.UpdateFile, null, file));
            }
        }

        [Fact]
        public void ErrorLogWritesRowsWithTheNextLogID()
        {
            using (clsData cData = SqlServer.Connect("log"))
            {
                clsTableProcessor<clsErrorLog>.EnsureTableExists(cData);
                // An empty log table gives 1 as the next ID.
                Assert.Equal(1, new clsErrorLog().GetNextLogID(cData));
                clsLogging log = new clsLogging(cData);
                log.LogEvent("Tests", "first");
                log.LogEvent("second");
                log.LogEvent("Tests", "third", "details");

                clsErrorLog[] rows = new clsTableProcessor<clsErrorLog>(cData).GetList("ORDER BY [Log ID]");
                // The three LogEvent calls, using different argument counts, are numbered 1, 2 and
                // 3 in call order.
                Assert.Equal(new long[] { 1, 2, 3 }, rows.Select(r => r.LogID.Value));
                Assert.Equal(new[] { "first", "second", "third" }, rows.Select(r => r.Error.Value));
                // The third argument of the three-argument LogEvent ends up in AddInfo.
                Assert.Equal("details", new clsTableProcessor<clsErrorLog>(cData).FindByPK(rows[2]).AddInfo.Value);
                // After IDs 1 to 3 the next ID is 4.
                Assert.Equal(4, new clsErrorLog().GetNextLogID(cData));
            }
        }
    }
}
