/*
 * Holds a decimal money column. Clear marks it null with 0, and assigning Value stores the amount
 * and clears the null mark.
 */
namespace Selbenix.Data.TableProcessor
{
using System;

/// <summary>
/// Summary description for clsColumnMoney.
/// </summary>
public class clsColumnMoney : clsColumn
{
    public clsColumnMoney()
    {
        DataType = enDataType.dtMoney;
        Clear();
    }

    /// <summary>
    /// This type has no name-only constructor, so callers give a key number and list flag or use
    /// the empty form.
    /// </summary>
    public clsColumnMoney(String pName, int pKeyNumber, Boolean pListColumn)
    {
        Name = pName;
        DataType = enDataType.dtMoney;
        KeyNumber = pKeyNumber;
        ListColumn = pListColumn;
        Clear();
    }

    public override void Clear()
    {
        IsNull = true;
        mMoneyValue = 0;
    }

    public Decimal Value
    {
        get
        {
            return mMoneyValue;
        }
        set
        {
            this.IsNull = false;
            this.mMoneyValue = value;
        }
    }
}
}
