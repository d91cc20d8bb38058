/*
 * Batch request body; batchReq carries the individual requests sent in one call.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhotoV2
{
    /// <summary>
    /// 批量请求（POST /cloudPhoto/v1/batch）
    /// </summary>
    public class BatchReuqest
    {
        public List<RequestBody> batchReq { get; set; }
    }
}
