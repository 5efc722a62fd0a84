/*
 * Exercises clsTableProcessor over tblWidget rows in a TempCeDatabase. It covers creating and
 * dropping the table, saving with and without overwrite, and finding by key or by populated
 * columns. It also covers counting, sequence numbers, deletes with their events, column queries,
 * binary objects, and the exceptions raised when the table is absent.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Selbenix.Data.TableProcessor;
using Xunit;

namespace MiveRia.Tests
{
    public class TableProcessorCeTests
    {
        [Fact]
        public void TableLifecycle()
        {
            using (TempCeDatabase db = new TempCeDatabase())
            {
                clsTableProcessor<tblWidget> tp = new clsTableProcessor<tblWidget>(db.Data);
                Assert.False(tp.TableExists());
                // EnsureTableExists returns true only when it had to create the table. CreateTable
                // on a table that already exists still reports true.
                Assert.True(clsTableProcessor<tblWidget>.EnsureTableExists(db.Data));
                Assert.False(clsTableProcessor<tblWidget>.EnsureTableExists(db.Data));
                Assert.True(tp.TableExists());
                Assert.True(tp.CreateTable());
                Assert.True(tp.DropTable());
                Assert.False(tp.TableExists());
            }
        }

        [Fact]
        public void SaveFindDeleteAndCount()
        {
            using (TempCeDatabase db = new TempCeDatabase())
            {
                clsTableProcessor<tblWidget>.EnsureTableExists(db.Data);
                clsTableProcessor<tblWidget> tp = new clsTableProcessor<tblWidget>(db.Data);
                List<string> saved = new List<string>();
                List<string> deleted = new List<string>();
                // The events record keys in order, which shows which saves and deletes actually
                // took effect.
                tp.RecordSaved += r => saved.Add(r.WidgetID.Value);
                tp.RecordDeleted += r => deleted.Add(r.WidgetID.Value);

                Assert.True(tp.Save(tblWidget.Make("A", 1, "O'Neil"), false));
                Assert.True(tp.Save(tblWidget.Make("B", 2, "second")));
                // An existing key is refused without overwrite and replaced with it.
                Assert.False(tp.Save(tblWidget.Make("A", 5, "again"), false));
                Assert.True(tp.Save(tblWidget.Make("A", 9, "replaced"), true));
                // The refused save raises no RecordSaved, leaving A, B and then the overwrite of
                // A.
                Assert.Equal(new[] { "A", "B", "A" }, saved);

                tblWidget key = new tblWidget();
                key.WidgetID.Value = "A";
                tblWidget found = tp.FindByPK(key);
                // The row holds the overwrite's values. Price, Active, Kind, Made and At are
                // filled in by Make whatever its arguments are.
                Assert.Equal(9, found.Counter.Value);
                Assert.Equal("replaced", found.Note.Value);
                Assert.Equal(12.5m, found.Price.Value);
                Assert.True(found.Active.Value);
                Assert.Equal((byte)2, found.Kind.Value);
                Assert.Equal(new System.DateTime(2026, 12, 18), found.Made.Value);
                Assert.Equal("09:05:03.007", ColumnUtils.FormatTimeSTD(found.At.Value));

                tblWidget filter = new tblWidget();
                filter.Note.Value = "second";
                Assert.Equal("B", Assert.Single(tp.FindByPopulatedCols(filter)).WidgetID.Value);
                filter.Note.Value = "none";
                // No match gives null, not an empty array.
                Assert.Null(tp.FindByPopulatedCols(filter));

                tblWidget[] list = tp.GetList("ORDER BY [Widget ID]");
                Assert.Equal(new[] { "A", "B" }, System.Array.ConvertAll(list, r => r.WidgetID.Value));
                Assert.Equal(2, tp.GetRowCount());
                filter.Note.Value = "second";
                Assert.Equal(1, tp.GetRowCountByPopulatedColumns(filter));

                tblWidget next = new tblWidget();
                // The next number is the highest Counter plus one among the rows matching the
                // populated columns. That gives 9 + 1 with no filter, 2 + 1 for Note "second", and
                // 1 on an empty table.
                Assert.Equal(10, tp.GetNextSequenceNumber(next, next.Counter));
                next.Note.Value = "second";
                Assert.Equal(3, tp.GetNextSequenceNumber(next, next.Counter));

                Assert.True(tp.Delete(key));
                Assert.False(tp.Delete(key));
                // DeleteByPopulatedCols removes B without raising RecordDeleted, as the deleted
                // list below shows.
                Assert.True(tp.DeleteByPopulatedCols(filter));
                Assert.Equal(0, tp.GetRowCount());
                // On SQL CE an overwrite deletes the old row first, so "A" is deleted twice.
                Assert.Equal(new[] { "A", "A" }, deleted);
                Assert.Equal(1, tp.GetNextSequenceNumber(new tblWidget(), new tblWidget().Counter));
            }
        }

        [Fact]
        public void GetColValuesAppliesItsAddSQL()
        {
            using (TempCeDatabase db = new TempCeDatabase())
            {
                clsTableProcessor<tblWidget>.EnsureTableExists(db.Data);
                clsTableProcessor<tblWidget> tp = new clsTableProcessor<tblWidget>(db.Data);
                foreach (long n in new long[] { 6, 100, 3 }) tp.Save(tblWidget.Make("W" + n, n, "same"));
                tblWidget w = new tblWidget();
                w.Note.Value = "same";
                // Selects Counter from the rows whose Note is "same"; the extra SQL orders them
                // 100, 6, 3.
                DataSet ds = tp.GetColValues(new clsColumn[] { w.Note }, new clsColumn[] { w.Counter }, "ORDER BY [Counter] DESC");
                Assert.Equal(new long[] { 100, 6, 3 }, ds.Tables[0].Rows.Cast<DataRow>().Select(r => System.Convert.ToInt64(r[0])));
            }
        }

        [Fact]
        public void BinaryObjectRoundTrip()
        {
            using (TempCeDatabase db = new TempCeDatabase())
            {
                clsTableProcessor<tblWidget>.EnsureTableExists(db.Data);
                clsTableProcessor<tblWidget> tp = new clsTableProcessor<tblWidget>(db.Data);
                tblWidget w = tblWidget.Make("BIN", 1, "");
                tp.Save(w);
                byte[] bytes = new byte[30000];
                // A fixed seed keeps the 30000 bytes the same on every run.
                new System.Random(4).NextBytes(bytes);

                Assert.True(tp.SaveBinaryObject(w, w.Blob, null, bytes));
                byte[] back;
                Assert.True(tp.LoadBinaryObject(w, w.Blob, out back));
                Assert.Equal(bytes, back);

                tblWidget missing = tblWidget.Make("NONE", 1, "");
                Assert.False(tp.LoadBinaryObject(missing, missing.Blob, out back));
                // A failed load still returns an empty array rather than null.
                Assert.Empty(back);
            }
        }

        [Fact]
        public void ABadStatementThrowsTableProcessorException()
        {
            using (TempCeDatabase db = new TempCeDatabase())
            {
                // The table was never created, so every statement against it fails.
                clsTableProcessor<tblWidget> tp = new clsTableProcessor<tblWidget>(db.Data);
                Assert.Throws<TableProcessorException>(() => tp.Find(new clsColumn[0]));
                Assert.Throws<TableProcessorException>(() => tp.GetRowCount());
                // Save fails at its first select against the missing table, so it raises the
                // narrower TPSelectFailedException.
                Assert.Throws<TPSelectFailedException>(() => tp.Save(tblWidget.Make("X", 1, ""), false));
            }
        }
    }
}
