using System.Collections.Generic;

namespace SyreBex.Model.Business
{
    /// <summary>
    /// The member is named Orders with a capital letter, unlike its siblings, and relies on the
    /// JSON binding to map it.
    /// </summary>
    public class QueryOrderPageResponse : BaseBusinessResponse
    {
        /// <summary>
        /// May be null when the service returns no order list.
        /// </summary>
        public List<OrderItem> Orders { get; set; }
    }

    /// <summary>
    /// fee is a string whose unit comes from feeUnit (for example 万元/TB or 元/TB), so a price cannot
    /// be read without both fields.
    /// </summary>
    public class OrderItem
    {
        /// <summary>
        /// 自增唯一主键
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 订单号
        /// </summary>
        public string orderId { get; set; }

        /// <summary>
        /// 包名称
        /// </summary>
        public string productName { get; set; }

        /// <summary>
        /// 容量
        /// </summary>
        public long capacity { get; set; }

        /// <summary>
        /// 购买时间
        /// </summary>
        public long orderTime { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        public string fee { get; set; }

        /// <summary>
        /// 价格单位: 万元/TB, 元/TB
        /// </summary>
        public string feeUnit { get; set; }

        /// <summary>
        /// 订单类型
        /// </summary>
        public int orderType { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string comment { get; set; }

        /// <summary>
        /// 国家
        /// </summary>
        public string country { get; set; }

        /// <summary>
        /// 货币单位
        /// </summary>
        public string currency { get; set; }
    }
}
