/*
 * Turns DateTime values into zero-padded text for SQL. FormatDateSTD gives year-month-day and
 * raises any earlier date to 1900-01-01. FormatTimeSTD gives hours:minutes:seconds.milliseconds.
 */
namespace Selbenix.Data.TableProcessor
{
using System;

public static class ColumnUtils
{
    public static string FormatDateSTD(DateTime dDate)
    {
        string sUpdateDateFormat;
        // An early date is raised to the floor rather than rejected, so the text never shows a
        // year below 1900.
        if (dDate < Convert.ToDateTime("1900-01-01"))
        {
            dDate = Convert.ToDateTime("1900-01-01");
        }

		sUpdateDateFormat = dDate.Year.ToString().PadLeft(4, '0') + "-" +
							dDate.Month.ToString().PadLeft(2, '0') + "-" +
							dDate.Day.ToString().PadLeft(2, '0');

	    return sUpdateDateFormat;
    }

    public static string FormatTimeSTD(DateTime dTime)
    {
        string sUpdateTimeFormat;
		// The date part is ignored. Example: 9:05:07 with 42 ms gives 09:05:07.042.
		sUpdateTimeFormat = dTime.Hour.ToString().PadLeft(2, '0') + ":" +
							dTime.Minute.ToString().PadLeft(2, '0') + ":" +
							dTime.Second.ToString().PadLeft(2, '0') + "." +
							dTime.Millisecond.ToString().PadLeft(3, '0');

		return sUpdateTimeFormat;
    }
}
}
