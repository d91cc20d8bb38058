using System;
using System.Windows.Input;

namespace SyreBex.Common.Mvvm
{
    /// <summary>
    /// 带参数命令
    /// </summary>
    /// <typeparam name="T">参数类型</typeparam>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="execute">执行的方法</param>
        public RelayCommand(Action<T> execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// The command is always enabled, so this event never fires.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The parameter is cast to T, so a binding must pass a T (a null for a value type throws).
        /// </summary>
        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }
}
