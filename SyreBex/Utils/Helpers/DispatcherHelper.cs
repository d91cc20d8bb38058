/*
 * Holds one Dispatcher set by InitDispatcher and hands it delegates either queued (RunAsync) or
 * waiting for completion (RunSync). Until InitDispatcher has run, both run methods poll every
 * millisecond, so any call made earlier blocks its caller until a dispatcher is set.
 */
using System;
using System.Windows.Threading;

namespace SyreBex.Utils.Helpers
{
    public class DispatcherHelper
    {
        /// <summary>
        /// Null until InitDispatcher runs; a later call replaces it.
        /// </summary>
        private static Dispatcher _dispatcherObject;

        public static void InitDispatcher(Dispatcher dispatcher)
        {
            _dispatcherObject = dispatcher;
        }

        /// <summary>
        /// run in ui thread asyncly
        /// </summary>
        /// <param name="delAction"></param>
        /// <param name="args"></param>
        public static void RunAsync(Delegate delAction, params object[] args)
        {
            // UI线程为空，等待主线程初始化dispatcher
            while (true)
            {
                if (_dispatcherObject != null)
                {
                    // BeginInvoke queues the delegate and returns at once, so the caller sees
                    // neither its result nor its exceptions.
                    _dispatcherObject.BeginInvoke(delAction, args);
                    break;
                }
                else
                {
                    System.Threading.Thread.Sleep(1);
                }
            }
        }


        /// <summary>
        /// run in ui thread syncly
        /// </summary>
        /// <param name="delAction"></param>
        /// <param name="args"></param>
        public static void RunSync(Delegate delAction, params object[] args)
        {
            // UI线程为空，等待主线程初始化dispatcher
            while (true)
            {
                if (_dispatcherObject != null)
                {
                    // Invoke blocks until the delegate has run on the dispatcher thread; called
                    // from that thread, it runs the delegate directly.
                    _dispatcherObject.Invoke(delAction, args);
                    break;
                }
                else
                {
                    System.Threading.Thread.Sleep(1);
                }
            }
        }
    }
}
