/*
 * Declares a property attribute whose flags mark inclusion in save, update and delete, plus an old
 * property name.
 */
using System;

namespace SyreBex.Model
{
    /// <summary>
    /// Limited to properties; flags not named in the attribute are false and OldPropertyName is
    /// null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SqlDataAttribute : System.Attribute
    {
        /// <summary>
        /// 是否包含在保存
        /// </summary>
        public bool IsSave
        {
            get;
            set;
        }

        /// <summary>
        /// 是否包含在更新
        /// </summary>
        public bool IsUpdate
        {
            get;
            set;
        }

        /// <summary>
        /// 是否包含在删除
        /// </summary>
        public bool IsDeleted
        {
            get;
            set;
        }

        /// <summary>
        /// 原数据库属性名 只用于old文件
        /// </summary>
        public string OldPropertyName
        {
            get;
            set;
        }    }
}
