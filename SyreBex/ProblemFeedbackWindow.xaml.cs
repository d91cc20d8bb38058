/*
 * Feedback window: the view model gathers and sends the report, while this code supplies a picture
 * picker and reacts to the outcome. Success closes the window and a server failure shows an error
 * box. Both are posted through the Dispatcher so the window is touched on its own thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using SyreBex.Controls;
using SyreBex.Model;
using SyreBex.ViewModel;

namespace SyreBex
{
    /// <summary>
    /// 问题反馈窗口：描述、频率、联系方式、图片附件与日志由 ProblemFeedbackWindowViewModel 上传；发送成功或取消时关闭
    /// </summary>
    public partial class ProblemFeedbackWindow : CommonWindow
    {
        private readonly ProblemFeedbackWindowViewModel _viewModel;

        public ProblemFeedbackWindow()
        {
            InitializeComponent();
            _viewModel = new ProblemFeedbackWindowViewModel();
            _viewModel.AddPicAction += AddPicture;
            _viewModel.CommitProblemFeedbackAction += result => Dispatcher.BeginInvoke(new Action(Close));
            _viewModel.ProblemFeedbackErrorAction += () => Dispatcher.BeginInvoke(new Action(() =>
                PopupDialogHelper.MessageError(this, FindResource("Error_FailedServer").ToString())));
            DataContext = _viewModel;
        }

        /// <summary>
        /// 选择图片附件，加在已选的后面
        /// </summary>
        private void AddPicture()
        {
            var dialog = new OpenFileDialog { Multiselect = true, Filter = "Images|*.jpg;*.jpeg;*.png;*.bmp;*.gif" };
            if (dialog.ShowDialog(this) == true)
            {
                // Builds a new list from the current one, or from an empty list when it is null,
                // then assigns it so the setter runs and bindings see the change. Picking again
                // appends, and the same file can be added twice.
                var pictures = new List<FileSimpleInfo>(_viewModel.LstPicturePath ?? new List<FileSimpleInfo>());
                pictures.AddRange(dialog.FileNames.Select(f => new FileSimpleInfo { fileName = Path.GetFileName(f), filePath = f }));
                _viewModel.LstPicturePath = pictures;
            }
        }
    }
}
