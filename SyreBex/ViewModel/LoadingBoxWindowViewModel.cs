/*
 * Holds the total and remaining counts for a loading dialog, raising change notifications through
 * SetProperty.
 */
using SyreBex.Common.Mvvm;

namespace SyreBex.ViewModel
{
    public class LoadingBoxWindowViewModel : BindableBase
    {
        private int _remainingCount;
        private int _totalCount;

        /// <summary>
        /// The total is fixed when the dialog is built; RemainingCount starts at 0 until the caller
        /// sets it.
        /// </summary>
        public LoadingBoxWindowViewModel(int totalCount)
        {
            TotalCount = totalCount;
        }

        public int RemainingCount
        {
            get
            {
                return _remainingCount;
            }
            set
            {
                SetProperty(ref _remainingCount, value);
            }
        }

        public int TotalCount
        {
            get
            {
                return _totalCount;
            }
            set
            {
                SetProperty(ref _totalCount, value);
            }
        }
    }
}
