/*
 * Describes one customer's agreement signing record: which agreement (type, country, language),
 * the version signed and when, the result, the newest version and whether re-signing is needed.
 * Every property is a plain get/set over a private field, with no validation and no change
 * notification. The Browsable(true) and Description attributes from System.ComponentModel only
 * affect how tools such as a property grid list each property and the text shown beside it.
 */
using System.ComponentModel;

namespace SyreBex.Model
{
    public class AgreementInfoVo
    {
        #region agreementType

        /// <summary>
        /// 协议类型
        /// </summary>
        private string _agrType;

        [Browsable(true)]
        [Description("协议类型")]
        public string agrType
        {
            get { return _agrType; }
            set { _agrType = value; }
        }

        #endregion

        #region country

        /// <summary>
        /// 国家码
        /// </summary>
        private string _country;

        [Browsable(true)]
        [Description("国家码")]
        public string country
        {
            get { return _country; }
            set { _country = value; }
        }

        #endregion

        #region language

        /// <summary>
        /// 语言码
        /// </summary>
        private string _language;

        [Browsable(true)]
        [Description("语言码")]
        public string language
        {
            get { return _language; }
            set { _language = value; }
        }

        #endregion

        #region version

        /// <summary>
        /// 客户签署的版本号
        /// </summary>
        private string _version;

        /// <summary>
        /// Stored as a string while latestVersion is a long, so comparing the signed version with
        /// the latest one needs a conversion first.
        /// </summary>
        [Browsable(true)]
        [Description("客户签署的版本号")]
        public string version
        {
            get { return _version; }
            set { _version = value; }
        }

        #endregion

        #region signTime

        /// <summary>
        /// 客户签署协议的时间
        /// </summary>
        private long _signTime;

        /// <summary>
        /// Kept as a raw long; nothing in this class turns it into a date.
        /// </summary>
        [Browsable(true)]
        [Description("客户签署协议的时间")]
        public long signTime
        {
            get { return _signTime; }
            set { _signTime = value; }
        }

        #endregion

        #region isAgree

        /// <summary>
        /// 签署结果
        /// </summary>
        private string _isAgree;

        /// <summary>
        /// The result is a string, not a bool, so callers compare it as text.
        /// </summary>
        [Browsable(true)]
        [Description("签署结果")]
        public string isAgree
        {
            get { return _isAgree; }
            set { _isAgree = value; }
        }

        #endregion

        #region latestVersion

        /// <summary>
        /// 最新协议版本号
        /// </summary>
        private long _latestVersion;

        [Browsable(true)]
        [Description("最新协议版本号")]
        public long latestVersion
        {
            get { return _latestVersion; }
            set { _latestVersion = value; }
        }

        #endregion

        #region needSign

        /// <summary>
        /// 是否需要重新签署
        /// </summary>
        private bool _needSign;

        /// <summary>
        /// Set independently: nothing here derives it from version and latestVersion.
        /// </summary>
        [Browsable(true)]
        [Description("是否需要重新签署")]
        public bool needSign
        {
            get { return _needSign; }
            set { _needSign = value; }
        }

        #endregion
    }
}
