/*
 * Holds a time-of-day column stored as a DateTime; only the hour, minute, second and millisecond
 * reach SQL, through FormatTimeSTD.
 */
namespace Selbenix.Data.TableProcessor
{
using System;


/// <summary>
/// Summary description for clsColumnTime.
/// </summary>
public class clsColumnTime : clsColumn
{
    public clsColumnTime()
    {
        DataType = enDataType.dtTime;
        Clear();
    }

    /// <summary>
    /// Uses key number 0 and ListColumn false.
    /// </summary>
    public clsColumnTime(String pName) : this(pName, 0, false)
    {
    }

    public clsColumnTime(String pName, int pKeyNumber, Boolean pListColumn)
    {
        Name = pName;
        DataType = enDataType.dtTime;
        KeyNumber = pKeyNumber;
        ListColumn = pListColumn;
        Clear();
    }

    public override void Clear()
    {
        IsNull = true;
        // Parsing a time-only string fills in a date part too, but FormatTimeSTD ignores it, so a
        // cleared column renders 00:00:00.000.
        mTimeValue = Convert.ToDateTime("00:00:00.00");
    }

    public DateTime Value
    {
        get
        {
            return mTimeValue;
        }
        set
        {
            this.IsNull = false;
            this.mTimeValue = value;
        }
    }

}
}
