/*
 * Base for view models that raise INotifyPropertyChanged. SetProperty writes a backing field and
 * notifies only on a real change; OnPropertyChanged raises the event directly, for derived values.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SyreBex.Common.Mvvm
{
    /// <summary>
    /// 属性变更通知基类
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        /// <summary>
        /// 属性变更事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 设置属性值，值变化时才发出通知
        /// </summary>
        /// <returns>值是否变化</returns>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Default equality decides. For a reference type without an Equals override, a new
            // object with equal contents still counts as a change.
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            // The field is written before the event, so a handler that reads the property sees the
            // new value; CallerMemberName fills in the calling property's name.
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// 发出属性变更通知
        /// </summary>
        /// <param name="propertyName">属性名</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // The null-conditional skips raising when there are no subscribers.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
