/*
 * Holds a text column. Its setter trims surrounding whitespace and turns null into an empty string
 * while marking the column null, so Value returns a string, not null, after construction or Clear.
 */
namespace Selbenix.Data.TableProcessor
{
using System;

/// <summary>
/// Summary description for clsColumnString.
/// </summary>
[System.Reflection.DefaultMember("Value")]
public class clsColumnString : clsColumn
{
    public clsColumnString()
    {
        DataType = enDataType.dtString;
        Clear();
    }

    /// <summary>
    /// Uses key number 0 and ListColumn false.
    /// </summary>
    public clsColumnString(String pName, int pLength) : this(pName, pLength, 0, false)
    {
    }

    public clsColumnString(String pName, int pLength, int pKeyNumber, Boolean pListColumn)
    {
        Name = pName;
        Length = pLength;
        DataType = enDataType.dtString;
        KeyNumber = pKeyNumber;
        ListColumn = pListColumn;
        Clear();
    }

    public override void Clear()
    {
        IsNull = true;
        mStringValue = "";
    }

    public String Value
    {
        get
        {
            return mStringValue;
        }
        set
        {
            this.IsNull = (value == null);
            // For example, "  abc " is stored as "abc". Length is not enforced here; ToSQLString
            // cuts the text later.
            this.mStringValue = (value == null) ? "" : value.Trim();
        }
    }

}
}
