/*
 * Builds a module button in code, with a thin indeterminate progress bar over its bottom edge.
 * Text and PageType are dependency properties of this control and are bound into the button with
 * the control as Source. The command, enabled state and progress visibility bind to the inherited
 * DataContext, which should be the module bar's view model. A click runs ChangeModulesCommand with
 * this item's PageType as the parameter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SyreBex.Common.Enum;
using SyreBex.ViewModel;

namespace SyreBex.Controls
{
    /// <summary>
    /// 模块栏中的一个模块按钮，点击时切换到 PageType 指定的模块，加载中显示进度
    /// </summary>
    public class MainWindowIndexItemControl : UserControl
    {
        /// <summary>
        /// Registered without metadata, so the default is PageType.Index (0). An item with no
        /// PageType set passes Index.
        /// </summary>
        public static readonly DependencyProperty PageTypeProperty = DependencyProperty.Register(
            nameof(PageType), typeof(PageType), typeof(MainWindowIndexItemControl));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(MainWindowIndexItemControl));

        public MainWindowIndexItemControl()
        {
            var button = new Button();
            // Source = this binds to the control's own property rather than to the DataContext.
            button.SetBinding(ContentControl.ContentProperty, new Binding(nameof(Text)) { Source = this });
            // Without a Source this resolves against the DataContext. If that is not a
            // MainWindowIndexControlViewModel, the binding fails silently and the button gets no
            // command.
            button.SetBinding(Button.CommandProperty, new Binding(nameof(MainWindowIndexControlViewModel.ChangeModulesCommand)));
            button.SetBinding(Button.CommandParameterProperty, new Binding(nameof(PageType)) { Source = this });
            button.SetBinding(UIElement.IsEnabledProperty, new Binding(nameof(MainWindowIndexControlViewModel.IsModuleCanClick)));
            // Height 2 and bottom alignment make the bar a strip along the button's lower edge.
            // Because it is added after the button, it draws on top.
            var loading = new ProgressBar { IsIndeterminate = true, Height = 2, VerticalAlignment = VerticalAlignment.Bottom };
            loading.SetBinding(UIElement.VisibilityProperty, new Binding(nameof(MainWindowIndexControlViewModel.LoadingVisibility)));
            var grid = new Grid();
            grid.Children.Add(button);
            grid.Children.Add(loading);
            Content = grid;
        }

        /// <summary>
        /// 模块栏的视图模型（DataContext）
        /// </summary>
        public MainWindowIndexControlViewModel _viewModel
        {
            // Null when there is no DataContext or it is of another type.
            get { return DataContext as MainWindowIndexControlViewModel; }
        }

        public PageType PageType
        {
            get { return (PageType)GetValue(PageTypeProperty); }
            set { SetValue(PageTypeProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
