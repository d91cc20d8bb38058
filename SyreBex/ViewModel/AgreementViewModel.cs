using System;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json.Linq;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Service;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 协议更新窗口: the user agrees to or declines the updated agreements that services names
    /// ("a", "b", "c" as AgreementInterface reports them); either answer is signed on the server.
    /// Agreeing closes with DialogResult true once the server took it; declining closes with false.
    /// </summary>
    public class AgreementViewModel
    {
        private readonly string services;

        /// <summary>
        /// 签署中，不再响应点击
        /// </summary>
        private bool signing;

        public AgreementViewModel(string title, string services)
        {
            Title = title;
            this.services = services;
            AgreeCommand = new RelayCommand(Agree);
            DisagreeCommand = new RelayCommand(Disagree);
        }

        /// <summary>
        /// 关闭窗口，结果在 DialogResult
        /// </summary>
        public event Action CloseWindowAction;

        /// <summary>
        /// 提示信息（MsgType "error" 为错误）
        /// </summary>
        public event EventHandler<AgreeMsgInfoModel> ShowMessage;

        /// <summary>
        /// 调整窗口高度
        /// </summary>
        public event Action<double> ChangeHeightAction;

        public string Title { get; private set; }

        /// <summary>
        /// 用户同意了协议
        /// </summary>
        public bool DialogResult { get; private set; }

        public RelayCommand AgreeCommand { get; private set; }

        public RelayCommand DisagreeCommand { get; private set; }

        private async void Agree()
        {
            if (signing)
            {
                return;
            }
            signing = true;
            JObject result = await Sign(true);
            signing = false;
            if ((string)result["errorCode"] == "0")
            {
                DialogResult = true;
                CloseWindowAction?.Invoke();
                return;
            }
            // 没有应答时 result 为空
            string message = (string)result["errorMessage"] ?? Application.Current.FindResource("NetSkipErrorNotice") as string;
            ShowMessage?.Invoke(this, new AgreeMsgInfoModel("error", message));
        }

        private async void Disagree()
        {
            if (signing)
            {
                return;
            }
            signing = true;
            await Sign(false);
            DialogResult = false;
            CloseWindowAction?.Invoke();
        }

        private Task<JObject> Sign(bool isAgree)
        {
            return AgreementInterface.Instance().SignAgreement(ShareData.UserInfo.AT, services, ShareData.UserInfo.CountryCode,
                ShareData.UserPropertiesShow.Language.ToLower(), isAgree);
        }
    }
}
