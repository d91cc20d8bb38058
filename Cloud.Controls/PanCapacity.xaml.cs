using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SyreBex.Controls
{
    /// <summary>
    /// 云空间容量控件
    /// </summary>
    public partial class PanCapacity : UserControl
    {
        public PanCapacity()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Colours the used part of the bar red when the space is full, blue otherwise.
        /// </summary>
        public void ChangeGradientStopColor(bool isFull)
        {
            usedStart.Color = isFull ? Color.FromRgb(0xFF, 0x8A, 0x65) : Color.FromRgb(0x5C, 0xB8, 0xFF);
            usedEnd.Color = isFull ? Color.FromRgb(0xE8, 0x40, 0x26) : Color.FromRgb(0x00, 0x7D, 0xFF);
        }

        /// <summary>
        /// 容量加载完成: the figures replace the loading text. The bindings are two-way, so the
        /// usage model behind takes the same state.
        /// </summary>
        public void LoadingCapacityCompleted()
        {
            loading.SetCurrentValue(VisibilityProperty, Visibility.Collapsed);
            usage.SetCurrentValue(VisibilityProperty, Visibility.Visible);
        }
    }
}
