using System.Collections.Generic;

namespace SyreBex.Model.CBS
{
    /// <summary>
    /// Descriptor of a file in MK storage. size and ts are strings, not numbers, so callers have to
    /// parse them. Most fields may be left empty when the operation is started by the user.
    /// </summary>
    public class MkFile
    {
        /// <summary>
        /// 文件名
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 对name进行签名,用来下载使用;如果用户主动操作时，该字段可以不填
        /// </summary>
        public string sig { get; set; }

        /// <summary>
        /// 文件大小，如果用户主动操作时，该字段可能无法获取
        /// </summary>
        public string size { get; set; }

        /// <summary>
        /// 下载链接;如果用户上传文件时为空，不能用于下载文件;如果是用户主动操作时，该字段不填
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// name的时间戳
        /// </summary>
        public string ts { get; set; }

        /// <summary>
        /// MK所需的其他字段，如果用户主动操作时，该字段没有需要填写的内容
        /// </summary>
        public Dictionary<string, string> extParams { get; set; }

        /// <summary>
        /// 置true时表明从PIC接口获取了下载URL，需要加锁执行，其他场景为false,不加锁执行
        /// </summary>
        public bool needRun { get; set; }
    }
}
