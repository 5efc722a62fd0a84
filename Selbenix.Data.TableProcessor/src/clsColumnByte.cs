/*
 * Holds a byte column. Clear marks it null with value 0, and assigning Value stores the byte and
 * clears the null mark.
 */
namespace Selbenix.Data.TableProcessor
{
using System;

/// <summary>
/// Summary description for clsColumnByte.
/// </summary>
public class clsColumnByte : clsColumn
{
    public clsColumnByte()
    {
        DataType = enDataType.dtByte;
        Clear();
    }

    /// <summary>
    /// Uses key number 0 and ListColumn false.
    /// </summary>
    public clsColumnByte(String pName) : this(pName, 0, false)
    {
    }

    public clsColumnByte(String pName, int pKeyNumber, Boolean pListColumn)
    {
        Name = pName;
        DataType = enDataType.dtByte;
        KeyNumber = pKeyNumber;
        ListColumn = pListColumn;
        Clear();
    }

    public override void Clear()
    {
        IsNull = true;
        mByteValue = 0;
    }

    public byte Value
    {
        get
        {
            return mByteValue;
        }
        // The base object setter reaches here through Convert.ToByte, which throws for numbers
        // above 255.
        set
        {
            this.IsNull = false;
            this.mByteValue = value;
        }
    }

}
}
