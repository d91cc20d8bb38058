/*
 * Kinds of date-picker entries: a year tile, month info, or a blank entry.
 */
namespace SyreBex.Common.Enum
{
    public enum DatePickerItemType
    {
        YearTile,
        MonthInfo,
        Blank
    }
}
