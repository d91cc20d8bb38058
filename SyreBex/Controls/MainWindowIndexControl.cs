/*
 * Module-bar panel whose background is a top-to-bottom gradient (angle 90) starting in white.
 * ChangeGradientStopColor retints only the bottom stop.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SyreBex.Controls
{
    /// <summary>
    /// 主窗口模块栏：承载各模块按钮，空间已满时背景渐变转为警示色
    /// </summary>
    public class MainWindowIndexControl : StackPanel
    {
        /// <summary>
        /// The end stop at offset 1 is kept in a field, so changing its colour updates the existing
        /// brush in place.
        /// </summary>
        private readonly GradientStop _stop = new GradientStop(Colors.White, 1);

        public MainWindowIndexControl()
        {
            Background = new LinearGradientBrush(new GradientStopCollection { new GradientStop(Colors.White, 0), _stop }, 90);
        }

        public void ChangeGradientStopColor(bool isFull)
        {
            // true sets the end stop to the warning colour and false sets it back to white.
            _stop.Color = isFull ? Color.FromRgb(0xFF, 0xE5, 0xE5) : Colors.White;
        }
    }
}
