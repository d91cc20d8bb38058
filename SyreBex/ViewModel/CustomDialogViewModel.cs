/*
 * Drives a two-button dialog in which both commands close the window by raising CloseRequest with
 * the "Closed" method. OK also opens the purchase-space window through AppManager with an empty
 * argument; Cancel only closes. PopupRequest is created here but never raised by this class.
 */
using System;
using SyreBex.Service;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Common.Enum;

namespace SyreBex.ViewModel
{
    public class CustomDialogViewModel
    {
        public CustomDialogViewModel()
        {

            OkCommand = new RelayCommand(new Action(Ok_Button_Click));
            CancelCommand = new RelayCommand(new Action(Cancel_Button_Click));
            CloseRequest = new InteractionRequest<Notification>();
            PopupRequest = new InteractionRequest<Notification>();
        }

        public RelayCommand OkCommand { get; private set; }

        public RelayCommand CancelCommand { get; private set; }

        public InteractionRequest<Notification> CloseRequest { get; private set; }

        public InteractionRequest<Notification> PopupRequest { get; private set; }

        /// <summary>
        /// 取消
        /// </summary>
        private void Cancel_Button_Click()
        {
            CloseRequest.Raise(new Notification { Method = "Closed" });
        }

        /// <summary>
        /// 确定
        /// </summary>
        private void Ok_Button_Click()
        {
            CloseRequest.Raise(new Notification { Method = "Closed" });

            // Opened after the close request has been raised, so the dialog is dismissed first.
            AppManager.Instance.App.ShowPurchaseSpaceWindow("");


        }
    }
}
