/*
 * Holds a Boolean column. Clear marks it null with false, assigning Value stores the flag and
 * clears the null mark, and ToSQLString renders it as 1 or 0.
 */
namespace Selbenix.Data.TableProcessor
{
using System;

/// <summary>
/// Summary description for clsColumnBoolean.
/// </summary>
public class clsColumnBoolean : clsColumn
{
    public clsColumnBoolean()
    {
        DataType = enDataType.dtBoolean;
        Clear();
    }

    /// <summary>
    /// Uses key number 0 and ListColumn false.
    /// </summary>
    public clsColumnBoolean(String pName) : this(pName, 0, false)
    {
    }

    public clsColumnBoolean(String pName, int pKeyNumber, Boolean pListColumn)
    {
        Name = pName;
        DataType = enDataType.dtBoolean;
        KeyNumber = pKeyNumber;
        ListColumn = pListColumn;
        Clear();
    }

    public override void Clear()
    {
        IsNull = true;
        // A cleared column still renders as 0, because ToSQLString does not check IsNull.
        mBooleanValue = false;
    }

    public Boolean Value
    {
        get
        {
            return mBooleanValue;
        }
        set
        {
            this.IsNull = false;
            this.mBooleanValue = value;
        }
    }
}
}
