/*
 * Shows a toast that slides in at the bottom-right of the work area and reports how many tasks are
 * unfinished. It closes in one of two ways. A close request from the view model passes the view
 * model's result to the caller's callback. A background timer passes false after
 * `DelayDisappearSec` seconds. A lock and a per-window flag let only the first of these run the
 * callback and the slide-out animation.
 */
using SyreBex.Common.EventParameter;
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.ViewModel;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace SyreBex
{
    /// <summary>
    /// Interaction logic for NotificationAutoStartTasksWindow.xaml
    /// </summary>
    public partial class NotificationAutoStartTasksWindow : CommonWindow
    {
        public readonly NotificationAutoStartTasksViewModel _viewModel;

        /// <summary>
        /// Set by whichever of the button and the timer of this toast comes first; each toast has
        /// its own.
        /// </summary>
        private bool uiButtonClick = false;
        /// <summary>
        /// The lock is static and shared by all toasts, but each toast checks only its own flag.
        /// </summary>
        private static readonly object locker=new object();
        /// <summary>
        /// Holds the caller's callback; both close paths read it, so `ShowNotificationWindow` must
        /// set it before either path can run.
        /// </summary>
        private ShowBoxEventArgs _showBoxEventArgs;

        public NotificationAutoStartTasksWindow(int count=0)
        {
            _viewModel = new NotificationAutoStartTasksViewModel();
            _viewModel.CloseWindowAction += _viewModel_CloseWindowAction;
            DataContext = _viewModel;
            InitializeComponent();
            // The count fills the localized template, e.g. a count of 3 replaces its {0} with "3".
            var toast = Application.Current.FindResource("ToastUnFinishedTasksDetails") as string;
            notificationToast.ToastDetailsText = string.Format(toast, count);
        }

        public void ShowNotificationWindow(ShowBoxEventArgs boxEventArgs)
        {
            Show();
            _showBoxEventArgs = boxEventArgs;
        }

        /// <summary>
        /// Runs when the view model asks to close. It fires the callback with the view model's
        /// result and slides the window out past the right edge, closing it when the animation
        /// completes.
        /// </summary>
        private void _viewModel_CloseWindowAction()
        {
            lock (locker)
            {
                if (uiButtonClick == false)
                {
                    uiButtonClick = true;

                    _showBoxEventArgs.CallbackAction(_viewModel.Result);

                    // With a work-area right edge of 1920 and a width of 360, `Left` moves from
                    // 1560 to 1920 over 500 ms.
                    double right = SystemParameters.WorkArea.Right;
                    DoubleAnimation animation = new DoubleAnimation()
                    {
                        Duration = new Duration(TimeSpan.FromMilliseconds(500)),
                        From = right - this.ActualWidth,
                        To = right,
                    };
                    animation.Completed += (s, args) =>
                    {
                        Close();
                    };
                    this.BeginAnimation(LeftProperty, animation);
                }
            }
        }

        private void NotificationAutoStartTasksLoaded(object sender, RoutedEventArgs e)
        {
            var self = sender as NotificationAutoStartTasksWindow;

            if (self != null)
            {
                // `UpdateLayout` makes `ActualWidth` and `ActualHeight` valid before they are used
                // to place the window.
                self.UpdateLayout();
                double right = SystemParameters.WorkArea.Right;
                double bottom = SystemParameters.WorkArea.Bottom;
                // Puts the window's bottom edge on the bottom of the work area.
                self.Top = bottom - self.ActualHeight;
                var animation = new DoubleAnimation()
                {
                    Duration = new Duration(TimeSpan.FromMilliseconds(500)),
                    From = right,
                    To = right - self.ActualWidth
                };
                self.BeginAnimation(LeftProperty, animation);

                // The background task sleeps for the configured delay, then races the button for
                // the flag. If the button already set it, the timer does nothing.
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(TimeSpan.FromSeconds(ShareData.PcclientProperties.DelayDisappearSec));
                    lock (locker)
                    {
                        if (!uiButtonClick)
                        {
                            uiButtonClick = true;
                            Action action = () =>
                            {
                                // The slide-out and the false callback must run on the UI thread,
                                // because they touch the window.
                                animation = new DoubleAnimation()
                                {
                                    Duration = new Duration(TimeSpan.FromMilliseconds(500)),
                                    From = right - self.ActualWidth,
                                    To = right
                                };
                                animation.Completed += (s, a) =>
                                {
                                    self.Close();
                                };
                                self.BeginAnimation(LeftProperty, animation);
                                _showBoxEventArgs.CallbackAction(false);
                            };
                            // BeginInvoke does not wait while the lock is held, so a button click
                            // that waits for the lock on the UI thread cannot deadlock with it.
                            Dispatcher.BeginInvoke(action);
                        }
                    }
                });

            }
          
        }
    }
}
