/*
 * Drives a multi-page sync guide dialog that cycles through animated GIFs with back and forward
 * arrows, and reports the user's quit or sync-now choice. The constructor sets the initial step
 * visibilities, wires commands, fills the GIF list and then shows page 0. Both paging commands
 * keep GuideIndex between 0 and 3, then pick the picture for the current UI language and recompute
 * which arrows are visible. The quit and sync-now handlers each log an operation, raise their
 * event for the hosting window and clear the shared ShareData.OpenSyncWindowLoaded flag.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Service.OperationLog;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace SyreBex
{
    /// <summary>
    /// Exposes bindable visibilities, the current guide picture and commands; the view subscribes
    /// to OpenLaterAction and SaveAction to close itself.
    /// </summary>
    public class OpenGalvorioCloudSyncViewModel : BindableBase
    {
        /// <summary>
        /// 同步第一步
        /// </summary>
        private Visibility _syncFirstGuide = Visibility.Visible;

        public Visibility SyncFirstGuide
        {
            get
            {
                return _syncFirstGuide;
            }
            set
            {
                SetProperty(ref _syncFirstGuide, value);
            }
        }

        /// <summary>
        /// 同步第二步
        /// </summary>
        private Visibility _syncSecondGuide = Visibility.Collapsed;

        public Visibility SyncSecondGuide
        {
            get
            {
                return _syncSecondGuide;
            }
            set
            {
                SetProperty(ref _syncSecondGuide, value);
            }
        }

        /// <summary>
        /// 同步第三步
        /// </summary>
        private Visibility _syncThirdGuide = Visibility.Collapsed;

        public Visibility SyncThirdGuide
        {
            get
            {
                return _syncThirdGuide;
            }
            set
            {
                SetProperty(ref _syncThirdGuide, value);
            }
        }

        /// <summary>
        /// 同步第四步
        /// </summary>
        private Visibility _syncFourGuide = Visibility.Collapsed;

        public Visibility SyncFourGuide
        {
            get
            {
                return _syncFourGuide;
            }
            set
            {
                SetProperty(ref _syncFourGuide, value);
            }
        }

        /// <summary>
        /// 上翻显示
        /// </summary>
        private Visibility _openLeft = Visibility.Collapsed;

        public Visibility OpenLeft
        {
            get
            {
                return _openLeft;
            }
            set
            {
                SetProperty(ref _openLeft, value);
            }
        }

        /// <summary>
        /// 下翻显示
        /// </summary>
        private Visibility _openRight = Visibility.Collapsed;

        public Visibility OpenRight
        {
            get
            {
                return _openRight;
            }
            set
            {
                SetProperty(ref _openRight, value);
            }
        }

        /// <summary>
        /// Six pack URIs: Chinese pages at indexes 0 to 3, plus English replacements for pages 0
        /// and 2 at indexes 4 and 5.
        /// </summary>
        private ObservableCollection<string> _guideGifs;

        public ObservableCollection<string> GuideGifs
        {
            get { return _guideGifs; }
            set { _guideGifs = value; this.OnPropertyChanged("GuideGifs"); }
        }

        /// <summary>
        /// Current guide page, kept within 0..3 by the paging handlers.
        /// </summary>
        private int _guideIndex;

        public int GuideIndex
        {
            get { return _guideIndex; }
            set { _guideIndex = value; this.OnPropertyChanged("GuideIndex"); }
        }

        /// <summary>
        /// URI of the GIF currently shown, chosen by SwicthPicture from GuideIndex and the
        /// language.
        /// </summary>
        private string _selectedGuid;

        public string SelectedGuid
        {
            get { return _selectedGuid; }
            set { _selectedGuid = value; this.OnPropertyChanged("SelectedGuid"); }
        }
        /// <summary>
        /// 稍后提示
        /// </summary>
        public RelayCommand OpenLaterCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Raised by the quit handler so the owning window can close.
        /// </summary>
        public event Action OpenLaterAction;

        /// <summary>
        /// 立即同步
        /// </summary>
        public RelayCommand SaveInfoCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Raised by the sync-now handler so the owner can persist settings and close the dialog.
        /// </summary>
        public event Action SaveAction;

        /// <summary>
        /// Parameter is true for the forward arrow and false for the back arrow.
        /// </summary>
        public RelayCommand<bool> GuideChangeCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Jumps straight to a page, for example from page indicator dots.
        /// </summary>
        public RelayCommand<int> GuideIndexChangeCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// The list is assigned to the backing field before InitGuide, because SwicthPicture
        /// indexes it and would fail on a null list.
        /// </summary>
        public OpenGalvorioCloudSyncViewModel()
        {
            LoadIniData();

            //订阅指令 
            OpenLaterCommand = new RelayCommand(CloseWindow);
            SaveInfoCommand = new RelayCommand(SaveInfo);
            GuideChangeCommand = new RelayCommand<bool>(GuideChange);
            GuideIndexChangeCommand = new RelayCommand<int>(GuideIndexChange);

            _guideGifs = new ObservableCollection<string>() {
                "pack://application:,,,/Cloud.Controls;component/Images/oneGuideZh.gif",
                "pack://application:,,,/Cloud.Controls;component/Images/firstGuide.gif" ,
                "pack://application:,,,/Cloud.Controls;component/Images/secondGuideZh.gif",
                "pack://application:,,,/Cloud.Controls;component/Images/thirdGuide.gif",
                "pack://application:,,,/Cloud.Controls;component/Images/oneGuideEn.gif",
                "pack://application:,,,/Cloud.Controls;component/Images/secondGuideEn.gif"};
            InitGuide();
        }

        /// <summary>
        /// Out-of-range requests such as -1 or 4 are ignored, so GuideIndex and the arrow states
        /// stay unchanged.
        /// </summary>
        private void GuideIndexChange(int index)
        {
            if (index < 0 || index > 3) { return; }
            GuideIndex = index;
            SwicthPicture(GuideIndex);
            this.OpenLeft = GuideIndex == 0 ? Visibility.Collapsed : Visibility.Visible;
            // With six URIs, Count - 3 is 3, so the forward arrow hides on the last page.
            this.OpenRight = (GuideIndex == _guideGifs.Count - 3) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Resets to page 0, where only the forward arrow is visible.
        /// </summary>
        private void InitGuide()
        {
            this.GuideIndex = 0;
            SwicthPicture(GuideIndex);
            this.OpenLeft = Visibility.Collapsed;
            this.OpenRight = Visibility.Visible;
        }

        private void GuideChange(bool isRightButton)
        {
            // Stops at the ends: forward does nothing on page 3 and back does nothing on page 0.
            if (isRightButton && GuideIndex >= _guideGifs.Count - 3) { return; }
            if (!isRightButton && GuideIndex <= 0) { return; }
            // For example, forward from page 1 gives page 2; the arrow states are then recomputed,
            // so both show.
            GuideIndex = isRightButton ? GuideIndex + 1 : GuideIndex - 1;
            SwicthPicture(GuideIndex);
            this.OpenLeft = GuideIndex == 0 ? Visibility.Collapsed : Visibility.Visible;
            this.OpenRight = (GuideIndex == _guideGifs.Count - 3) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Selects by GuideIndex, not by the argument, so callers assign GuideIndex before calling.
        /// </summary>
        public void SwicthPicture(int index)
        {
            // Any language other than exactly "zh-CN" takes the English path below.
            if (ShareData.UserPropertiesShow.Language == "zh-CN")
            {
                SelectedGuid = _guideGifs[this.GuideIndex];
                return;
            }
            // English page 0 uses the English GIF at index 4 instead of the Chinese one at 0.
            if (GuideIndex == 0)
            {
                SelectedGuid = _guideGifs[4];
                return;
            }
            // English page 2 uses index 5 in place of the Chinese index 2.
            if (GuideIndex == 2)
            {
                SelectedGuid = _guideGifs[5];
                return;
            }
            // Pages 1 and 3 use the same GIF in both languages.
            SelectedGuid = _guideGifs[this.GuideIndex];
        }


        /// <summary>
        /// Starts on the first step with only the forward arrow shown; the four step visibilities
        /// are not changed elsewhere in this class.
        /// </summary>
        private void LoadIniData()
        {
            //初始化引导步骤
            this.OpenLeft = Visibility.Collapsed;
            this.OpenRight = Visibility.Visible;
            SyncFirstGuide = Visibility.Visible;
            SyncSecondGuide = Visibility.Collapsed;
            SyncThirdGuide = Visibility.Collapsed;
            SyncFourGuide = Visibility.Collapsed;
        }

        /// <summary>
        /// Handler for the "later" command: it logs the click, lets the owner close the window,
        /// then marks the sync window as no longer loaded.
        /// </summary>
        private void CloseWindow()
        {
            // Records the quit click with a count of 1.
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.SYNC_HUAWEICLOUDSTEP_QUITCLICK, OperateType.ID, 1);
            //关闭
            OpenLaterAction?.Invoke();

            // Cleared after the event, so handlers of OpenLaterAction still see the flag as set.
            ShareData.OpenSyncWindowLoaded = false;
        }
        /// <summary>
        /// Handler for the "sync now" command; the owner's SaveAction handler does the saving, and
        /// this method only logs and clears the flag.
        /// </summary>
        private void SaveInfo()
        {
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.SYNC_HUAWEICLOUDSTEP_IMMSYNCCLICK, OperateType.ID, 1);
            //保存数据到数据库并且启动同步程序关掉弹框

            SaveAction?.Invoke();//关闭

            // Cleared after the event, so SaveAction handlers still see the window as loaded.
            ShareData.OpenSyncWindowLoaded = false;
        }


    }
}
