/*
 * Purchase page model that adds a notifying Title to BaseLoginModel, so it too needs application
 * resources at construction.
 */
using SyreBex.Common.Mvvm;
using System.Windows;

namespace SyreBex.Model
{
    public class PurchaseSpaceModel : BaseLoginModel
    {
        private string _title;
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                SetProperty(ref _title, value);
            }
        }

 

    }
}
