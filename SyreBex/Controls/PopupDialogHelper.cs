/*
 * Shows modal, one-button dialogs in PopupDialogWindow and closes the current one when a
 * "PopupDialogWindowCloseCommand" message arrives. The static constructor registers that handler
 * once, before the first dialog is shown. Show keeps the open dialog in current while ShowDialog
 * blocks and then restores the earlier value, so with nested dialogs the close message reaches the
 * innermost.
 */
using SyreBex.Common.Mvvm;
using System.Windows;

namespace SyreBex.Controls
{
    /// <summary>
    /// 弹出框：显示一个只有确定按钮的 PopupDialogWindow，直到用户关闭
    /// </summary>
    public static class PopupDialogHelper
    {
        /// <summary>
        /// The dialog being shown; the view model's close request ("PopupDialogWindowCloseCommand")
        /// closes it.
        /// </summary>
        private static PopupDialogWindow current;

        static PopupDialogHelper()
        {
            // Closes whichever dialog current holds when the message arrives; when none is open it
            // does nothing.
            Messenger.Instance().Register("PopupDialogWindowCloseCommand", () => current?.Close());
        }

        /// <summary>
        /// 错误提示
        /// </summary>
        public static void MessageError(Window owner, string message)
        {
            Show(owner, message, MessageBoxImage.Error);
        }

        /// <summary>
        /// 普通提示
        /// </summary>
        public static void MessageNormal(Window owner, string message)
        {
            Show(owner, message, MessageBoxImage.Information);
        }

        private static void Show(Window owner, string message, MessageBoxImage image)
        {
            // The title comes from the Prompt_Title application resource and the only button is
            // OK.
            var window = new PopupDialogWindow
            {
                DataContext = new ViewModel.PopupDialogWindowViewModel(Application.Current.FindResource("Prompt_Title") as string, message, image, MessageBoxButton.OK)
            };
            // Placement follows the same rule as MessageBoxHelper: a visible owner is used,
            // otherwise the dialog is centred on the screen.
            if (owner != null && owner.IsVisible)
            {
                window.Owner = owner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            // A dialog opened from inside another becomes the close target while it is open, and
            // the outer one becomes the target again after it closes.
            PopupDialogWindow previous = current;
            current = window;
            // Blocks until the dialog closes, whether by the close message or by the user.
            window.ShowDialog();
            current = previous;
        }
    }
}
