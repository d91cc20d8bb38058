/*
 * Bindable content for a notice detail view: title, message, one or two button captions, a list of
 * button styles and whether the jump button shows. Every property is stored through SetProperty,
 * so replacing a value is announced to bindings.
 */
using SyreBex.Common.Mvvm;
using SyreBex.Model.OM;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Windows;

namespace SyreBex.Model
{
    /// <summary>
    /// 用于操作通知详情的Model
    /// </summary>
    public class NoticeDetailModel : BindableBase
    {
        #region 标题

        private string _titleString;

        /// <summary>
        /// 通知标题
        /// </summary>
        public string TitleString
        {
            get { return _titleString; }
            set
            {
                SetProperty(ref _titleString, value);
            }
        }

        #endregion

        #region 消息体

        private string _messageString;

        /// <summary>
        /// 消息内容
        /// </summary>
        public string MessageString
        {
            get { return _messageString; }
            set
            {
                SetProperty(ref _messageString, value);
            }
        }

        #endregion

        #region 查看详情按钮

        private string _buttonString;

        /// <summary>
        /// 查看详情按钮
        /// </summary>
        public string ButtonString
        {
            get { return _buttonString; }
            set
            {
                SetProperty(ref _buttonString, value);
            }
        }

        #endregion

        /// <summary>
        /// 第二个查看详情按钮
        /// </summary>
        private string _secButtonString;
        /// <summary>
        /// Kept separately from ButtonString and from Buttons; nothing here keeps the three in
        /// step.
        /// </summary>
        public string SecButtonString
        {
            get { return _secButtonString; }
            set { SetProperty(ref _secButtonString, value); }
        }

        /// <summary>
        /// 通知按钮list
        /// </summary>
        private List<ButtonStyle> _buttons;
        /// <summary>
        /// A List rather than an ObservableCollection: adding or removing entries in place is not
        /// announced, so a changed set of buttons has to be assigned as a new list.
        /// </summary>
        public List<ButtonStyle> Buttons
        {
            get { return _buttons; }
            set { SetProperty(ref _buttons, value); }
        }

        /// <summary>
        /// 跳转按钮是否显示
        /// </summary>
        private Visibility _gotoVisibility;
        /// <summary>
        /// Left at default(Visibility), which is Visible, so the jump button shows until hidden.
        /// </summary>
        public Visibility GotoVisibility
        {
            get { return _gotoVisibility; }
            set { SetProperty(ref _gotoVisibility, value); }
        }
    }
}
