using SyreBex.Common.Enum;

namespace SyreBex.Gallery.Model
{
    /// <summary>
    /// 日期选择中的一格：年份标题、有照片的月份或空白
    /// </summary>
    public class DatePickerItem
    {
        public DatePickerItemType ItemType { get; set; }

        /// <summary>
        /// 显示的文字，如 "2024" 或 "3月"
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// 月份格对应的日期 yyyyMMdd（该月第一天），如 20240301；其它格为 0
        /// </summary>
        public int Date { get; set; }
    }
}
