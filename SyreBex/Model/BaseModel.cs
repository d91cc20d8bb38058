/*
 * Abstract bindable root that gives every derived model an integer Id stored through SetProperty.
 */
using SyreBex.Common.Mvvm;

namespace SyreBex.Model
{
    public abstract class BaseModel : BindableBase
    {

        private int _id;

        public int Id
        {
            get { return _id; }
            set
            {
                SetProperty(ref _id, value);
            }
        }

    }
}
