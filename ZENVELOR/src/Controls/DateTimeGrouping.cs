/*
 * Date-part grouping levels whose values combine bitwise: Date 7 = Year 1 + Month 2 + Day 4.
 */
using System.Windows.Forms;

namespace ZENVELOR.Controls
{
    public enum DateTimeGrouping
    {
        Date = 7,
        Day = 4,
        Month = 2,
        WeekDay = 0x20,
        Year = 1,
        YearAndMonth = 3
    }
}
