/*
 * Holds the bindable state for the space display in the main window header: used and total bytes,
 * plus three Visibility flags. Each setter goes through SetProperty, so bound controls update when
 * a value changes. The flags start with the space area and the numbers visible and the loading
 * hint collapsed.
 */
using SyreBex.Common.Mvvm;
using System.Windows;

namespace SyreBex.Model
{
    /// <summary>
    /// 主界面头部的用户空间显示
    /// </summary>
    public class UserSpaceModel : BindableBase
    {
        /// <summary>
        /// Backing value in bytes; it stays 0 until something sets it.
        /// </summary>
        private long userSpace;
        /// <summary>
        /// 已用空间（字节）
        /// </summary>
        public long UserSpace
        {
            get { return userSpace; }
            set { SetProperty(ref userSpace, value); }
        }

        private long allStorage;
        /// <summary>
        /// 总空间（字节）
        /// </summary>
        public long AllStorage
        {
            get { return allStorage; }
            set { SetProperty(ref allStorage, value); }
        }

        /// <summary>
        /// Starts Visible, so the space area shows before any value arrives.
        /// </summary>
        private Visibility isShow = Visibility.Visible;
        /// <summary>
        /// 空间区域是否显示
        /// </summary>
        public Visibility IsShow
        {
            get { return isShow; }
            set { SetProperty(ref isShow, value); }
        }

        /// <summary>
        /// Starts Collapsed while showUserSpace starts Visible, so the hint and the numbers begin
        /// in opposite states.
        /// </summary>
        private Visibility showLoading = Visibility.Collapsed;
        /// <summary>
        /// 刷新空间时的加载提示
        /// </summary>
        public Visibility ShowLoading
        {
            get { return showLoading; }
            set { SetProperty(ref showLoading, value); }
        }

        private Visibility showUserSpace = Visibility.Visible;
        /// <summary>
        /// 空间数字，刷新期间隐藏
        /// </summary>
        public Visibility ShowUserSpace
        {
            get { return showUserSpace; }
            set { SetProperty(ref showUserSpace, value); }
        }
    }
}
