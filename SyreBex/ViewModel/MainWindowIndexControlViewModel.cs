/*
 * Backs the main window's module bar. Its commands only forward to events (module change,
 * user-info retry) that the owner handles, and its properties carry the loading, retry and banner
 * visibility. Capacity comes from ShareData: RunAsyncRefreshUserSpace queries space on a worker
 * thread, and ReInitCloudData copies the totals into the shared CapacityUsageModel and reports
 * whether space is full. SetCapacityLengths then fills per-category sizes and bar percentages from
 * a second background query. SetCapacityLengths always runs on a worker thread, and
 * ReInitCloudData does too when it is reached from RunAsyncRefreshUserSpace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
            // The commands hold no logic of their own. With no subscriber attached, a click does
            // nothing.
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

        /// <summary>
        /// Hides this bar's own loading indicator first, then lets subscribers hide theirs.
        /// </summary>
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
                // A null result from QuerySpace leaves the displayed capacity as it was.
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
            // Full only when a total is known: an AllSpace of 0 is never full, even with space
            // used. With 50 GB used of 50 GB, isFull is true.
            bool isFull = ShareData.AllSpace > 0 && ShareData.UsedSpace >= ShareData.AllSpace;
            CapacityUsageModel.AllStorage = ShareData.AllSpace;
            CapacityUsageModel.HasUsed = ShareData.UsedSpace;
            CapacityUsageModel.FullStatus = isFull ? Visibility.Visible : Visibility.Collapsed;
            CapacityUsageModel.Visibility = Visibility.Visible;
            CapacityUsageModel.ShowLoading = Visibility.Collapsed;
            ChangeGradientStopColorAction?.Invoke(isFull);
            // The per-category breakdown is queried separately in the background, so the totals
            // above can show before the bar lengths are set.
            Task.Run(() => SetCapacityLengths(UserSpaceManager.QuerySpaceItems()));
        }

        /// <summary>
        /// 容量条：各类已用空间（图库、备份、云盘、家庭共享，其余服务为应用数据）各占总空间的百分比为其长度，空闲部分为 EmptyLenStar
        /// </summary>
        private void SetCapacityLengths(List<CloudSpaceItem> items)
        {
            long all = ShareData.AllSpace;
            // Without items or a positive total, the previous lengths stay. The positive check
            // also keeps the divisions below from dividing by a zero total.
            if (items == null || all <= 0)
            {
                return;
            }
            // Sums the sizes of every item whose Icon is the given type. A type with no items
            // gives 0.
            Func<CloudSpaceType, long> sizeOf = type => items.Where(x => x.Icon == type).Sum(x => x.Size);
            var sizes = new Dictionary<string, long>
            {
                { "Gallery", sizeOf(CloudSpaceType.Gallery) },
                { "Backups", sizeOf(CloudSpaceType.CloudBackUp) },
                { "Collection", sizeOf(CloudSpaceType.CloudDisk) },
                { "FamilyData", sizeOf(CloudSpaceType.Family) }
            };
            // AppData is whatever the four named categories do not cover. For example, items
            // totalling 10 GB with 6 GB in those categories leave 4 GB.
            sizes["AppData"] = items.Sum(x => x.Size) - sizes.Values.Sum();
            // Each share is the size, clamped to 0..all, as a percentage of all. For example, 2 GB
            // of 8 GB gives 25.0, and a size above the total caps at 100.
            Func<string, double> share = key => Math.Min(Math.Max(sizes[key], 0), all) * 100.0 / all;
            var model = CapacityUsageModel;
            // The dictionary keeps truncated whole percentages, while the *Len properties below
            // keep the fractions. For example, 12.7 becomes 12 here.
            model.DicCapacityHorizontalValues = sizes.Keys.ToDictionary(x => x, x => (int)share(x));
            model.Gallery = sizes["Gallery"];
            model.Backups = sizes["Backups"];
            model.Collection = sizes["Collection"];
            model.AppData = sizes["AppData"];
            model.FamilyData = sizes["FamilyData"];
            model.GalleryLen = share("Gallery");
            model.BackupsLen = share("Backups");
            model.CollectionLen = share("Collection");
            model.AppDataLen = share("AppData");
            model.FamilyLen = share("FamilyData");
            // The free part is what the five shares leave of 100, floored at 0 if the clamped
            // shares add up to more. For example, shares of 25, 10 and 5 leave 60 stars.
            model.EmptyLenStar = new GridLength(Math.Max(100 - sizes.Keys.Sum(share), 0), GridUnitType.Star);
        }
    }
}
