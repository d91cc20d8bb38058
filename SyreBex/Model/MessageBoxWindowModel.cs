/*
 * Holds the bindable state of a message-box window: title and message, the button set and which
 * button is the default, button captions and the OK colour, an icon, and visibility switches for
 * the buttons, the close button, CheckVisibility and the title bar. Every property writes a
 * private field through BindableBase.SetProperty. The properties are not linked to each other:
 * setting ButtonOption changes no visibility or default flag, so whoever fills the model must set
 * them to match.
 */
using SyreBex.Common.Mvvm;
using System.Windows;
using System.Windows.Media;

namespace SyreBex.Model
{
    /// <summary>
    /// MessageBoxW类对应的数据连接模型类
    /// </summary>
    public class MessageBoxWindowModel : BindableBase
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

        /// <summary>
        /// ButtonOption holds a WPF MessageBoxButton value and starts at OK, the enum's zero
        /// member.
        /// </summary>
        public MessageBoxButton ButtonOption
        {
            get { return _buttonOption; }
            set { SetProperty(ref _buttonOption, value); }
        }

        /// <summary>
        /// 显示设置图标
        /// </summary>
        private ImageSource _messageImageSource;

        public ImageSource MessageImageSource
        {
            get { return _messageImageSource; }
            set { SetProperty(ref _messageImageSource, value); }
        }

        /// <summary>
        /// 设置【是】按钮显示状态
        /// </summary>
        private Visibility _yesNoVisibility;

        /// <summary>
        /// Visibility's zero member is Visible, so this field, _cancelVisibility and _okVisibility
        /// all start visible; hiding a button needs an explicit Collapsed or Hidden.
        /// </summary>
        public Visibility YesNoVisibility
        {
            get { return _yesNoVisibility; }
            set { SetProperty(ref _yesNoVisibility, value); }
        }

        /// <summary>
        /// 设置【取消】按钮显示状态
        /// </summary>
        private Visibility _cancelVisibility;		

        public Visibility CancelVisibility
        {
            get { return _cancelVisibility; }
            set { SetProperty(ref _cancelVisibility, value); }
        }

        /// <summary>
        /// 设置【确定】按钮显示状态
        /// </summary>
        private Visibility _okVisibility;		

        public Visibility OkVisibility
        {
            get { return _okVisibility; }
            set { SetProperty(ref _okVisibility, value); }
        }

        /// <summary>
        /// 是否默认是【是】
        /// </summary>
        private bool _isYesDefault;

        /// <summary>
        /// IsYesDefault, IsNoDefault and IsCancelDefault are independent flags that all start
        /// false; nothing in this class stops more than one from being true at once, so callers
        /// must choose one.
        /// </summary>
        public bool IsYesDefault
        {
            get { return _isYesDefault; }
            set { SetProperty(ref _isYesDefault, value); }
        }

        /// <summary>
        /// 是否默认是【否】
        /// </summary>
        private bool _isNoDefault;

        public bool IsNoDefault
        {
            get { return _isNoDefault; }
            set { SetProperty(ref _isNoDefault, value); }
        }

        /// <summary>
        /// 是否默认是【取消】
        /// </summary>
        private bool _isCancelDefault;

        public bool IsCancelDefault
        {
            get { return _isCancelDefault; }
            set { SetProperty(ref _isCancelDefault, value); }
        }

        /// <summary>
        /// ok按钮的内容
        /// </summary>
        private string _btnOKContent;

        public string BtnOKContent
        {
            get { return _btnOKContent; }
            set { SetProperty(ref _btnOKContent, value); }
        }

        /// <summary>
        /// 取消按钮的内容
        /// </summary>
        private string _btnCancelContent;

        public string BtnCancelContent
        {
            get { return _btnCancelContent; }
            set { SetProperty(ref _btnCancelContent, value); }
        }

        /// <summary>
        /// Unlike the button visibilities, this field and _checkVisibility start Collapsed, so the
        /// close button and the check element stay hidden until a caller shows them.
        /// </summary>
        private Visibility _btnCloseVisibility = Visibility.Collapsed;
        /// <summary>
        /// 控制关闭按钮的visible属性
        /// </summary>
        public Visibility BtnCloseVisibility
        {
            get { return _btnCloseVisibility; }
            set { SetProperty(ref _btnCloseVisibility, value); }
        }

        private Visibility _checkVisibility = Visibility.Collapsed;
        /// <summary>
        /// 控制是否提升
        /// </summary>
        public Visibility CheckVisibility
        {
            get { return _checkVisibility; }
            set { SetProperty(ref _checkVisibility, value); }
        }

        /// <summary>
        /// OK按钮颜色
        /// </summary>
        private Brush _okButtonColor = (Brush)(new BrushConverter().ConvertFromString("#007DFF"));
        /// <summary>
        /// The default brush is parsed from a hex colour string by BrushConverter as each instance
        /// is built, so that conversion runs once for every model created; assigning another brush
        /// replaces it.
        /// </summary>
        public Brush OkButtonColor
        {
            get { return _okButtonColor; }
            set { SetProperty(ref _okButtonColor, value); }
        }

        /// <summary>
        /// 控制是否显示title
        /// </summary>
        private Visibility _showTitleBar;
        /// <summary>
        /// ShowTitleBar starts Visible through the enum default, unlike BtnCloseVisibility.
        /// </summary>
        public Visibility ShowTitleBar
        {
            get { return _showTitleBar; }
            set { SetProperty(ref _showTitleBar, value); }
        }
    }
}
