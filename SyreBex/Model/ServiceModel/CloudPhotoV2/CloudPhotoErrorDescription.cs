/*
 * Top-level wrapper whose error property holds the failure details.
 */
namespace SyreBex.Model.ServiceModel.CloudPhotoV2
{
    /// <summary>
    /// 云相册2.0接口失败时的应答体
    /// </summary>
    public class CloudPhotoErrorDescription
    {
        public CloudPhotoError error { get; set; }
    }
}
