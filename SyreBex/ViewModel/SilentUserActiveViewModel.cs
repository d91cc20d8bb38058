/*
 * Backs the silent-user activation dialog. Active sends a status-change request on a background
 * thread, shows a loading state, and reports success or failure to the view through
 * RequestResultRequest on the dispatcher. Close raises a notification that the view handles, the
 * mask and button helpers let the view reset presentation, and UnderstandMore opens the portal's
 * inactive-user page outside the application.
 */
using SyreBex.Common.Mvvm;
using SyreBex.Model.Basic;
using SyreBex.Service;
using SyreBex.Utils.Helpers;
using System;
using System.Threading;
using System.Windows;
using SyreBex.Global;

namespace SyreBex.ViewModel
{
    public class SilentUserActiveViewModel : BindableBase
    {
        public RelayCommand UnderstandMoreCommand { get; set; }

        public RelayCommand CloseCommand { get; set; }

        public RelayCommand ActiveCommand { get; set; }

        public InteractionRequest<Notification> ClosedRequest { get; private set; }
        public InteractionRequest<Notification> RequestResultRequest { get; private set; }

        private Visibility _loadingVisibility = Visibility.Collapsed;

        public Visibility LoadingVisibility
        {

            get { return _loadingVisibility; }
            set { SetProperty(ref _loadingVisibility, value); }
        }

        private Visibility maskVisiblity = Visibility.Collapsed;

        public Visibility MaskVisiblity
        {
            get { return maskVisiblity; }
            set { SetProperty(ref maskVisiblity, value); }
        }

        /// <summary>
        /// The field initializer reads application resources, so constructing this view model needs
        /// Application.Current with the "SilentUserActive_Begin" resource.
        /// </summary>
        private string _activeButtonText = Application.Current.FindResource("SilentUserActive_Begin").ToString();

        public string ActiveButtonText
        {
            get { return _activeButtonText; }
            set { SetProperty(ref _activeButtonText, value); }
        }

        public SilentUserActiveViewModel()
        {
            UnderstandMoreCommand = new RelayCommand(UnderstandMore);
            CloseCommand = new RelayCommand(Close);
            ClosedRequest = new InteractionRequest<Notification>();
            RequestResultRequest = new InteractionRequest<Notification>();
            ActiveCommand = new RelayCommand(Active);
        }
        public void SetMaskVisiblity(bool Show)
        {
            if (Show)
            {
                MaskVisiblity = Visibility.Visible;
            }
            else
            {
                MaskVisiblity = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Active leaves the loading indicator and "activating" text in place; this restores the
        /// initial state.
        /// </summary>
        public void ResetButton()
        {
            LoadingVisibility = Visibility.Collapsed;
            ActiveButtonText = Application.Current.FindResource("SilentUserActive_Begin").ToString();
        }
        private void Active()
        {
            // The HTTP request blocks, so it runs on its own thread; IsBackground lets the process
            // exit without waiting for it.
            new Thread(() =>
            {
                // These are set from the worker thread, relying on WPF bindings to marshal
                // property-change notifications for plain properties.
                LoadingVisibility = Visibility.Visible;
                ActiveButtonText = Application.Current.FindResource("SilentUserActive_Activing").ToString();

                //user type
                ChangeUserStatusResponse model = PCInterfaceFactory.Instance.HttpRequest<ChangeUserStatusResponse>(BasicType.ChangeUserStatus, new ChangeUserStatusRequest() { operType = 1 });
                bool activeResult = false;
                // Success needs a non-null response, result 0 and new status "A"; any other
                // outcome reports false and leaves ShareData.UserStatus unchanged.
                if (model != null && model.result == 0 && "A".Equals(model.NewUserStatus))
                {
                    ShareData.UserStatus = model.NewUserStatus;
                    activeResult = true;
                }
                // The result is raised through the dispatcher helper so the view's handlers run on
                // the UI thread.
                DispatcherHelper.RunAsync(() =>
                {
                    this.RequestResultRequest.Raise(new Notification()
                    {
                        Method = "RequestResult",
                        Parameter = new object[] { activeResult }
                    });
                });
            })
            { IsBackground = true }.Start();
        }

        private void Close()
        {
            ClosedRequest.Raise(new Notification()
            {
                Method = "Closed"
            });
        }

        private void UnderstandMore()
        {
            // Passes the inactive-user page URL to Process.Start, which opens it outside the
            // application.
            System.Diagnostics.Process.Start(InterfaceDescription.PortalUrl + "/inactives");
        }
    }
}
