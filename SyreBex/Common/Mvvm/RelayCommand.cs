using System;
using System.Windows.Input;

namespace SyreBex.Common.Mvvm
{
    /// <summary>
    /// 无参数命令
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="execute">执行的方法</param>
        public RelayCommand(Action execute)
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

        public void Execute(object parameter)
        {
            _execute();
        }
    }
}
