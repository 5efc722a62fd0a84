/*
 * Defines the column types a table is built from. An abstract base holds each column's name, type,
 * length, key number, list flag and null flag, plus protected backing fields for every kind of
 * value. Each subclass declares its own typed Value, which hides the base's object Value. The base
 * getter, the base setter and ToSQLString therefore pick a branch by runtime type, cast to that
 * subclass and go through its typed property. The setter converts incoming objects with Convert,
 * and ToSQLString renders the stored value as SQL literal text, using ColumnUtils for dates and
 * times.
 */
namespace Selbenix.Data.TableProcessor
{
using System;
using System.Collections.Generic;

/// <summary>
/// Numbering starts at 1, so dtByte is 2 and dtInt32 is 3, and a DataType left at 0 matches no
/// member.
/// </summary>
public enum enDataType
{
    dtString = 1,
    dtByte,
    dtInt32,
    dtInt64,
    dtMoney,
    dtBoolean,
    dtDate,
    dtTime,
    dtPointer,
    dtPointerData,
}


/// <summary>
/// Every shown subclass sets DataType in its constructors and ends them by calling its own Clear,
/// which resets IsNull and its one backing field.
/// </summary>
[System.Reflection.DefaultMember("Value")]
public abstract class clsColumn
{
    public String                                                   Name;
    public enDataType                                               DataType;
    /// <summary>
    /// Only string columns use this: ToSQLString cuts the text to this many characters, and 0 or
    /// less means no cut.
    /// </summary>
    public int                                                      Length;
    public int                                                      KeyNumber;
    public Boolean                                                  ListColumn;
    /// <summary>
    /// True after construction and after Clear. The typed setters set it false, and the object
    /// setter sets it true for null or DBNull. The typed field beside it still holds its last or
    /// default value.
    /// </summary>
    public Boolean                                                  IsNull;

    /// <summary>
    /// Each subclass reads and writes just one of these backing fields; the rest stay at their
    /// defaults.
    /// </summary>
    protected String                                                mStringValue;
    protected byte											        mByteValue;
    protected int	    											    mInt32Value;
    protected Int64                                                 mInt64Value;
    protected byte[]                                                mBinaryValue;
    protected Boolean                                               mBooleanValue;
    protected Decimal                                               mMoneyValue;
    protected DateTime                                              mDateValue;
    protected DateTime                                              mTimeValue;
    /// <summary>
    /// Reached through PointerAddress; ToSQLString writes these bytes out for binary columns
    /// instead of the binary value.
    /// </summary>
    private byte[]                                                  mPointer;



    /// <summary>
    /// Leaves the metadata fields at their defaults; the shown subclass constructors fill in
    /// DataType and, when given, the name and flags.
    /// </summary>
    public clsColumn()
    {
        IsNull = true;
    }

    /// <summary>
    /// Returns true when A's runtime type is B or derives from B. A must not be null, since GetType
    /// is called on it.
    /// </summary>
    private Boolean IsOrInheritsFrom(Object A, Type B)
    {
        if (A.GetType() == B)
        {
            return true;
        }
        else if(A.GetType().IsSubclassOf(B))
        {
            return true;
        }
        return false;
    }

    public static clsColumn CreateColumn(enDataType DataType, string pName, int pLength, int pKeyNumber, Boolean pListColumn)
    {
        switch (DataType)
        {
            case enDataType.dtBoolean:
                break;
            case enDataType.dtByte:
                break;
            case enDataType.dtDate:
                break;
            case enDataType.dtInt32:
                break;
            case enDataType.dtInt64:
                break;
            case enDataType.dtMoney:
                break;
            case enDataType.dtPointer:
                break;
            case enDataType.dtTime:
                break;
            case enDataType.dtString:
                return new clsColumnString(pName, pLength, pKeyNumber, pListColumn);

            default:
                return null;
        }
        return null;
    }

    /// <summary>
    /// Shared body of the three metadata constructors. It appends the column to ColumnList when one
    /// is given, so the list follows construction order.
    /// </summary>
    private void Construct(List<clsColumn> ColumnList, String pName, enDataType pDataType, int pLength, int pKeyNumber, Boolean pListColumn)
    {
        Name = pName;
        DataType = pDataType;
        Length = pLength;
        KeyNumber = pKeyNumber;
        ListColumn = pListColumn;
        IsNull = true;
        if (ColumnList != null)
        {
            ColumnList.Add(this);
        }
    }

