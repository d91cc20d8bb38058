/*
 * Three string properties that describe one failed album: its id, error code and message.
 */
namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// 相册操作失败项
    /// </summary>
    public class AlbumFailRet
    {
        public string albumId { get; set; }

        public string errCode { get; set; }

        public string errMsg { get; set; }
    }
}
