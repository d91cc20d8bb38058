using System;
using System.Threading.Tasks;
using System.Windows;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Service.Static;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 主窗口模块栏：模块切换、加载状态、用户信息重试、顶部横幅、空间容量
    /// </summary>
    public class MainWindowIndexControlViewModel : BindableBase
    {
        private Visibility _loadingVisibility = Visibility.Collapsed;
        private Visibility _userInfoRetry = Visibility.Collapsed;
        private Visibility _topBanner = Visibility.Collapsed;
        private string _topBannerString;
        private bool _isModuleCanClick = true;

        public MainWindowIndexControlViewModel()
        {
            CapacityUsageModel = new CapacityUsageModel();
            ChangeModulesCommand = new RelayCommand<PageType>(p => ChangeModulesAction?.Invoke(p));
            RetryGetUserInfoCommand = new RelayCommand(() => RetryGetUserInfo?.Invoke());
        }

        public event Action<PageType> ChangeModulesAction;
        public event Action HideModuleItemloadingAction;
        public event Action<bool> ChangeGradientStopColorAction;
        public event Action RetryGetUserInfo;

        public RelayCommand<PageType> ChangeModulesCommand { get; private set; }

        public RelayCommand RetryGetUserInfoCommand { get; private set; }

        /// <summary>
        /// 空间容量（主窗口与容量窗口共用）
        /// </summary>
        public CapacityUsageModel CapacityUsageModel { get; private set; }

        public Visibility LoadingVisibility
        {
            get { return _loadingVisibility; }
            set { SetProperty(ref _loadingVisibility, value); }
        }

        public Visibility UserInfoRetry
        {
            get { return _userInfoRetry; }
            set { SetProperty(ref _userInfoRetry, value); }
        }

        public Visibility TopBanner
        {
            get { return _topBanner; }
            set { SetProperty(ref _topBanner, value); }
        }

        public string TopBannerString
        {
            get { return _topBannerString; }
            set { SetProperty(ref _topBannerString, value); }
        }

        public bool IsModuleCanClick
        {
            get { return _isModuleCanClick; }
            set { SetProperty(ref _isModuleCanClick, value); }
        }

        public void HideModuleItemloading()
        {
            LoadingVisibility = Visibility.Collapsed;
            HideModuleItemloadingAction?.Invoke();
        }

        /// <summary>
        /// 后台刷新用户空间，成功后重建容量数据
        /// </summary>
        public void RunAsyncRefreshUserSpace()
        {
            Task.Run(() =>
            {
                if (UserSpaceManager.QuerySpace(false) != null)
                {
                    ReInitCloudData();
                }
            });
        }

        /// <summary>
        /// 按 ShareData 中的空间数据重建容量显示
        /// </summary>
        public void ReInitCloudData()
        {
            bool isFull = ShareData.AllSpace > 0 && ShareData.UsedSpace >= ShareData.AllSpace;
            CapacityUsageModel.AllStorage = ShareData.AllSpace;
            CapacityUsageModel.HasUsed = ShareData.UsedSpace;
            CapacityUsageModel.FullStatus = isFull ? Visibility.Visible : Visibility.Collapsed;
            CapacityUsageModel.Visibility = Visibility.Visible;
            CapacityUsageModel.ShowLoading = Visibility.Collapsed;
            ChangeGradientStopColorAction?.Invoke(isFull);
        }
    }
}
