/*
 * Pairs the "getUserPackage" command name with a client version that is unset by default.
 */
namespace SyreBex.Model.Business
{
    public class UserPackageRequest
    {
        //映射服务定义的cmd
        public string cmd = "getUserPackage";

        /// <summary>
        /// 客户端版本
        /// </summary>
        public string clientVer { get; set; }       
    }
}
