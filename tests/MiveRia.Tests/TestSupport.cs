/*
 * Defines the record types and the temporary database that the tests use. tblWidget carries one
 * column of each stored kind, and its Make helper fills every column except Blob with fixed
 * values, so a read-back record can be compared field by field. tblMemo has a string with no set
 * length. TempCeDatabase creates a SQL CE file in a new folder, connects to it on construction,
 * and removes the folder on dispose.
 */
using System;
using System.IO;
using Selbenix.Data.SQLCE;
using Selbenix.Data.TableProcessor;

namespace MiveRia.Tests
{
    /// <summary>A record with one column of each kind the table processor stores.</summary>
    public class tblWidget : iTableRecord
    {
        public string TableName { get { return "TST_Widget_MSTR"; } }
        /// <summary>
        /// The column names contain spaces, which is why SQL text in the tests writes them in
        /// brackets, as in [Widget ID].
        /// </summary>
        public clsColumnString WidgetID = new clsColumnString("Widget ID", 20, 1, true);
        public clsColumnInt64 Counter = new clsColumnInt64("Counter", 0, true);
        public clsColumnInt32 Size = new clsColumnInt32("Size", 0, false);
        public clsColumnByte Kind = new clsColumnByte("Kind", 0, false);
        public clsColumnBoolean Active = new clsColumnBoolean("Active", 0, false);
        public clsColumnMoney Price = new clsColumnMoney("Price", 0, false);
        public clsColumnDate Made = new clsColumnDate("Made", 0, false);
        public clsColumnTime At = new clsColumnTime("At", 0, false);
        /// <summary>
        /// Note has a set length of 40, unlike tblMemo.Text, whose length of 0 makes it an
        /// unlimited column.
        /// </summary>
        public clsColumnString Note = new clsColumnString("Note", 40, 0, false);
        /// <summary>
        /// Make never sets Blob, so the tests leave it at its default.
        /// </summary>
        public clsColumnBinary Blob = new clsColumnBinary("Blob");

        public static tblWidget Make(string id, long counter, string note)
        {
            tblWidget w = new tblWidget();
            w.WidgetID.Value = id;
            w.Counter.Value = counter;
            w.Size.Value = 3;
            w.Kind.Value = 2;
            w.Active.Value = true;
            w.Price.Value = 12.5m;
            w.Made.Value = new DateTime(2026, 12, 18);
            // Only the time of day is compared by the tests. The date part does not matter.
            w.At.Value = new DateTime(1900, 1, 1, 9, 5, 3, 7);
            w.Note.Value = note;
            return w;
        }
    }

    /// <summary>A record with a string of no set length.</summary>
    public class tblMemo : iTableRecord
    {
        public string TableName { get { return "TST_Memo_MSTR"; } }
        public clsColumnString MemoID = new clsColumnString("Memo ID", 20, 1, true);
        public clsColumnString Text = new clsColumnString("Text", 0, 0, false);
    }

    /// <summary>A fresh SQL CE database file in its own temporary folder.</summary>
    public sealed class TempCeDatabase : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each instance gets a folder of
        /// its own.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "miveria-" + Guid.NewGuid().ToString("N"));
        public readonly SQLData Data = new SQLData();

        public TempCeDatabase()
        {
            Directory.CreateDirectory(Folder);
            // The file name must be set before GetConnected, which opens that file.
            Data.DatabaseFileName = Path.Combine(Folder, "test.sdf");
            Data.GetConnected();
        }

        public void Dispose()
        {
            // The connection is disposed first, then the folder and the database file inside it
            // are deleted recursively.
            Data.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}
