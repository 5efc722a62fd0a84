/*
 * Holds a 64-bit integer column. Clear marks it null with value 0, and assigning Value stores the
 * number and clears the null mark.
 */
namespace Selbenix.Data.TableProcessor
{
using System;

/// <summary>
/// Summary description for clsColumnInt64.
/// </summary>
public class clsColumnInt64 : clsColumn
{
    public clsColumnInt64()
    {
        DataType = enDataType.dtInt64;
        Clear();
    }

    /// <summary>
    /// Uses key number 0 and ListColumn false.
    /// </summary>
    public clsColumnInt64(String pName) : this(pName, 0, false)
    {
    }

    public clsColumnInt64(String pName, int pKeyNumber, Boolean pListColumn)
    {
        Name = pName;
        DataType = enDataType.dtInt64;
        KeyNumber = pKeyNumber;
        ListColumn = pListColumn;
        Clear();
    }

    public override void Clear()
    {
        IsNull = true;
        mInt64Value = 0;
    }

    public Int64 Value
    {
        get
        {
            return mInt64Value;
        }
        // The base setter reaches here through Convert.ToInt64, so the string "42" also stores 42.
        set
        {
            this.IsNull = false;
            this.mInt64Value = value;
        }
    }
}
}
