/*
 * Sets up a CloudSpaceDetailShow as the notepad type, with its labels taken from application
 * resources.
 */
using SyreBex.Common.Enum;
using System.Windows;

namespace SyreBex.Model.CloudSpaceManagement
{
    /// <summary>
    /// 记事本空间详细显示
    /// </summary>
    public class NotepadDetailShow : CloudSpaceDetailShow
    {
        public NotepadDetailShow()
        {
            Type = CloudSpaceType.Notepad;
            // FindResource throws on an unknown key, and the as-cast yields null for non-string
            // values.
            FirstTitle = Application.Current.FindResource("SelectedSpaceSize") as string;
            SecondTitle = Application.Current.FindResource("SpaceManagement_Notepad") as string;
            DetailButton = Application.Current.FindResource("NotepadButtonText") as string;
        }
    }
}
