/*
 * Backs the cloud space management page: a bindable model built on BaseLoginModel holds the item
 * list, the backup list, the detail panel data and a no-data visibility. CloudSpaceItem and
 * CloudSpaceDetailShow are plain data classes whose auto-properties raise no change notification,
 * so the page refreshes only when a whole list or a whole CloudSpaceDetailShow is assigned through
 * the model's setters. Because the base class reads resources during construction, the model needs
 * a running WPF Application.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SyreBex.Model
{
    /// <summary>
    /// 用来显示主界面的云空间管理的模型
    /// </summary>
    public class CloudSpaceManagementModel : BaseLoginModel
    {
        /// <summary>
        /// Created up front, so DetailShow is not null after construction unless a caller assigns
        /// null; its initial DetailVisiblity is Collapsed, which keeps the panel hidden.
        /// </summary>
        private CloudSpaceDetailShow _detailShow = new CloudSpaceDetailShow();
        /// <summary>
        /// 资源明细数据绑定
        /// </summary>
        private ObservableCollection<CloudSpaceItem> _itemSource;
        /// <summary>
        /// Null until assigned; adding or removing items on the assigned collection is reported by
        /// ObservableCollection itself, while swapping in a new collection goes through
        /// SetProperty.
        /// </summary>
        public ObservableCollection<CloudSpaceItem> ItemSource
        {
            get { return _itemSource; }
            set { SetProperty(ref _itemSource, value); }
        }

        /// <summary>
        /// 备份
        /// </summary>
        private ObservableCollection<BackUpModel> _backUpItemSource;
        /// <summary>
        /// Same pattern as ItemSource: null until assigned, replaced as a whole through
        /// SetProperty.
        /// </summary>
        public ObservableCollection<BackUpModel> BackUpItemSource
        {
            get
            {
                return _backUpItemSource;
            }
            set
            {
                SetProperty(ref _backUpItemSource, value);
            }
        }

        /// <summary>
        /// 云空间详情数据
        /// </summary>
        public CloudSpaceDetailShow DetailShow
        {
            get
            {
                return _detailShow;
            }
            set
            {
                SetProperty(ref _detailShow, value);
            }
        }

        /// <summary>
        /// 无数据时的提示图片
        /// </summary>
        private Visibility _hasNoDataShow;
        /// <summary>
        /// Left at default(Visibility), which is Visible, so the no-data image shows until a caller
        /// hides it.
        /// </summary>
        public Visibility HasNoDataShow
        {
            get { return _hasNoDataShow; }
            set
            {
                SetProperty(ref _hasNoDataShow, value);
            }
        }
    }

    /// <summary>
    /// 云空间数据存储
    /// </summary>
    public class CloudSpaceItem
    {
        #region 属性

        /// <summary>
        /// 名称
        /// </summary>
        public CloudSpaceType Name { get; set; }

        /// <summary>
        /// 大小
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// 图标
        /// </summary>
        public CloudSpaceType Icon { get; set; }

        /// <summary>
        /// 回收站
        /// </summary>
        public long RecySize { get; set; }

        /// <summary>
        /// 收藏夹
        /// </summary>
        public int Bookmark { get; set; }

        /// <summary>
        /// 收藏夹
        /// </summary>
        public int Collection { get; set; }

        #endregion
    }
    /// <summary>
    /// 用于显示详情的类
    /// </summary>
    public class CloudSpaceDetailShow
    {
        /// <summary>
        /// 用于标志需要显示的详情页是哪一种0，1，2
        /// </summary>
        public CloudSpaceType Type { get; set; }

        /// <summary>
        /// 第一个标题
        /// </summary>
        public string FirstTitle { get; set; }

        /// <summary>
        /// 第二个标题
        /// </summary>
        public string SecondTitle { get; set; }

        /// <summary>
        /// 第一个标题的详情
        /// </summary>
        public string FirstDetail { get; set; }

        /// <summary>
        /// 第二个标题的详情
        /// </summary>
        public string SecondDetail { get; set; }

        /// <summary>
        /// 购买按钮的字符串
        /// </summary>
        public string DetailButton { get; set; }

        /// <summary>
        /// 详情框界面的显示控制
        /// </summary>
        public Visibility DetailVisiblity { get; set; } = Visibility.Collapsed;

        /// <summary>
        /// 第二个详情显示控制
        /// </summary>
        public Visibility SecondIsShow { get; set; }

        /// <summary>
        /// 购按钮控制
        /// </summary>
        public Visibility ButtonIsShow { get; set; }
        /// <summary>
        /// Parsed from a hex colour string for each new instance; the as cast leaves it null if the
        /// converter returns something other than a Brush.
        /// </summary>
        public Brush ButtonColor { get; set; } = new BrushConverter().ConvertFromString("#007DFF") as Brush;
    }
}
