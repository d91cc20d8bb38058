/*
 * A message-box-style dialog view model. It is built from a title, message, icon kind and button
 * set, and stores these in a PopupDialogWindowModel for the view to bind to. Each button command
 * sets Result and then broadcasts "PopupDialogWindowCloseCommand" through Messenger, so whatever
 * listens to that key closes the window. The caller reads Result afterwards. Escape and the X
 * button map to a dismissal result that depends on the button set. The parameterless constructor
 * builds only the model and leaves every command null.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SyreBex.Common.Mvvm;
using SyreBex.Model;

namespace SyreBex.ViewModel
{
    public class PopupDialogWindowViewModel : BindableBase
    {
        /// <summary>
        /// Only the model is created here. All commands stay null, so buttons bound to them have no
        /// effect.
        /// </summary>
        public PopupDialogWindowViewModel()
        {
            Model = new PopupDialogWindowModel();
        }

        /// <summary>
        /// 模型
        /// </summary>
        public PopupDialogWindowModel Model { get; set; }


        /// <summary>
        /// 结果
        /// </summary>
        public MessageBoxResult Result { get; set; }

        /// <summary>
        /// 点击确定命令
        /// </summary>
        public RelayCommand ClickOkCommand { get; set; }

        /// <summary>
        /// 点击是命令
        /// </summary>
        public RelayCommand ClickYesCommand { get; set; }

        /// <summary>
        /// 点击否命令
        /// </summary>
        public RelayCommand ClickNoCommand { get; set; }

        /// <summary>
        /// 点击取消命令
        /// </summary>
        public RelayCommand ClickCancelCommand { get; set; }

        /// <summary>
        /// 点击Esc命令
        /// </summary>
        public RelayCommand EscapeCommand { get; set; }

        /// <summary>
        /// 点击关闭命令
        /// </summary>
        public RelayCommand CloseCommand { get; set; }

        /// <summary>
        /// 关闭弹出框命令
        /// </summary>
        public RelayCommand PopupDialogWindowCloseCommand { get; set; }

        /// <summary>
        /// 自定义构造函数，参数为弹出框需要显示的信息
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="image"></param>
        /// <param name="buttonOption"></param>
        public PopupDialogWindowViewModel(string title, string message, MessageBoxImage image,
            MessageBoxButton buttonOption)
        {
            Model = new PopupDialogWindowModel();
            // Each command is bound to the method of the same meaning below.
            ClickOkCommand = new RelayCommand(ClickOk);
            ClickYesCommand = new RelayCommand(ClickYes);
            ClickNoCommand = new RelayCommand(ClickNo);
            ClickCancelCommand = new RelayCommand(ClickCancel);
            EscapeCommand = new RelayCommand(Escape);
            CloseCommand = new RelayCommand(Close);
            PopupDialogWindowCloseCommand = new RelayCommand(PopupDialogWindowClose);

            // The title, message and button set go straight into the model. The icon kind is
            // turned into a geometry and brush by SetImageSource.
            Model.Title = title;
            Model.Message = message;
            Model.ButtonOption = buttonOption;


            //根据图片信息选取图片资源
            SetImageSource(image);
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public void PopupDialogWindowClose()
        {
             // Nothing is closed here directly. The notification is keyed by this exact string,
             // and the listener registered under that key does the closing.
             Messenger.Instance().Notify("PopupDialogWindowCloseCommand");
        }

        /// <summary>
        /// 点击OK执行的方法
        /// </summary>
        public void ClickOk()
        {
            // Result is set before the close notification, so it is already in place when the
            // close is handled.
            Result = MessageBoxResult.OK;
            PopupDialogWindowClose();
        }

        /// <summary>
        /// 点击YES执行的方法
        /// </summary>
        public void ClickYes()
        {
            Result = MessageBoxResult.Yes;
            PopupDialogWindowClose();
        }

        /// <summary>
        /// 点击NO执行的方法
        /// </summary>
        public void ClickNo()
        {
            Result = MessageBoxResult.No;
            PopupDialogWindowClose();
        }

        /// <summary>
        /// 点击取消执行的方法
        /// </summary>
        public void ClickCancel()
        {
            Result = MessageBoxResult.Cancel;
            PopupDialogWindowClose();
        }

        /// <summary>
        /// 按下Esc键执行的方法
        /// </summary>
        public void Escape()
        {
            //根据按钮样式设置相应的返回值  
            switch (Model.ButtonOption)
            {
                // OK-only maps to OK. Sets with Cancel map to Cancel, and Yes/No maps to No.
                case MessageBoxButton.OK:
                    Result = MessageBoxResult.OK;
                    PopupDialogWindowClose();
                    break;
                case MessageBoxButton.OKCancel:
                    Result = MessageBoxResult.Cancel;
                    PopupDialogWindowClose();
                    break;
                case MessageBoxButton.YesNo:
                    Result = MessageBoxResult.No;
                    PopupDialogWindowClose();
                    break;
                case MessageBoxButton.YesNoCancel:
                    Result = MessageBoxResult.Cancel;
                    PopupDialogWindowClose();
                    break;
                // Any other button value leaves Result unchanged and sends no close notification,
                // so Escape does nothing.
                default:
                    break;
            }
        }

        /// <summary>
        /// 点击X执行的方法
        /// </summary>
        public void Close()
        {
            //根据按钮样式设置X按钮退出时对应的返回值
            if (Result == MessageBoxResult.None)
            {
                // Only a dialog closed without a button click gets a result filled in here. After
                // ClickYes, for example, Result is already Yes and stays Yes. This method sends no
                // close notification itself.
                switch (Model.ButtonOption)
                {
                    case MessageBoxButton.OK:
                        Result = MessageBoxResult.OK;
                        break;
                    case MessageBoxButton.OKCancel:
                        Result = MessageBoxResult.Cancel;
                        break;
                    case MessageBoxButton.YesNo:
                        Result = MessageBoxResult.No;
                        break;
                    case MessageBoxButton.YesNoCancel:
                        Result = MessageBoxResult.Cancel;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 设置图片资源
        /// </summary>
        /// <param name="image"></param>
        private void SetImageSource(MessageBoxImage image)
        {
            switch (image)
            {
                // Information uses the success geometry and color, Error and Warning share the
                // warning pair, and other kinds such as Question leave the model's icon unset.
                case MessageBoxImage.Information:
                    Model.MessageImageSource = Application.Current.FindResource("Svg_Transfer_Success") as Geometry;
                    Model.IconColor =  Application.Current.FindResource("SuccessColor") as SolidColorBrush;
                    break;
                case MessageBoxImage.Error:
                case MessageBoxImage.Warning:
                    Model.MessageImageSource = 
                        Application.Current.FindResource("Svg_Prompt_Warn") as GeometryGroup;
                    Model.IconColor = Application.Current.FindResource("WarningBrush") as SolidColorBrush;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 删除对象方法
        /// </summary>
        /// <param name="hObject"></param>
        /// <returns></returns>
        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// 将Icon类型转换为ImageSource类型
        /// </summary>
        /// <param name="icon"></param>
        /// <returns></returns>
        private ImageSource ToImageSource(System.Drawing.Icon icon)
        {
            // ToBitmap followed by GetHbitmap produces a GDI bitmap handle owned by this method.
            // CreateBitmapSourceFromHBitmap builds a new WPF bitmap from it, so the handle is
            // released straight away.
            IntPtr iconHandle = icon.ToBitmap().GetHbitmap();
            ImageSource imageSource = Imaging.CreateBitmapSourceFromHBitmap(iconHandle, IntPtr.Zero, Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
            // DeleteObject is declared with SetLastError, so the Win32Exception built here picks
            // up the failing call's error code.
            if (!DeleteObject(iconHandle))
            {
                throw new System.ComponentModel.Win32Exception();
            }

            return imageSource;
        }
    }
}
