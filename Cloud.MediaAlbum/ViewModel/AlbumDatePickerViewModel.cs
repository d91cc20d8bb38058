using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Gallery.Model;
using System;
using System.Collections.Generic;

namespace SyreBex.Gallery.ViewModel
{
    /// <summary>
    /// 日期选择（按月跳转时间轴），View=AlbumDatePickerControl
    /// </summary>
    public class AlbumDatePickerViewModel : BindableBase
    {
        public AlbumDatePickerViewModel(List<DatePickerItem> list)
        {
            // The list is kept as given, not copied.
            Items = list;
            SelectCommand = new RelayCommand<DatePickerItem>(Select);
            CloseCommand = new RelayCommand(() => CloseAction?.Invoke());
        }

        public List<DatePickerItem> Items { get; }

        public RelayCommand<DatePickerItem> SelectCommand { get; }

        public RelayCommand CloseCommand { get; }

        /// <summary>
        /// 不选择就关闭
        /// </summary>
        public event Action CloseAction;

        /// <summary>
        /// 选中了月份，参数为其日期 yyyyMMdd
        /// </summary>
        public event Action<int> SelectAction;

        /// <summary>
        /// 只有月份格可选，年份标题和空白格不响应
        /// </summary>
        private void Select(DatePickerItem item)
        {
            if (item != null && item.ItemType == DatePickerItemType.MonthInfo)
            {
                // Date is yyyyMMdd with day 01. For example, May 2023 arrives as 20230501.
                SelectAction?.Invoke(item.Date);
            }
        }
    }
}
