/*
 * Holds the signed-in user's bindable state: display names, head image, the AT and RT strings,
 * user id, country code, login and data-migration flags, a background image, and key values kept
 * as byte arrays, strings and UserKeysInfoModel objects in separate sync and cloud-photo sets.
 * Most properties write through BindableBase.SetProperty; the HMAC strings, the head image path
 * and the two V2 flags assign their fields directly. The static LoginText delegate supplies the
 * initial user name, so it must be set before any instance is created.
 */
using SyreBex.Common.Mvvm;
using System;

namespace SyreBex.Model
{
    public class UserInfoModel : BindableBase
    {
        /// <summary>
        /// Before sign-in the name shows the localized login text, which the start looks up by the
        /// resource key "MainWindowMenu_Login" (the model itself stays free of WPF).
        /// </summary>
        public static Func<string> LoginText = () => string.Empty;
        /// <summary>
        /// LoginText is called once per instance as fields initialize, so the name is fixed at
        /// construction: an instance built before the delegate is replaced keeps an empty string,
        /// and changing the delegate later does not update existing instances.
        /// </summary>
        private string _userName = LoginText();
        public string UserName
        {
            get { return _userName; }
            set { SetProperty(ref _userName, value); }
        }

        /// <summary>
        /// 中转中用户显示名字
        /// </summary>
        private string _userNameTransfer = "";
        public string UserNameTransfer
        {
            get { return _userNameTransfer; }
            set { SetProperty(ref _userNameTransfer, value); }
        }

        /// <summary>
        /// 用户头像URI
        /// </summary>
        private Uri _headImg;

        public Uri HeadImg
        {
            get { return _headImg; }
            set { SetProperty(ref _headImg, value); }
        }

        private string _at;
        public string AT
        {
            get { return _at; }
            set { SetProperty(ref _at, value); }
        }

        /// <summary>
        /// The four byte-array properties come in sync and cloud-photo pairs, each with a _Sefek
        /// variant, and all start null.
        /// </summary>
        byte[] g_SyncUserKey;
        public byte[] G_SyncUserKey
        {
            get
            {
                return g_SyncUserKey;
            }
            set
            {
                SetProperty(ref g_SyncUserKey, value);
            }
        }

        byte[] g_SyncUserKey_Sefek;
        public byte[] G_SyncUserKey_Sefek
        {
            get
            {
                return g_SyncUserKey_Sefek;
            }
            set
            {
                SetProperty(ref g_SyncUserKey_Sefek, value);
            }
        }

        byte[] g_CloudPhotoUserKey;
        public byte[] G_CloudPhotoUserKey
        {
            get
            {
                return g_CloudPhotoUserKey;
            }
            set
            {
                SetProperty(ref g_CloudPhotoUserKey, value);
            }
        }

        byte[] g_CloudPhotoUserKey_Sefek;
        public byte[] G_CloudPhotoUserKey_Sefek
        {
            get
            {
                return g_CloudPhotoUserKey_Sefek;
            }
            set
            {
                SetProperty(ref g_CloudPhotoUserKey_Sefek, value);
            }
        }

        UserKeysInfoModel userKeysInfo;
        /// <summary>
        /// UserKeysInfo and UserKeysCloudPhotoInfo follow the same sync and cloud-photo split for
        /// the key-info objects; both start null.
        /// </summary>
        public UserKeysInfoModel UserKeysInfo
        {
            get
            {
                return userKeysInfo;
            }
            set
            {
                SetProperty(ref userKeysInfo, value);
            }
        }

        UserKeysInfoModel userKeysCloudPhotoInfo;
        public UserKeysInfoModel UserKeysCloudPhotoInfo
        {
            get
            {
                return userKeysCloudPhotoInfo;
            }
            set
            {
                SetProperty(ref userKeysCloudPhotoInfo, value);
            }
        }


        /// <summary>
        /// The backing field g_HMAC_MK1_KEY is declared further down, which C# allows; both HMAC
        /// strings start empty rather than null.
        /// </summary>
        public string G_HMAC_MK1_KEY
        {
            get
            {
                return g_HMAC_MK1_KEY;
            }
            set
            {
                g_HMAC_MK1_KEY = value;
            }
        }

        string g_HMAC_MK2_KEY = "";
        public string G_HMAC_MK2_KEY
        {
            get
            {
                return g_HMAC_MK2_KEY;
            }
            set
            {
                g_HMAC_MK2_KEY = value;
            }
        }

        private string _userid;
        public string UserId
        {
            get { return _userid; }
            set { SetProperty(ref _userid, value); }
        }


        private string _rt;
        public string RT
        {
            get { return _rt; }
            set { SetProperty(ref _rt, value); }
        }

        string g_HMAC_MK1_KEY = "";
        private string _countryCode;
        public string CountryCode
        {
            get { return _countryCode; }
            set { SetProperty(ref _countryCode, value); }
        }

        private bool _isAutoLogin;
        public bool IsAutoLogin
        {
            get { return _isAutoLogin; }
            set { SetProperty(ref _isAutoLogin, value); }
        }

        private object _backgroundImage;
        /// <summary>
        /// BackgroundImage is typed object, so any value can be stored and readers must check its
        /// type.
        /// </summary>
        public object BackgroundImage
        {
            get { return _backgroundImage; }
            set { SetProperty(ref _backgroundImage, value); }
        }

        private bool _doDataMigrating;
        /// <summary>
        /// DoPreDataMigrating is backed by _doDataMigrating; HasDoDataMigrating is a separate flag,
        /// and neither setter changes the other.
        /// </summary>
        public bool DoPreDataMigrating
        {
            get { return _doDataMigrating; }
            set { SetProperty(ref _doDataMigrating, value); }
        }

        private bool _hasDoDataMigrating;
        public bool HasDoDataMigrating
        {
            get { return _hasDoDataMigrating; }
            set { SetProperty(ref _hasDoDataMigrating, value); }
        }

        /// <summary>
        /// 用户头像路径（缓存路径）
        /// </summary>
        private string _userHeadImagePath = "";
        /// <summary>
        /// The cached head image path starts empty, and its setter assigns the field without
        /// SetProperty, so no BindableBase call happens on change.
        /// </summary>
        public string UserHeadImagePath
        {
            get { return _userHeadImagePath; }
            set { _userHeadImagePath = value; }
        }

        /// <summary>
        /// 账户中心ID 只有V2账户才有这个字段
        /// </summary>
        public string Account_brand_id { get; set; }

        /// <summary>
        /// 是否为V2账号（目前指同步签名是否为V2的）
        /// </summary>
        private bool _isV2User;
        /// <summary>
        /// IsV2User and IsCloudPhotoV2User are independent flags that start false and are set
        /// directly, without SetProperty.
        /// </summary>
        public bool IsV2User
        {
            get { return _isV2User; }
            set { _isV2User = value; }
        }

        /// <summary>
        /// 是否为云相册V2账号（因为云相册签名也支持V2了）
        /// </summary>
        private bool _isCloudPhotoV2User;
        public bool IsCloudPhotoV2User
        {
            get { return _isCloudPhotoV2User; }
            set { _isCloudPhotoV2User = value; }
        }
    }
}
