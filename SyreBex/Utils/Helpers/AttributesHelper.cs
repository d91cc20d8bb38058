/*
 * Reads the first attribute of type T declared on the field that an object's ToString names, which
 * fits enum values because their ToString is the member name.
 */
using System;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 属性Attribute获取
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class AttributesHelper<T>
    {
        /// <summary>
        /// 获取功能声明属性中的值,如DescAttribute
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static T GetCommonType(object obj)
        {
            T result = default(T);
            // Any exception, thread aborts included, is swallowed and default(T) is returned.
            try
            {
                Type objType = obj.GetType();
                Type attributeType = typeof(T);
                // Non-enum objects, combined flags and undefined enum values name no field, so
                // GetField returns null and default(T) comes back.
                System.Reflection.FieldInfo TheField = objType.GetField(obj.ToString());
                if (TheField != null)
                {
                    object[] arrAtts = TheField.GetCustomAttributes(attributeType, false);
                    if (arrAtts != null && arrAtts.Length > 0)
                    {
                        result = (T)Convert.ChangeType(arrAtts[0], attributeType);
                    }
                }
            }
            catch (System.Threading.ThreadAbortException ex)
            {
                ex = null;
            }
            catch (Exception ex)
            {
                ex = null;
            }
            return result;
        }
    }
}
