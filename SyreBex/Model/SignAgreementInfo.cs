/*
 * Defines the entries used in agreement requests: QueryAgreement holds an agreement type and a
 * country code, and SignAgreement adds a language code and the user's agreement result. Each
 * property stores its value in a private field, with no checks and no change notification.
 */
using System.ComponentModel;

namespace SyreBex.Model
{
    /// <summary>
    /// Browsable and Description are System.ComponentModel metadata for designers such as a
    /// property grid; they do not change the stored values.
    /// </summary>
    public class QueryAgreement
    {
        /// <summary>
        /// agrType is a nullable short, so an unset type (null) is distinct from type 0; country
        /// starts null.
        /// </summary>
        private short? _agrType;
        private string _country;
        /// <summary>
        /// 协议类型
        /// </summary>
        [Browsable(true), Description("协议类型")]
        public short? agrType
        {
            get { return _agrType; }
            set
            {
                _agrType = value;
            }
        }

        /// <summary>
        /// 国家码
        /// </summary>
        [Browsable(true), Description("国家码")]
        public string country
        {
            get { return _country; }
            set
            {
                _country = value;
            }
        }
    }

    public class SignAgreement
    {
        private short? _agrType;
        private string _country;
        private string _language;
        /// <summary>
        /// isAgree is a plain bool defaulting to false, so an entry built without setting it reads
        /// as not agreed.
        /// </summary>
        private bool _isAgree;
        /// <summary>
        /// 协议类型
        /// </summary>
        [Browsable(true), Description("协议类型")]
        public short? agrType
        {
            get { return _agrType; }
            set
            {
                _agrType = value;
            }
        }

        /// <summary>
        /// 国家码
        /// </summary>
        [Browsable(true), Description("国家码")]
        public string country
        {
            get { return _country; }
            set
            {
                _country = value;
            }
        }

        /// <summary>
        /// 语言码
        /// </summary>
        [Browsable(true), Description("语言码")]
        public string language
        {
            get { return _language; }
            set
            {
                _language = value;
            }
        }

        /// <summary>
        /// 用户签署结果
        /// </summary>
        [Browsable(true), Description("用户签署结果")]
        public bool isAgree
        {
            get { return _isAgree; }
            set
            {
                _isAgree = value;
            }
        }
    }
}
