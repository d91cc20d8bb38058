/*
 * Capacity promotion popup whose one button closes it and opens the purchase-space window with no
 * extra address parameter.
 */
using SyreBex.Controls;
using SyreBex.Global;
using System.Windows;

namespace SyreBex
{
    /// <summary>
    /// PCAdvertisement.xaml 的交互逻辑：容量活动弹窗的简单替身，只有一个打开购买空间页的按钮（活动内容不显示）
    /// </summary>
    public partial class PCAdvertisement : CommonWindow
    {
        public PCAdvertisement()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
            // When App is null, the popup just closes.
            AppManager.Instance.App?.ShowPurchaseSpaceWindow("");
        }
    }
}
