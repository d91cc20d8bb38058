/*
 * Lets a window open one of its popups by type, with extra arguments, and close it.
 */
using SyreBex.Common.Enum;
using System.Windows;

namespace SyreBex.Interface
{
    /// <summary>
    /// 弹出和关闭窗口自己的弹框
    /// </summary>
    public interface IPopupOperate
    {
        Window CreatePopup(PopupType.PopupEnum popupType, params object[] param);

        void ClosePopup();
    }
}
