/*
 * Error object of a failed cloud album 2.0 call, holding its error details.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhotoV2
{
    /// <summary>
    /// 错误
    /// </summary>
    public class CloudPhotoError
    {
        public List<CloudPhotoErrorDetail> errorDetail { get; set; }
    }
}
