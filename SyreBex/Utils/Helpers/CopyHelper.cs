/*
 * Creates a new TChild and copies into it every readable and writable public property of TParent,
 * so a derived instance can be filled from a base one.
 */
namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 类型值拷贝
    /// </summary>
    public class CopyHelper
    {
        /// <summary>
        /// 同名属性拷贝
        /// </summary>
        /// <typeparam name="TParent"></typeparam>
        /// <typeparam name="TChild"></typeparam>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static TChild AutoCopy<TParent, TChild>(TParent parent)
           where TChild : TParent, new()
        {
            TChild child = new TChild();
            var ParentType = typeof(TParent);
            foreach (var p in ParentType.GetProperties())
            {
                if (p.CanRead && p.CanWrite)
                {
                    // Values are assigned as they are, so both objects share any reference-typed
                    // property values; properties that only TChild declares keep their defaults.
                    p.SetValue(child, p.GetValue(parent, null), null);
                }
            }
            return child;
        }
    }
}
