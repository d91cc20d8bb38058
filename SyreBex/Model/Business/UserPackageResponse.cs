namespace SyreBex.Model.Business
{
    /// <summary>
    /// Each of the three package slots may be null when the user has no package in that state.
    /// </summary>
    public class UserPackageResponse : BaseBusinessResponse
    {
        /// <summary>
        /// 是否自动续费
        /// </summary>
        public int isAutoPay { get; set; }

        /// <summary>
        /// 生效中套餐
        /// </summary>
        public UserPackageBean effectivePackage { get; set; }

        /// <summary>
        /// 待生效套餐
        /// </summary>
        public UserPackageBean toBeEffectivePackage { get; set; }

        /// <summary>
        /// 已失效套餐
        /// </summary>
        public UserPackageBean expiredPackage { get; set; }
    }

    /// <summary>
    /// price is a float and is therefore inexact. endTime and activeTime are longs with their unit
    /// set by the service.
    /// </summary>
    public class UserPackageBean
    {
        /// <summary>
        /// 自增唯一主键
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 包名
        /// </summary>
        public string productName { get; set; }

        /// <summary>
        /// 产品类型
        /// </summary>
        public int productType { get; set; }

        /// <summary>
        /// 容量
        /// </summary>
        public long capacity { get; set; }

        /// <summary>
        /// MK空间大小
        /// </summary>
        public long baseCapacity { get; set; }

        /// <summary>
        /// 包有效期
        /// </summary>
        public int durationMonth { get; set; }

        /// <summary>
        /// 到期时间
        /// </summary>
        public long endTime { get; set; }

        /// <summary>
        /// 生效时间
        /// </summary>
        public long activeTime { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        public float price { get; set; }

        /// <summary>
        /// 货币单位
        /// </summary>
        public string currency { get; set; }
    }
}
