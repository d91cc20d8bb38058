/*
 * Holds the notice detail window's content in a fixed model. The link command can be replaced
 * later with change notification, so the button binding updates when a link is assigned or
 * cleared.
 */
using SyreBex.Common.Mvvm;
using SyreBex.Model;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 通知详情窗口的视图模型：内容由主窗口按通知配置填入
    /// </summary>
    public class NoticeDetailViewModel : BindableBase
    {
        private RelayCommand _gotoCommand;

        /// <summary>
        /// 模型
        /// </summary>
        public NoticeDetailModel Model { get; } = new NoticeDetailModel();

        /// <summary>
        /// 打开详情链接；没有链接时为 null
        /// </summary>
        public RelayCommand GotoCommand
        {
            get { return _gotoCommand; }
            set { SetProperty(ref _gotoCommand, value); }
        }
    }
}
