using SyreBex.Controls;
using SyreBex.Interface;

namespace SyreBex
{
    /// <summary>
    /// LoadingBoxWindow.xaml 的交互逻辑：等待框，标题为 Title；LoadingBoxWithCountWindow 另外显示进度数
    /// </summary>
    public partial class LoadingBoxWindow : CommonWindow, IClosed
    {
        public LoadingBoxWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The close button does nothing: whoever opened the box closes it when the work is done.
        /// </summary>
        public void ClosedWindow()
        {
        }
    }
}
