/*
 * Tests the update client's record types using only in-memory streams and temporary SQL CE
 * databases. One test round-trips the version-control record through XML and checks which field
 * its equality compares. Another checks that malformed XML is wrapped in UpdateClientException.
 * The rest check how the next update index is derived and that activity and update-log records are
 * stored and found again through the table processor.
 */
using System.IO;
using System.Text;
using DraneBex.UpdateClient;
using Selbenix.Data.TableProcessor;
using Xunit;

namespace MiveRia.Tests
{
    public class UpdateClientTests
    {
        [Fact]
        public void VersionControlXmlRoundTripAndEquality()
        {
            tblVersionControl v = new tblVersionControl();
            v.RecordID.Value = "MAIN";
            v.CurrentUpdateNumber.Value = 42;
            v.LastUpdateCheck.Value = new System.DateTime(2026, 12, 1);

            MemoryStream stream = new MemoryStream();
            v.SerializeToStream(stream);
            // The stream must be rewound after writing, otherwise deserialization would start
            // reading at the end.
            stream.Position = 0;
            tblVersionControl back = tblVersionControl.DeserializeFromStream(stream);

            Assert.Equal("MAIN", back.RecordID.Value);
            Assert.Equal(42, back.CurrentUpdateNumber.Value);
            Assert.True(back.IsEqualTo(v));
            // Only the update number counts.
            back.LastUpdateCheck.Value = new System.DateTime(2027, 1, 1);
            // Changing LastUpdateCheck leaves the records equal, while changing the update number
            // to 43 makes them differ.
            Assert.True(back.IsEqualTo(v));
            back.CurrentUpdateNumber.Value = 43;
            Assert.False(back.IsEqualTo(v));
        }

        [Fact]
        public void MalformedVersionXmlThrowsUpdateClientException()
        {
            // The XML is cut off mid-element, so parsing fails.
            MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes("<tblVersionControl><oops"));
            UpdateClientException e = Assert.Throws<UpdateClientException>(() => tblVersionControl.DeserializeFromStream(stream));
            // The exception keeps the underlying parse failure as its inner exception.
            Assert.NotNull(e.InnerException);
        }

        [Fact]
        public void GetNextIndexNumberOverSqlCe()
        {
            using (TempCeDatabase db = new TempCeDatabase())
            {
                // The result is -1 before the table exists and 0 while the table is empty.
                Assert.Equal(-1, tblUpdateMaster.GetNextIndexNumber(db.Data));
                clsTableProcessor<tblUpdateMaster>.EnsureTableExists(db.Data);
                Assert.Equal(0, tblUpdateMaster.GetNextIndexNumber(db.Data));
                clsTableProcessor<tblUpdateMaster> tp = new clsTableProcessor<tblUpdateMaster>(db.Data);
                // The indexes are saved out of order, so the result depends on the highest value
                // and not on the last one saved.
                foreach (long i in new long[] { 4, 41, 7 })
                {
                    tblUpdateMaster m = new tblUpdateMaster();
                    m.Index.Value = i;
                    m.Description.Value = "update " + i;
                    tp.Save(m);
                }
                // The highest index, 41, plus one gives 42. Using the last saved index, 7, would
                // have given 8.
                Assert.Equal(42, tblUpdateMaster.GetNextIndexNumber(db.Data));
            }
        }

        [Fact]
        public void ActivityAndUpdateLogAreStoredThroughTheTableProcessor()
        {
            using (TempCeDatabase db = new TempCeDatabase())
            {
                clsTableProcessor<tblActivity>.EnsureTableExists(db.Data);
                clsTableProcessor<tblUpdateLog>.EnsureTableExists(db.Data);
                clsTableProcessor<tblActivity> tpActivity = new clsTableProcessor<tblActivity>(db.Data);
                clsTableProcessor<tblUpdateLog> tpLog = new clsTableProcessor<tblUpdateLog>(db.Data);

                tblActivity a = new tblActivity();
                a.UserID.Value = "sa";
                a.LoggedInDate.Value = new System.DateTime(2026, 12, 18);
                // The enum-typed status column must come back as the same member.
                a.UpdateStatus.Value = colUpdateStatus.enUpdateStatus.usUpToDate;
                Assert.True(tpActivity.Save(a));
                tblActivity key = new tblActivity();
                key.UserID.Value = "sa";
                Assert.Equal(colUpdateStatus.enUpdateStatus.usUpToDate, tpActivity.FindByPK(key).UpdateStatus.Value);

                // Both lines share ClientName and SequenceNo and differ only by LineNo.
                for (int line = 1; line <= 2; line++)
                {
                    tblUpdateLog l = new tblUpdateLog();
                    l.ClientName.Value = "PC1";
                    l.SequenceNo.Value = 5;
                    l.LineNo.Value = line;
                    l.Line.Value = "line " + line;
                    Assert.True(tpLog.Save(l));
                }
                tblUpdateLog filter = new tblUpdateLog();
                filter.ClientName.Value = "PC1";
                // A filter with only ClientName set matches both lines.
                Assert.Equal(2, tpLog.FindByPopulatedCols(filter, "ORDER BY [Line No]").Length);
                filter.LineNo.Value = 2;
                // With LineNo 2 added to the filter, FindByPK returns the second line.
                Assert.Equal("line 2", tpLog.FindByPK(filter).Line.Value);
            }
        }
    }
}
