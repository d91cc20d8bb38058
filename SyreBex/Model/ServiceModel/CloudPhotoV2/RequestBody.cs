/*
 * Describes one HTTP request carried inside a batch request.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhotoV2
{
    /// <summary>
    /// 批量请求中的一项
    /// </summary>
    public class RequestBody
    {
        public string httpMethod { get; set; }

        /// <summary>
        /// 接口地址（不含服务地址），如 /cloudPhoto/v1/albums
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// Each header name maps to a list, so one header can carry several values.
        /// </summary>
        public Dictionary<string, List<string>> httpHeader { get; set; }

        public Dictionary<string, object> httpBody { get; set; }
    }
}
