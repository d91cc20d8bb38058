using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 消息框的视图模型：按下的按钮记在 Result 中，并请求视图关闭
    /// </summary>
    public class MessageBoxWindowViewModel : BindableBase
    {
        private bool _isChecked;

        public MessageBoxWindowViewModel(string message, string title, MessageBoxButton buttonOption, MessageBoxImage image)
        {
            Model = new MessageBoxWindowModel
            {
                Message = message,
                Title = title,
                ButtonOption = buttonOption,
                OkVisibility = Visibility.Visible,
                // Only the OK-only box hides the cancel button.
                CancelVisibility = buttonOption == MessageBoxButton.OK ? Visibility.Collapsed : Visibility.Visible
            };
            SetImageSource(image);
            OkCommand = new RelayCommand(() => Choose(MessageBoxResult.OK));
            CancelCommand = new RelayCommand(() => Choose(MessageBoxResult.Cancel));
            CloseRequest = new InteractionRequest<Notification>();
        }

        /// <summary>
        /// 模型
        /// </summary>
        public MessageBoxWindowModel Model { get; private set; }

        /// <summary>
        /// 结果，关闭前为 None
        /// </summary>
        public MessageBoxResult Result { get; set; }

        /// <summary>
        /// 复选框的文字
        /// </summary>
        public string CheckContent { get; set; }

        /// <summary>
        /// 复选框是否勾选
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set { SetProperty(ref _isChecked, value); }
        }

        /// <summary>
        /// 确定
        /// </summary>
        public RelayCommand OkCommand { get; private set; }

        /// <summary>
        /// 取消
        /// </summary>
        public RelayCommand CancelCommand { get; private set; }

        /// <summary>
        /// 请求视图关闭
        /// </summary>
        public InteractionRequest<Notification> CloseRequest { get; private set; }

        /// <summary>
        /// The box has closed: closing it without a button counts as Cancel, and a shown check box
        /// leaves its choice in ShareData.isChooseNotRemind (1 when ticked).
        /// </summary>
        public void Closed()
        {
            if (Result == MessageBoxResult.None)
            {
                Result = MessageBoxResult.Cancel;
            }
            if (Model.CheckVisibility == Visibility.Visible)
            {
                ShareData.isChooseNotRemind = IsChecked ? 1 : 0;
            }
        }

        private void Choose(MessageBoxResult result)
        {
            Result = result;
            CloseRequest.Raise(new Notification { Method = "Closed" });
        }

        /// <summary>
        /// The system icon of the image kind; None and unknown kinds show no icon.
        /// </summary>
        private void SetImageSource(MessageBoxImage image)
        {
            Icon icon;
            switch (image)
            {
                case MessageBoxImage.Error:
                    icon = SystemIcons.Error;
                    break;
                case MessageBoxImage.Warning:
                    icon = SystemIcons.Warning;
                    break;
                case MessageBoxImage.Information:
                    icon = SystemIcons.Information;
                    break;
                case MessageBoxImage.Question:
                    icon = SystemIcons.Question;
                    break;
                default:
                    return;
            }
            Model.MessageImageSource = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
