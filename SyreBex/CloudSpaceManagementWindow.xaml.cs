/*
 * Shows cloud space usage. When the window loads, it queries the used and total space and the
 * space of each service off the UI thread. It then shows either an error panel or the usage
 * together with the sorted service list. The purchase button closes this window and opens the
 * purchase window.
 */
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Service.Static;
using SyreBex.ViewModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace SyreBex
{
    /// <summary>
    /// 云空间管理: the used and total space and the space of each service, family space first and
    /// then the larger first (SpaceCompare), both queried when the window opens.
    /// </summary>
    public partial class CloudSpaceManagementWindow : CommonWindow
    {
        public CloudSpaceManagementWindow()
        {
            InitializeComponent();
        }

        private async void CloudSpaceManagementWindow_Loaded(object sender, RoutedEventArgs e)
        {
            SpaceReturn space = null;
            List<CloudSpaceItem> spaceItems = await Task.Run(() =>
            {
                space = UserSpaceManager.QuerySpace(true);
                // The items are only queried once the space query succeeded; a null from either
                // query leads to the error panel.
                return space == null ? null : UserSpaceManager.QuerySpaceItems();
            });
            loading.Visibility = Visibility.Collapsed;
            if (spaceItems == null)
            {
                error.Visibility = Visibility.Visible;
                return;
            }
            // SpaceCompare sets the order described in the class summary.
            spaceItems.Sort(new SpaceCompare());
            usage.DataContext = space;
            usage.Visibility = Visibility.Visible;
            // 服务名称取语言资源 SpaceManagement_{类型}，没有时显示类型名
            items.ItemsSource = spaceItems.Select(i => new
            {
                Title = TryFindResource("SpaceManagement_" + i.Name) as string ?? i.Name.ToString(),
                i.Size,
                i.Number
            }).ToList();
        }

        private void Purchase_Click(object sender, RoutedEventArgs e)
        {
            // Close runs first, so the purchase window does not open on top of this one.
            Close();
            AppManager.Instance.App.ShowPurchaseSpaceWindow("");
        }
    }
}
