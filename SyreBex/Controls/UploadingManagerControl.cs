/*
 * Builds an Expander in code whose header follows the UploadManagement_Title resource and whose
 * body is an ItemsControl listing the DataContext's Tasks.
 */
using System.Windows.Controls;

namespace SyreBex.Controls
{
    /// <summary>
    /// 主窗口内停靠的上传管理：展开后显示上传任务列表（DataContext 为上传任务列表视图模型）
    /// </summary>
    public class UploadingManagerControl : UserControl
    {
        public UploadingManagerControl()
        {
            UploadExpander = new Expander();
            // SetResourceReference keeps the header linked to the resource, so replacing that
            // resource at run time updates the header.
            UploadExpander.SetResourceReference(HeaderedContentControl.HeaderProperty, "UploadManagement_Title");
            UploadExpander.Content = new ItemsControl();
            ((ItemsControl)UploadExpander.Content).SetBinding(ItemsControl.ItemsSourceProperty, "Tasks");
            Content = UploadExpander;
        }

        /// <summary>
        /// Exposed so the owner can expand or collapse the panel from code.
        /// </summary>
        public Expander UploadExpander { get; private set; }
    }
}
