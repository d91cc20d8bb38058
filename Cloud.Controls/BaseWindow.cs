using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SyreBex.Controls
{
    /// <summary>
    /// 一级窗口基类 (the main and sign-in windows): a borderless window that draws its own title bar
    /// (Themes/Generic.xaml). The title bar moves the window when dragged and maximizes it when
    /// double-clicked; its buttons minimize, maximize or restore (while the window can be resized)
    /// and close it.
    /// </summary>
    public class BaseWindow : Window
    {
        public static readonly DependencyProperty WindowLeftTitleBrushProperty = DependencyProperty.Register(
            nameof(WindowLeftTitleBrush), typeof(Brush), typeof(BaseWindow));

        public static readonly DependencyProperty WindowTitleSpliterBorderBrushProperty = DependencyProperty.Register(
            nameof(WindowTitleSpliterBorderBrush), typeof(Brush), typeof(BaseWindow));

        static BaseWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BaseWindow), new FrameworkPropertyMetadata(typeof(BaseWindow)));
        }

        /// <summary>
        /// 标题栏左边部分的背景
        /// </summary>
        public Brush WindowLeftTitleBrush
        {
            get { return (Brush)GetValue(WindowLeftTitleBrushProperty); }
            set { SetValue(WindowLeftTitleBrushProperty, value); }
        }

        /// <summary>
        /// 标题栏下分隔线的颜色 (null: no line)
        /// </summary>
        public Brush WindowTitleSpliterBorderBrush
        {
            get { return (Brush)GetValue(WindowTitleSpliterBorderBrushProperty); }
            set { SetValue(WindowTitleSpliterBorderBrushProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            OnClick("PART_Minimize", () => WindowState = WindowState.Minimized);
            OnClick("PART_Maximize", () =>
                WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized);
            OnClick("PART_Close", CloseButton_Click);
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        public void ClosedWindow()
        {
            Close();
        }

        /// <summary>
        /// A window of the program that keeps its IClosed contract decides itself what its close
        /// button does; any other window just closes.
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
                ClosedWindow();
            }
        }

        private void OnClick(string part, Action action)
        {
            if (GetTemplateChild(part) is Button button)
            {
                button.Click += (s, e) => action();
            }
        }
    }
}
