/*
 * Process-wide message hub: code registers handlers under a string token, and Notify later calls
 * every handler for that token with an optional argument. The single instance from Instance()
 * holds the token map, and both Register and Notify lock it, so either can be called from several
 * threads. A handler added after a Notify has taken its snapshot is not run by that Notify.
 */
using System;
using System.Collections.Generic;

namespace SyreBex.Common.Mvvm
{
    /// <summary>
    /// 消息中心：按令牌注册处理方法，按令牌发送通知
    /// </summary>
    public class Messenger
    {
        private static readonly Messenger _instance = new Messenger();

        /// <summary>
        /// Each token keeps every handler registered for it, in registration order.
        /// </summary>
        private readonly Dictionary<string, List<Action<object>>> _handlers = new Dictionary<string, List<Action<object>>>();

        /// <summary>
        /// Private, so Instance() is the only way to reach the map.
        /// </summary>
        private Messenger()
        {
        }

        /// <summary>
        /// 获取实例
        /// </summary>
        public static Messenger Instance()
        {
            return _instance;
        }

        /// <summary>
        /// 注册无参数的处理方法
        /// </summary>
        public void Register(string token, Action action)
        {
            // Wraps the parameterless action to fit the map's Action<object> shape; the notify
            // argument is dropped.
            Add(token, args => action());
        }

        /// <summary>
        /// 注册带参数的处理方法；通知的参数须为 T
        /// </summary>
        public void Register<T>(string token, Action<T> action)
        {
            // The cast happens at notify time. A Notify whose argument is not a T throws
            // InvalidCastException in the caller, and so does a null when T is a value type.
            Add(token, args => action((T)args));
        }

        /// <summary>
        /// 通知令牌下的所有处理方法，在调用者的线程上依次执行
        /// </summary>
        /// <param name="token">令牌</param>
        /// <param name="args">参数，无参数的处理方法忽略它</param>
        public void Notify(string token, object args = null)
        {
            Action<object>[] handlers;
            lock (_handlers)
            {
                // An unknown token has nothing registered, so Notify returns without doing
                // anything.
                if (!_handlers.TryGetValue(token, out var list))
                {
                    return;
                }
                // Copying under the lock lets the handlers run outside it. Registrations made
                // meanwhile do not change the list being walked, and other threads are not blocked
                // while the handlers run.
                handlers = list.ToArray();
            }
            foreach (var handler in handlers)
            {
                // An exception from a handler ends the loop and reaches the caller, and the later
                // handlers are skipped.
                handler(args);
            }
        }

        private void Add(string token, Action<object> handler)
        {
            lock (_handlers)
            {
                // The first registration for a token creates its list. Duplicates are kept, so an
                // action registered twice runs twice.
                if (!_handlers.TryGetValue(token, out var list))
                {
                    list = new List<Action<object>>();
                    _handlers[token] = list;
                }
                list.Add(handler);
            }
        }
    }
}
