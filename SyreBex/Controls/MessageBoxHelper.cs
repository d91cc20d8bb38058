/*
 * Builds a MessageBoxWindowViewModel and shows it in a MessageBoxWindow. Each public method fills
 * the view model through Create, then sets the check box, button style and default button as its
 * case needs. Show opens the window modally and returns viewModel.Result after the window closes,
 * whereas MessageShowTips opens it without blocking. CreateWindow decides ownership and placement
 * for every box.
 */
using SyreBex.Common.Enum;
using SyreBex.ViewModel;
using System.Windows;
using System.Windows.Media;

namespace SyreBex.Controls
{
    /// <summary>
    /// 消息框：显示 MessageBoxWindow 并返回按下的按钮（关闭按钮为 Cancel）。
    /// closeVisibility is the box's close button, checkVisibility its check box (whose choice ends
    /// in ShareData.isChooseNotRemind), topmost keeps it above other windows.
    /// </summary>
    public static class MessageBoxHelper
    {
        /// <summary>
        /// 普通提示（信息图标，只有确定）
        /// </summary>
        public static MessageBoxResult MessageNormal(Window owner, string message, string btnOkContent, string title = "", Visibility closeVisibility = Visibility.Collapsed)
        {
            // Never topmost, with no check box and no style applied.
            return Show(owner, Create(message, title, MessageBoxButton.OK, MessageBoxImage.Information, btnOkContent, null, closeVisibility), false);
        }

        /// <summary>
        /// 无图标提示（只有确定）
        /// </summary>
        public static MessageBoxResult MessageNone(Window owner, string message, string btnOkContent, string title = "", Visibility closeVisibility = Visibility.Collapsed)
        {
            return Show(owner, Create(message, title, MessageBoxButton.OK, MessageBoxImage.None, btnOkContent, null, closeVisibility), false);
        }

        /// <summary>
        /// 错误提示（错误图标，只有确定）
        /// </summary>
        public static MessageBoxResult MessageError(Window owner, string message, string btnOkContent, string title = "", Visibility closeVisibility = Visibility.Collapsed,
            Visibility checkVisibility = Visibility.Collapsed, bool topmost = false)
        {
            // Create does not set the check box, so it is set here on the returned model.
            var viewModel = Create(message, title, MessageBoxButton.OK, MessageBoxImage.Error, btnOkContent, null, closeVisibility);
            viewModel.Model.CheckVisibility = checkVisibility;
            // topmost is passed through, so an error box can stay above other windows.
            return Show(owner, viewModel, topmost);
        }

        /// <summary>
        /// 确定/取消
        /// </summary>
        public static MessageBoxResult MessageOKCancel(Window owner, string message, string btnOkContent, string btnCancelContent)
        {
            // Empty title and no close button shown, so the box offers only OK and Cancel.
            return Show(owner, Create(message, string.Empty, MessageBoxButton.OKCancel, MessageBoxImage.None, btnOkContent, btnCancelContent, Visibility.Collapsed), false);
        }

        /// <summary>
        /// 确定/取消，确定按钮为红色（退出、退出登录等）
        /// </summary>
        public static MessageBoxResult MessageOKCancelRedButton(Window owner, string message, string title, string btnOkContent, string btnCancelContent,
            Visibility closeVisibility, Visibility checkVisibility, MessageBoxStyle style = MessageBoxStyle.Default)
        {
            var viewModel = Create(message, title, MessageBoxButton.OKCancel, MessageBoxImage.None, btnOkContent, btnCancelContent, closeVisibility);
            viewModel.Model.CheckVisibility = checkVisibility;
            // SetStyle runs before the colour line below, so the red brush replaces any orange one
            // from orangeButton. Only the default-button part of style takes effect here.
            SetStyle(viewModel, style);
            viewModel.Model.OkButtonColor = new SolidColorBrush(Color.FromRgb(0xE8, 0x40, 0x26));
            return Show(owner, viewModel, false);
        }

