/*
 * Holds bindable state for a popup dialog: title, message, button choice, an icon geometry with
 * its colour, and a loading flag. The icon and colour are taken from application resources while
 * the object is constructed, so a new dialog starts with those resource values until a caller
 * replaces them.
 */
using SyreBex.Common.Mvvm;
using System.Windows;
using System.Windows.Media;

namespace SyreBex.Model
{
    /// <summary>
    /// MessageBoxW类对应的数据连接模型类
    /// </summary>
    public class PopupDialogWindowModel : BindableBase
    {
        /// <summary>
        /// 标题
        /// </summary>
        private string _title;

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        /// <summary>
        /// 提示消息
        /// </summary>
        private string _message;

        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        /// <summary>
        /// 按钮显示属性
        /// </summary>
        private MessageBoxButton _buttonOption;

        public MessageBoxButton ButtonOption
        {
            get { return _buttonOption; }
            set { SetProperty(ref _buttonOption, value); }
        }

        /// <summary>
        /// 显示设置图标
        /// </summary>
        private Geometry _messageImageSource = Application.Current.FindResource("Svg_Transfer_Success") as Geometry;

        /// <summary>
        /// Construction needs Application.Current to be set and its resources to hold both keys
        /// used above: FindResource throws if a key is missing, and the as-cast leaves the field
        /// null if the resource has another type.
        /// </summary>
        public Geometry MessageImageSource
        {
            get { return _messageImageSource; }
            set { SetProperty(ref _messageImageSource, value); }
        }

        private SolidColorBrush _iconColor = Application.Current.FindResource("SuccessColor") as SolidColorBrush;

        public SolidColorBrush IconColor
        {
            get { return _iconColor; }
            set { SetProperty(ref _iconColor, value); }
        }

        /// <summary>
        /// 是否正在加载
        /// </summary>
        private bool _isLoading;

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }
    }
}
