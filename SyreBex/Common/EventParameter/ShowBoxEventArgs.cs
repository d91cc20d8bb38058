using System;
using SyreBex.Model;

namespace SyreBex.Common.EventParameter
{
    /// <summary>
    /// 弹框请求: creating one asks the window side (the ShowBox subscriber) to show a box and hand
    /// the user's answer to CallbackAction. With a PromptModel it is that prompt; without one it is
    /// the toast offering to go on with the transfers left unfinished.
    /// </summary>
    public class ShowBoxEventArgs : EventArgs
    {
        public ShowBoxEventArgs(Action<bool> callbackAction) : this(null, callbackAction)
        {
        }

        public ShowBoxEventArgs(PromptModel promptModel, Action<bool> callbackAction)
        {
            PromptModel = promptModel;
            CallbackAction = callbackAction;
            ShowBox?.Invoke(this);
        }

        /// <summary>
        /// Raised by each new request.
        /// </summary>
        public static event Action<ShowBoxEventArgs> ShowBox;

        public PromptModel PromptModel { get; private set; }

        public Action<bool> CallbackAction { get; private set; }
    }
}
