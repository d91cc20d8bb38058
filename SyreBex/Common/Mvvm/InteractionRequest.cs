using System;

namespace SyreBex.Common.Mvvm
{
    /// <summary>
    /// 视图模型向视图发起的交互请求
    /// </summary>
    /// <typeparam name="T">请求内容</typeparam>
    public class InteractionRequest<T>
    {
        /// <summary>
        /// 请求发起时触发，视图订阅后执行请求内容
        /// </summary>
        public event EventHandler<T> Raised;

        /// <summary>
        /// 发起请求
        /// </summary>
        /// <param name="context">请求内容</param>
        public void Raise(T context)
        {
            Raised?.Invoke(this, context);
        }
    }
}
