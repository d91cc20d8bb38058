/*
 * Wraps the popup-kind enum in a static class that has no other members, so code names the kinds
 * as PopupType.PopupEnum members.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 弹窗类型
    /// </summary>
    public static class PopupType
    {
        /// <summary>
        /// 主窗口和登录窗口 CreatePopup 创建的弹窗
        /// </summary>
        public enum PopupEnum
        {
            /// <summary>
            /// Members take implicit values 0 to 10 in declaration order.
            /// </summary>
            LoadingBox,
            TipsWindow,
            TipsFailWindow,
            RetryLoadNotice,
            NetSkipNotice,
            CloudSpace,
            PurchaseSpace,
            ModuleNotVaildLogin,
            SystemException,
            ExportVcf_Loading,
            AccountExitsPopup
        }
    }
}
