using SyreBex.Common.Enum;
using System;

namespace SyreBex.Interface
{
    /// <summary>
    /// 联系人导出：门户页的联系人业务类经主窗口询问导出文件，并显示导出中和导出结果的弹框
    /// </summary>
    public interface IContactsManager
    {
        /// <summary>
        /// 询问导出文件，确定时以所选路径回调
        /// </summary>
        void ShowExportFolderBrowserDialog(Action<string> callBack);

        /// <summary>
        /// 显示导出弹框（导出中、成功或失败），folderPath 为导出文件
        /// </summary>
        void ExportLoading(PopupType.PopupEnum popupType, string folderPath);
    }
}
