/*
 * Pairs the "queryUserSpace" command with an optional service type, which stays null when unset.
 */
namespace SyreBex.Model.Business
{
    public class UserSpaceRequest
    {
        //映射服务定义的cmd
        public string cmd = "queryUserSpace";

        /// <summary>
        /// 指定服务类型，如Gallery、AddrBook等，若不指定，则查询所有服务
        /// </summary>
        public string serviceType { get; set; }
    }
}
