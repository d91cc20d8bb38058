/*
 * Holds a set of dependency properties that XAML can bind to and read back from a resource.
 * Deriving from Freezable lets an instance placed in an element's resources take part in the WPF
 * inheritance context. Bindings set on its properties can then resolve against that element's
 * DataContext, and parts outside the visual tree, such as a ContextMenu or Popup, can reach the
 * same values through a StaticResource reference to the proxy. The class has no logic of its own:
 * each property is a plain GetValue/SetValue pair over its registered dependency property.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace SyreBex.Utils
{
    /// <summary>
    /// 数据绑定代理器
    /// </summary>
    public class BindingProxy : Freezable
    {
        /// <summary>
        /// Freezable requires this override; WPF calls it when a copy is needed, such as by Clone
        /// or GetAsFrozen, and then copies the dependency property values onto the new object.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        #region 依赖属性

        /// <summary>
        /// 命令
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(BindingProxy), new PropertyMetadata(null));

        /// <summary>
        /// 是否可见
        /// </summary>
        public static readonly DependencyProperty isVisibleProperty = DependencyProperty.Register("isVisible", typeof(Visibility), typeof(BindingProxy), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// 用户购买空间是否可见
        /// </summary>
        public static readonly DependencyProperty PurchaseWindowVisibleProperty = DependencyProperty.Register("PurchaseWindowVisible", typeof(Visibility), typeof(BindingProxy), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// 用户图片
        /// </summary>
        public static readonly DependencyProperty UserImgProperty = DependencyProperty.Register("UserImg", typeof(string), typeof(BindingProxy));

        /// <summary>
        /// 用户名称
        /// </summary>
        public static readonly DependencyProperty UserNameProperty = DependencyProperty.Register("UserName", typeof(string), typeof(BindingProxy));

        /// <summary>
        /// 是否显示Popup
        /// </summary>
        public static readonly DependencyProperty PopupShowVisibleProperty = DependencyProperty.Register("PopupShowVisible", typeof(bool), typeof(BindingProxy), new PropertyMetadata(false));

        /// <summary>
        /// 云空间已满文本
        /// </summary>
        public static readonly DependencyProperty CloudFullStringProperty = DependencyProperty.Register("CloudFullString", typeof(string), typeof(BindingProxy), new PropertyMetadata(Application.Current.FindResource("CloudStorageFull").ToString()));

        /// <summary>
        /// 进度条值 
        /// </summary>
        public static readonly DependencyProperty ProgressValueDouProperty = DependencyProperty.Register("ProgressValueDou", typeof(double), typeof(BindingProxy), new PropertyMetadata(0.0));

        /// <summary>
        /// 已使用空间
        /// </summary>
        public static readonly DependencyProperty HasUsedProperty = DependencyProperty.Register("HasUsed", typeof(long), typeof(BindingProxy), new PropertyMetadata(0L));

        /// <summary>
        /// 总空间
        /// </summary>
        public static readonly DependencyProperty AllStorageProperty = DependencyProperty.Register("AllStorage", typeof(long), typeof(BindingProxy));

        /// <summary>
        /// 进度条颜色
        /// </summary>
        public static readonly DependencyProperty ProgressBrushProperty = DependencyProperty.Register("ProgressBrush", typeof(SolidColorBrush), typeof(BindingProxy));

        /// <summary>
        /// 登陆是否可用(登陆是否可用,不可用时,不显示重试,刷新等按钮)
        /// </summary>
        public static readonly DependencyProperty LoginEnableProperty = DependencyProperty.Register("LoginEnable", typeof(bool), typeof(BindingProxy), new PropertyMetadata(true));

        /// <summary>
        /// 传递的参数
        /// </summary>
        public static readonly DependencyProperty ParameterProperty = DependencyProperty.Register("Parameter", typeof(object), typeof(BindingProxy), new PropertyMetadata(null));

        /// <summary>
        /// 成功数量
        /// </summary>
        public static readonly DependencyProperty SuccessedCountProperty = DependencyProperty.Register("SuccessedCount", typeof(int), typeof(BindingProxy));

        /// <summary>
        /// 总数量
        /// </summary>
        public static readonly DependencyProperty TotalCountProperty = DependencyProperty.Register("TotalCount", typeof(int), typeof(BindingProxy));

        /// <summary>
        /// ContextMenu是否打开
        /// </summary>
        public static readonly DependencyProperty MenuIsOpenProperty = DependencyProperty.Register("MenuIsOpen", typeof(bool), typeof(BindingProxy), new PropertyMetadata(false));

        /// <summary>
        /// 云空间使用的百分比
        /// </summary>
        public static readonly DependencyProperty PercentProperty = DependencyProperty.Register("Percent", typeof(double), typeof(BindingProxy), new PropertyMetadata(0.0));

        /// <summary>
        /// 用户空间信息
        /// </summary>
        public static readonly DependencyProperty UserSpaceInfoProperty = DependencyProperty.Register("UserSpaceInfo", typeof(string), typeof(BindingProxy));

        /// <summary>
        /// 获取客户端升级信息
        /// </summary>
        public static readonly DependencyProperty UpgradeProperty = DependencyProperty.Register("Upgrade", typeof(string), typeof(BindingProxy));


        #endregion

        #region 属性定义
        /// <summary>
        /// Bindings and XAML setters call GetValue and SetValue on the dependency property directly
        /// and skip these CLR wrappers, so logic added to any getter or setter in this region would
        /// not run for bound values. Command defaults to null.
        /// </summary>
        public ICommand Command  //命令 
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Registered under the lower-case name isVisible, which is the path a binding must use, so
        /// the wrapper and the registered name have to stay identical. The default is Collapsed, so
        /// the bound element stays hidden until a value is set.
        /// </summary>
        public Visibility isVisible  //是否可见 
        {
            get { return (Visibility)GetValue(isVisibleProperty); }
            set { SetValue(isVisibleProperty, value); }
        }

        /// <summary>
        /// Also defaults to Collapsed rather than Hidden, so the bound element takes no layout
        /// space until shown.
        /// </summary>
        public Visibility PurchaseWindowVisible  //用户购买空间是否可见 
        {
            get { return (Visibility)GetValue(PurchaseWindowVisibleProperty); }
            set { SetValue(PurchaseWindowVisibleProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so the default is null; the same holds for UserName,
        /// ProgressBrush, UserSpaceInfo and Upgrade.
        /// </summary>
        public string UserImg                    //用户图片 
        {
            get { return (string)GetValue(UserImgProperty); }
            set { SetValue(UserImgProperty, value); }
        }

        public string UserName            //用户名称 
        {
            get { return (string)GetValue(UserNameProperty); }
            set { SetValue(UserNameProperty, value); }
        }

        /// <summary>
        /// A plain bool with default false, unlike the two Visibility properties above, so a
        /// Popup's IsOpen can bind to it without a converter.
        /// </summary>
        public bool PopupShowVisible        //是否显示Popup 
        {
            get { return (bool)GetValue(PopupShowVisibleProperty); }
            set { SetValue(PopupShowVisibleProperty, value); }
        }

        /// <summary>
        /// Its default is read once by Application.Current.FindResource with the CloudStorageFull
        /// key when the class's static fields are initialized, before first use, and that one
        /// string is shared by every instance. That lookup needs a current Application whose
        /// resources hold the key; otherwise it throws and the type fails to initialize. Later
        /// changes to the resource do not update the default.
        /// </summary>
        public string CloudFullString       //云空间已满文本 
        {
            get { return (string)GetValue(CloudFullStringProperty); }
            set { SetValue(CloudFullStringProperty, value); }
        }

        /// <summary>
        /// The default must be the double literal 0.0, because WPF rejects a registration whose
        /// metadata default has a different type from the property, so an int 0 would fail with
        /// ArgumentException.
        /// </summary>
        public double ProgressValueDou  //进度条值 
        {
            get { return (double)GetValue(ProgressValueDouProperty); }
            set { SetValue(ProgressValueDouProperty, value); }
        }

        /// <summary>
        /// The default is 0L for the same type-matching reason. AllStorage, registered without
        /// metadata, also starts at 0.
        /// </summary>
        public long HasUsed  //已使用空间
        {
            get { return (long)GetValue(HasUsedProperty); }
            set { SetValue(HasUsedProperty, value); }
        }

        /// <summary>
        /// Nothing in this class relates HasUsed, AllStorage, Percent and ProgressValueDou; each is
        /// set on its own.
        /// </summary>
        public long AllStorage              //总空间 
        {
            get { return (long)GetValue(AllStorageProperty); }
            set { SetValue(AllStorageProperty, value); }
        }

        public SolidColorBrush ProgressBrush //进度条颜色 
        {
            get { return (SolidColorBrush)GetValue(ProgressBrushProperty); }
            set { SetValue(ProgressBrushProperty, value); }
        }

        /// <summary>
        /// Defaults to true, the only bool property here that starts enabled.
        /// </summary>
        public bool LoginEnable          //登陆是否可用
        {
            get { return (bool)GetValue(LoginEnableProperty); }
            set { SetValue(LoginEnableProperty, value); }
        }

        /// <summary>
        /// 参数
        /// </summary>
        public object Parameter
        {
            // An untyped object with default null, so any value can pass through the proxy and
            // consumers cast it themselves.
            get { return GetValue(ParameterProperty); }
            set { SetValue(ParameterProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so SuccessedCount and TotalCount both start at 0, and no
        /// check keeps the success count at or below the total.
        /// </summary>
        public int SuccessedCount            //成功数量 
        {
            get { return (int)GetValue(SuccessedCountProperty); }
            set { SetValue(SuccessedCountProperty, value); }
        }

        public int TotalCount              //总数量 
        {
            get { return (int)GetValue(TotalCountProperty); }
            set { SetValue(TotalCountProperty, value); }
        }

        public bool MenuIsOpen              //ContextMenu是否打开 
        {
            get { return (bool)GetValue(MenuIsOpenProperty); }
            set { SetValue(MenuIsOpenProperty, value); }
        }

        /// <summary>
        /// The default is 0.0; as a double it keeps a fractional value such as 37.5, and nothing
        /// here limits it to the range 0 to 100.
        /// </summary>
        public double Percent                //云空间使用的百分比 
        {
            get { return (double)GetValue(PercentProperty); }
            set { SetValue(PercentProperty, value); }
        }

        public string UserSpaceInfo           //用户空间信息 
        {
            get { return (string)GetValue(UserSpaceInfoProperty); }
            set { SetValue(UserSpaceInfoProperty, value); }
        }
        /// <summary>
        /// 获取升级状态
        /// </summary>
        public string Upgrade
        {
            get { return (string)GetValue(UpgradeProperty); }
            set { SetValue(UpgradeProperty, value); }
        }
        #endregion
    }
}
