/*
 * Checks the column classes through their public members alone: how an assigned value is trimmed,
 * parsed, defaulted or marked null, how each type renders in ToSQLString, the fixed formats of
 * ColumnUtils and which data types CreateColumn builds. Each test makes fresh columns, so the
 * tests share no state.
 */
using System;
using Selbenix.Data.TableProcessor;
using Xunit;

namespace MiveRia.Tests
{
    public class ColumnTests
    {
        [Fact]
        public void ValueAndNullRules()
        {
            clsColumnString s = new clsColumnString("S", 10);
            Assert.True(s.IsNull);
            // Surrounding blanks are dropped on assignment.
            s.Value = "  ab ";
            Assert.False(s.IsNull);
            Assert.Equal("ab", s.Value);
            // Null marks the column null, yet Value still reads back as an empty string, not null.
            s.Value = null;
            Assert.True(s.IsNull);
            Assert.Equal("", s.Value);

            clsColumn i = new clsColumnInt32("I");
            i.Value = DBNull.Value;
            Assert.True(i.IsNull);
            // A numeric string is parsed into the int it spells.
            i.Value = "12";
            Assert.Equal(12, ((clsColumnInt32)i).Value);
            Assert.False(i.IsNull);
            i.Clear();
            Assert.True(i.IsNull);

            clsColumn d = new clsColumnDate("D");
            // An empty string does not make a date column null; it becomes the 1900-01-01 default.
            d.Value = "";
            Assert.False(d.IsNull);
            Assert.Equal(new DateTime(1900, 1, 1), ((clsColumnDate)d).Value);
            Assert.Equal(0, d.KeyNumber);
            Assert.False(d.ListColumn);
        }

        [Fact]
        public void ToSQLStringPerType()
        {
            clsColumnString s = new clsColumnString("S", 3);
            // The length of 3 is applied before quoting: "O'Neil" is cut to "O'N", then its
            // apostrophe is doubled, giving "O''N".
            s.Value = "O'Neil";
            Assert.Equal("O''N", s.ToSQLString());
            clsColumnBoolean b = new clsColumnBoolean("B");
            Assert.Equal("0", b.ToSQLString());
            b.Value = true;
            Assert.Equal("1", b.ToSQLString());
            clsColumnDate d = new clsColumnDate("D");
            d.Value = new DateTime(2026, 3, 4);
            Assert.Equal("2026-03-04", d.ToSQLString());
            clsColumnInt64 l = new clsColumnInt64("L");
            l.Value = 9000000000;
            Assert.Equal("9000000000", l.ToSQLString());
            clsColumnBinary bin = new clsColumnBinary("P");
            // Without bytes a binary column renders empty; with bytes it is 0x followed by two
            // upper-case hex digits per byte.
            Assert.Equal("", bin.ToSQLString());
            bin.PointerAddress = new byte[] { 0x0A, 0xFF };
            Assert.Equal("0x0AFF", bin.ToSQLString());
        }

        [Fact]
        public void ColumnUtilsFormats()
        {
            // DateTime.MinValue is written as 1900-01-01, and times keep zero-padded milliseconds.
            Assert.Equal("1900-01-01", ColumnUtils.FormatDateSTD(DateTime.MinValue));
            Assert.Equal("09:05:03.007", ColumnUtils.FormatTimeSTD(new DateTime(2000, 1, 1, 9, 5, 3, 7)));
            Assert.Equal("23:59:59.999", ColumnUtils.FormatTimeSTD(new DateTime(2000, 1, 1, 23, 59, 59, 999)));
        }

        [Fact]
        public void CreateColumnMakesOnlyStrings()
        {
            clsColumn c = clsColumn.CreateColumn(enDataType.dtString, "Name", 30, 1, true);
            Assert.IsType<clsColumnString>(c);
            Assert.Equal("Name", c.Name);
            Assert.Equal(30, c.Length);
            Assert.Equal(1, c.KeyNumber);
            // dtInt32 gives null here, so a caller must check CreateColumn's result for any type
            // but dtString.
            Assert.Null(clsColumn.CreateColumn(enDataType.dtInt32, "N", 0, 0, false));
        }
    }
}
