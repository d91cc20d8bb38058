/*
 * Holds the three agreement links (user agreement, privacy statement, customer relationship
 * agreement) for binding, each stored through SetProperty from BindableBase; all three are null
 * until assigned.
 */
using SyreBex.Common.Mvvm;

namespace SyreBex.Model
{
    public class AgreementModel : BindableBase
    {
        //用户协议url
        private string _userAgreelink;
        /// <summary>
        /// The link strings are stored as given; no format check is made.
        /// </summary>
        public string UserAgreelink
        {
            get { return _userAgreelink; }
            set
            {
                SetProperty(ref _userAgreelink, value);
            }

        }
        // 隐私声明
        private string _secretstatementLink ;
        public string SecretstatementLink {
            get { return _secretstatementLink; }
            set
            {
                SetProperty(ref _secretstatementLink, value);
            }

        }
        //客户关系协议
        private string _customerSecretLink ;
        public string CustomerSecretLink {
            get { return _customerSecretLink ; }
            set
            {
                SetProperty(ref _customerSecretLink, value);
            }

        }

    }
        
}