    /// <summary>
    /// This form fixes the key number at 0 and ListColumn at true.
    /// </summary>
    public clsColumn(List<clsColumn> ColumnList, String pName, enDataType pDataType, int pLength)
    {
        Construct(ColumnList, pName, pDataType, pLength, 0, true);
    }

    /// <summary>
    /// No list is passed, so the column is not added anywhere.
    /// </summary>
    public clsColumn(String pName, enDataType pDataType, int pLength, int pKeyNumber, Boolean pListColumn)
    {
        Construct(null, pName, pDataType, pLength, pKeyNumber, pListColumn);
    }

    public clsColumn(List<clsColumn> ColumnList, String pName, enDataType pDataType, int pLength, int pKeyNumber, Boolean pListColumn)
    {
        Construct(ColumnList, pName, pDataType, pLength, pKeyNumber, pListColumn);
    }

    public byte[] PointerAddress
    {
        get
        {
            return mPointer;
        }
        set
        {
            mPointer = value;
        }
    }

    public virtual void Clear()
    {
        IsNull = true;
    }

    /// <summary>
    /// The branch is picked by runtime type, exact or derived. IsNull is not read, so a cleared
    /// column renders its Clear default, such as 0 or 1900-01-01. Text values come back without
    /// surrounding quotes; only embedded quotes are doubled.
    /// </summary>
    public String ToSQLString()
    {
        if((GetType() == typeof(clsColumnBinary)) || GetType().IsSubclassOf(typeof(clsColumnBinary)))
        {
            // An empty pointer yields an empty string rather than a bare 0x.
            if (mPointer.Length == 0)
            {
                return "";
            }
            // The pointer's bytes as a binary literal, for example 0x0AFF.
            return "0x" + BitConverter.ToString((this as clsColumnBinary).PointerAddress).Replace("-", "");
        }
        else if ((GetType() == typeof(clsColumnBoolean)) || GetType().IsSubclassOf(typeof(clsColumnBoolean)))
        {
            // Booleans become bit literals: true gives 1, false gives 0.
            if ((this as clsColumnBoolean).Value)
            {
                return "1";
            }
            else
            {
                return "0";
            }
        }
        else if ((GetType() == typeof(clsColumnByte)) || GetType().IsSubclassOf(typeof(clsColumnByte)))
        {
            return (this as clsColumnByte).Value.ToString();
        }
        else if ((GetType() == typeof(clsColumnDate)) || GetType().IsSubclassOf(typeof(clsColumnDate)))
        {
            // Dates render as yyyy-mm-dd with no time part.
            return ColumnUtils.FormatDateSTD((this as clsColumnDate).Value);
        }
        else if ((GetType() == typeof(clsColumnInt32)) || GetType().IsSubclassOf(typeof(clsColumnInt32)))
        {
            return (this as clsColumnInt32).Value.ToString();
        }
        else if ((GetType() == typeof(clsColumnInt64)) || GetType().IsSubclassOf(typeof(clsColumnInt64)))
        {
            return (this as clsColumnInt64).Value.ToString();
        }
        else if ((GetType() == typeof(clsColumnMoney)) || GetType().IsSubclassOf(typeof(clsColumnMoney)))
        {
            // The invariant culture keeps the decimal point whatever the machine's culture.
            return (this as clsColumnMoney).Value.ToString("G", System.Globalization.CultureInfo.InvariantCulture);
        }
        else if ((GetType() == typeof(clsColumnTime)) || GetType().IsSubclassOf(typeof(clsColumnTime)))
        {
            return ColumnUtils.FormatTimeSTD((this as clsColumnTime).Value);
        }
        else if ((GetType() == typeof(clsColumnString)) || GetType().IsSubclassOf(typeof(clsColumnString)))
        {
            String sValue;
            clsColumnString cStringColumn;
            cStringColumn = this as clsColumnString;
            // Text longer than Length is cut to Length characters before quotes are doubled, so
            // the result can exceed Length. Example: Length 3 and "O'Neil" gives "O'N", then
            // "O''N". Length 0 means no limit, as in CreateTable's [nvarchar] (max).
            if (cStringColumn.Length > 0 && cStringColumn.Value.Length > cStringColumn.Length)
            {
                   sValue = cStringColumn.Value.Substring(0, cStringColumn.Length);
            }
            else
            {
                sValue = cStringColumn.Value;
            }
            return sValue.Replace("'", "''");
        }

        // Reached only by a column type that matches none of the branches above.
        return null;
    }