        /// <summary>
        /// 确定/取消，按钮样式由 style 决定；checkContent 为复选框的文字
        /// </summary>
        public static MessageBoxResult MessageOKCancelSpButton(Window owner, string message, string title, string btnOkContent, string btnCancelContent,
            Visibility closeVisibility, Visibility checkVisibility, MessageBoxStyle style, bool isCancelDefault, bool topmost, string checkContent = null)
        {
            var viewModel = Create(message, title, MessageBoxButton.OKCancel, MessageBoxImage.None, btnOkContent, btnCancelContent, closeVisibility);
            viewModel.Model.CheckVisibility = checkVisibility;
            viewModel.CheckContent = checkContent;
            SetStyle(viewModel, style);
            // Set after SetStyle; when both YesDefault and isCancelDefault are given, both flags
            // reach the model.
            viewModel.Model.IsCancelDefault = isCancelDefault;
            return Show(owner, viewModel, topmost);
        }

        /// <summary>
        /// 带“不再提醒”复选框的消息框，isChecked 为复选框的初始状态
        /// </summary>
        public static MessageBoxResult ShowWithCheckBox(Window owner, string message, string title, MessageBoxButton button, MessageBoxImage image,
            string btnOkContent, string btnCancelContent, Visibility closeVisibility, Visibility checkVisibility, bool isChecked, MessageBoxStyle style,
            bool isCancelDefault, bool topmost)
        {
            var viewModel = Create(message, title, button, image, btnOkContent, btnCancelContent, closeVisibility);
            viewModel.Model.CheckVisibility = checkVisibility;
            // Read from the application resource Prompt_NoLonger. FindResource throws if the key
            // is missing, and a non-string value becomes null through as.
            viewModel.CheckContent = Application.Current.FindResource("Prompt_NoLonger") as string;
            viewModel.IsChecked = isChecked;
            SetStyle(viewModel, style);
            viewModel.Model.IsCancelDefault = isCancelDefault;
            return Show(owner, viewModel, topmost);
        }

        /// <summary>
        /// 不阻塞的提示框：显示后立即返回窗口，调用方之后从其 MessageBoxWindowViewModel 读取结果
        /// </summary>
        public static MessageBoxWindow MessageShowTips(Window owner, string message, string title, string btnOkContent, Visibility closeVisibility)
        {
            // Tips boxes are never topmost.
            MessageBoxWindow window = CreateWindow(owner, Create(message, title, MessageBoxButton.OK, MessageBoxImage.Information, btnOkContent, null, closeVisibility), false);
            // The returned window lets the caller close it or watch Closed; MessageBoxWindow
            // settles the result when it closes.
            window.Show();
            return window;
        }

        private static MessageBoxWindowViewModel Create(string message, string title, MessageBoxButton button, MessageBoxImage image,
            string btnOkContent, string btnCancelContent, Visibility closeVisibility)
        {
            // The constructor takes message, title, buttons and icon; the button texts and
            // close-button visibility go onto Model. A null btnCancelContent is stored as it is,
            // as in the OK-only boxes.
            var viewModel = new MessageBoxWindowViewModel(message, title, button, image);
            viewModel.Model.BtnOKContent = btnOkContent;
            viewModel.Model.BtnCancelContent = btnCancelContent;
            viewModel.Model.BtnCloseVisibility = closeVisibility;
            return viewModel;
        }

        /// <summary>
        /// YesDefault makes OK the default button; orangeButton paints it orange.
        /// </summary>
        private static void SetStyle(MessageBoxWindowViewModel viewModel, MessageBoxStyle style)
        {
            // Assigned on every call, so any style other than YesDefault sets IsYesDefault to
            // false.
            viewModel.Model.IsYesDefault = style == MessageBoxStyle.YesDefault;
            // Default and YesDefault leave the OK button colour as it is.
            if (style == MessageBoxStyle.orangeButton)
            {
                viewModel.Model.OkButtonColor = new SolidColorBrush(Color.FromRgb(0xFA, 0x64, 0x00));
            }
        }

        private static MessageBoxResult Show(Window owner, MessageBoxWindowViewModel viewModel, bool topmost)
        {
            // ShowDialog blocks until the window closes, and MessageBoxWindow.OnClosed has the
            // view model settle Result first, so Result is ready when read.
            CreateWindow(owner, viewModel, topmost).ShowDialog();
            return viewModel.Result;
        }

        /// <summary>
        /// A box is centred on a shown owner, otherwise on the screen.
        /// </summary>
        private static MessageBoxWindow CreateWindow(Window owner, MessageBoxWindowViewModel viewModel, bool topmost)
        {
            var window = new MessageBoxWindow { DataContext = viewModel, Topmost = topmost };
            // A null or hidden owner is not used.
            if (owner != null && owner.IsVisible)
            {
                window.Owner = owner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            return window;
        }
    }
}
