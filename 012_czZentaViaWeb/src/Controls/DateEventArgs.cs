namespace cz.ZentaVia.Web.Controls;

using System;

/// <summary>
/// Date picked in a <see cref="CalendarSingleDay"/>
/// </summary>
public class DateEventArgs : EventArgs
{
    public DateTime Date { get; }

    public DateEventArgs(DateTime date)
    {
        Date = date;
    }
}

/// <summary>
/// Range picked in a <see cref="CalendarRange"/>
/// </summary>
public class DateRangeEventArgs : EventArgs
{
    public DateTime DateFrom { get; }

    public DateTime DateTo { get; }

    public DateRangeEventArgs(DateTime dateFrom, DateTime dateTo)
    {
        DateFrom = dateFrom;
        DateTo = dateTo;
    }
}

/// <summary>
/// Dates picked in a <see cref="CalendarMultiDay"/>
/// </summary>
public class DateListEventArgs : EventArgs
{
    public DateTime[] Dates { get; }

    public DateListEventArgs(DateTime[] dates)
    {
        Dates = dates;
    }
}
