using System.Diagnostics;
using SyreBex.Common.Mvvm;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 导出结果提示：AllString 为整句提示，其中的 LinkString 部分显示为打开 FilePath 所在文件夹的链接
    /// </summary>
    public class TipsViewModel : BindableBase
    {
        private string _allString;
        private string _linkString;

        public TipsViewModel()
        {
            OpenFolderCommand = new RelayCommand(OpenFolder);
        }

        /// <summary>
        /// 整句提示
        /// </summary>
        public string AllString
        {
            get { return _allString; }
            set
            {
                SetProperty(ref _allString, value);
                OnPropertyChanged("MessageString");
            }
        }

        /// <summary>
        /// 链接文字，没有链接时为 null
        /// </summary>
        public string LinkString
        {
            get { return _linkString; }
            set
            {
                SetProperty(ref _linkString, value);
                OnPropertyChanged("MessageString");
            }
        }

        /// <summary>
        /// 导出的文件
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// The sentence without its link part, e.g. "Contacts exported. " before the link "Open folder".
        /// </summary>
        public string MessageString
        {
            get
            {
                if (string.IsNullOrEmpty(AllString) || string.IsNullOrEmpty(LinkString))
                {
                    return AllString;
                }
                return AllString.Replace(LinkString, string.Empty);
            }
        }

        /// <summary>
        /// 打开文件所在文件夹并选中文件
        /// </summary>
        public RelayCommand OpenFolderCommand { get; private set; }

        private void OpenFolder()
        {
            Process.Start("explorer.exe", "/select,\"" + FilePath + "\"");
        }
    }
}