    [System.Xml.Serialization.XmlIgnore]
    public virtual object Value
    {
        // The cast's static type binds to the subclass's own typed Value, which hides this
        // property, so the call does not recurse. The typed result is boxed, and a type with no
        // branch gets null.
        get
        {
            if (IsOrInheritsFrom(this, typeof(clsColumnBinary)))
            {
                return (this as clsColumnBinary).Value;
            }
            else if (IsOrInheritsFrom(this, typeof(clsColumnBoolean)))
            {
                return (this as clsColumnBoolean).Value;
            }
            else if (IsOrInheritsFrom(this, typeof(clsColumnByte)))
            {
                return (this as clsColumnByte).Value;
            }
            else if (IsOrInheritsFrom(this, typeof(clsColumnDate)))
            {
                return (this as clsColumnDate).Value;
            }
            else if (IsOrInheritsFrom(this, typeof(clsColumnInt32)))
            {
                return (this as clsColumnInt32).Value;
            }
            else if (IsOrInheritsFrom(this, typeof(clsColumnInt64)))
            {
                return (this as clsColumnInt64).Value;
            }
            else if (IsOrInheritsFrom(this, typeof(clsColumnMoney)))
            {
                return (this as clsColumnMoney).Value;
            }
            else if (IsOrInheritsFrom(this, typeof(clsColumnTime)))
            {
                return (this as clsColumnTime).Value;
            }
            else if (IsOrInheritsFrom(this, typeof(clsColumnString)))
            {
                return (this as clsColumnString).Value;
            }
            return null;
        }
        set
        {
             
            // For null the method returns before any branch, so the typed field keeps its old
            // value while IsNull becomes true. DBNull is handled the same way.
            IsNull = value == null;
            if (value == DBNull.Value)
            {
                this.IsNull = true;
                return;
            }
            if (this.IsNull)
            {
                return;
            }
            // Every typed setter reached below sets IsNull back to false. Conversion failures
            // throw after IsNull was already set false and leave the old value in place. For
            // example, Convert.ToByte(300) throws OverflowException.
            if (IsOrInheritsFrom(this, typeof(clsColumnBinary)))
            {
                (this as clsColumnBinary).Value = (byte[])value;
            }
            else if (IsOrInheritsFrom(this, typeof(clsColumnBoolean)))
            {
                (this as clsColumnBoolean).Value = Convert.ToBoolean(value);
            }
            else if (IsOrInheritsFrom(this, typeof(clsColumnByte)))
            {
                (this as clsColumnByte).Value = Convert.ToByte(value);
            }
            else if (IsOrInheritsFrom(this, typeof(clsColumnDate)))
            {
                // A value whose text form is empty, such as an empty string, stores 1900-01-01,
                // the same value Clear uses. Any other value goes through Convert.ToDateTime.
                if (Convert.ToString(value) != "")
                {
                    (this as clsColumnDate).Value = Convert.ToDateTime(value);
                }
                else
                {
                    (this as clsColumnDate).Value = Convert.ToDateTime("1900/01/01");
                }
            }
            else if (IsOrInheritsFrom(this, typeof(clsColumnInt32)))
            {
                (this as clsColumnInt32).Value = Convert.ToInt32(value);
            }
            else if (IsOrInheritsFrom(this, typeof(clsColumnInt64)))
            {
                (this as clsColumnInt64).Value = Convert.ToInt64(value);
            }
            else if (IsOrInheritsFrom(this, typeof(clsColumnMoney)))
            {
                (this as clsColumnMoney).Value = Convert.ToDecimal(value);
            }
            else if (IsOrInheritsFrom(this, typeof(clsColumnTime)))
            {
                // Empty text stores midnight. FormatTimeSTD reads only the time fields, so the
                // date part that parsing fills in never reaches SQL.
                if (Convert.ToString(value) != "")
                {
                    (this as clsColumnTime).Value = Convert.ToDateTime(value);
                }
                else
                {
                    (this as clsColumnTime).Value = Convert.ToDateTime("00:00:00.000");
                }
            }
            else if (IsOrInheritsFrom(this, typeof(clsColumnString)))
            {
                (this as clsColumnString).Value = (string)value;
            }
        }

    }


};

}
