using System;
using System.Linq.Expressions;
using System.Reflection;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 属性帮助类
    /// </summary>
    public class PropertyHelper
    {
        /// <summary>
        /// 由表达式取属性名，如 p => p.IsRemindLater 得 "IsRemindLater"
        /// </summary>
        public static string GetPropertyName<T>(Expression<Func<T, object>> expression)
        {
            Expression body = expression.Body;
            // A value-type property is boxed to object, which wraps the member in a Convert node.
            if (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }
            return ((MemberExpression)body).Member.Name;
        }

        /// <summary>
        /// 复制一个新对象：逐个复制可读写的公共属性（引用类型的属性共用同一对象）
        /// </summary>
        public static T CloneModel<T>(T source) where T : new()
        {
            T clone = new T();
            foreach (PropertyInfo property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    property.SetValue(clone, property.GetValue(source));
                }
            }
            return clone;
        }
    }
}
