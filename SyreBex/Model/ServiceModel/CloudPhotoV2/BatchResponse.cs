/*
 * Batch response whose batchRes holds the result of each batched request.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhotoV2
{
    /// <summary>
    /// 批量请求的应答
    /// </summary>
    public class BatchResponse
    {
        public List<ResponseBody> batchRes { get; set; }
    }
}
