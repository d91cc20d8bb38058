/*
 * Fills a CloudSpaceDetailShow with the gallery type and three labels read from application
 * resources.
 */
using SyreBex.Common.Enum;
using System.Windows;

namespace SyreBex.Model.CloudSpaceManagement
{
    /// <summary>
    /// 图库空间详细显示
    /// </summary>
    public class GalleryDetailShow : CloudSpaceDetailShow
    {
        public GalleryDetailShow()
        {
            Type = CloudSpaceType.Gallery;
            // Needs a running WPF Application, because a missing key throws and a non-string
            // resource gives null.
            FirstTitle = Application.Current.FindResource("SelectedSpaceSize") as string;
            SecondTitle = Application.Current.FindResource("SelectedDeteled") as string;
            DetailButton = Application.Current.FindResource("GalleryButtonText") as string;
        }
    }
}
