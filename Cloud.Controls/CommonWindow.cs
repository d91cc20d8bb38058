using System;
using System.Windows;
using System.Windows.Controls;

namespace SyreBex.Controls
{
    /// <summary>
    /// 二级窗口（对话框）基类: a borderless dialog with its title and a close button on top
    /// (Themes/Generic.xaml); dragging the title bar moves it. It sizes to its content and opens
    /// centred on its owner.
    /// </summary>
    public class CommonWindow : Window
    {
        static CommonWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CommonWindow), new FrameworkPropertyMetadata(typeof(CommonWindow)));
        }

        public CommonWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_Close") is Button close)
            {
                close.Click += (s, e) => CloseButton_Click();
            }
        }

        /// <summary>
        /// 在窗口的线程上执行 (and wait for it).
        /// </summary>
        public void Invoke(Action action)
        {
            Dispatcher.Invoke(action);
        }

        /// <summary>
        /// A window of the program that keeps its IClosed contract decides itself what its close
        /// button does (such as answering its dialog with false); any other window just closes.
        /// </summary>
        private void CloseButton_Click()
        {
            var closed = GetType().GetInterface("IClosed")?.GetMethod("ClosedWindow");
            if (closed != null)
            {
                closed.Invoke(this, null);
            }
            else
            {
                Close();
            }
        }
    }
}
