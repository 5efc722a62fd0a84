/*
 * Holds a 32-bit integer column. Clear marks it null with value 0, and assigning Value stores the
 * number and clears the null mark.
 */
namespace Selbenix.Data.TableProcessor
{
using System;

/// <summary>
/// Summary description for clsColumnInt32.
/// </summary>
public class clsColumnInt32 : clsColumn
{
    public clsColumnInt32()
    {
        DataType = enDataType.dtInt32;
        Clear();
    }

    /// <summary>
    /// Uses key number 0 and ListColumn false.
    /// </summary>
    public clsColumnInt32(String pName) : this(pName, 0, false)
    {
    }

    public clsColumnInt32(String pName, int pKeyNumber, Boolean pListColumn)
    {
        Name = pName;
        DataType = enDataType.dtInt32;
        KeyNumber = pKeyNumber;
        ListColumn = pListColumn;
        Clear();
    }

    public override void Clear()
    {
        IsNull = true;
        mInt32Value = 0;
    }

    public int Value
    {
        get
        {
            return mInt32Value;
        }
        // The base setter reaches here through Convert.ToInt32, so the string "42" also stores 42.
        set
        {
            this.IsNull = false;
            this.mInt32Value = value;
        }
    }

}
}
