/*
 * Wraps request lists: one class carries QueryAgreement entries, the other SignAgreement entries.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace SyreBex.Model
{
   public class RequestQueryInfo
    {
        private List<QueryAgreement> _agrInfo;
        /// <summary>
        /// 查询请求参数列表
        /// </summary>
        [Browsable(true), Description("查询请求参数列表")]
        public List<QueryAgreement> agrInfo
        {
            get { return _agrInfo; }
            // The setter stores the caller's list reference, and the list starts null, so callers
            // must assign one before reading entries.
            set
            {
                _agrInfo = value;
            }
        }
    }

    public class RequestSignInfo
    {
        private List<SignAgreement> _signInfo;
        /// <summary>
        /// 签署请求参数列表
        /// </summary>
        [Browsable(true), Description("签署请求参数列表")]
        public List<SignAgreement> signInfo
        {
            get { return _signInfo; }
            set
            {
                _signInfo = value;
            }
        }
    }
}
