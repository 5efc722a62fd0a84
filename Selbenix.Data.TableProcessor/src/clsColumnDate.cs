/*
 * Holds a date column whose default, 1900-01-01, is also what the base setter stores for empty
 * text and the floor FormatDateSTD applies.
 */
namespace Selbenix.Data.TableProcessor
{
using System;

/// <summary>
/// Summary description for clsColumnDate.
/// </summary>
public class clsColumnDate : clsColumn
{
    public clsColumnDate()
    {
        DataType = enDataType.dtDate;
        Clear();
    }

    public clsColumnDate(String pName) : this(pName, 0, false)
    {
    }

    public clsColumnDate(String pName, int pKeyNumber, Boolean pListColumn)
    {
        Name = pName;
        DataType = enDataType.dtDate;
        KeyNumber = pKeyNumber;
        ListColumn = pListColumn;
        Clear();
    }

    public override void Clear()
    {
        IsNull = true;
        // Because the default equals the formatting floor, a cleared column renders exactly
        // 1900-01-01.
        mDateValue = Convert.ToDateTime("1900-01-01");
    }

    public DateTime Value
    {
        get
        {
            return mDateValue;
        }
        // Any DateTime is kept as given, time part included; only ToSQLString drops the time.
        set
        {
            this.IsNull = false;
            this.mDateValue = value;
        }
    }
}
}
