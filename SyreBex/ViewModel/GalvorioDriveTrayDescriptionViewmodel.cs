/*
 * Gives the tray description view the GIF to show, chosen by the user's language each time it is
 * read.
 */
using System.Windows;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using Application = System.Windows.Application;

namespace SyreBex.ViewModel
{
    public class GalvorioDriveTrayDescriptionViewmodel : BindableBase
    {
        private string uriGif;
        public string UriGif
        {
            get
            {
                // The Chinese GIF is used only for exactly "zh-CN"; any other language gets the
                // English one. The getter overwrites the field on every read, so a value stored by
                // the setter is replaced at the next read.
                if (ShareData.UserPropertiesShow.Language == "zh-CN")
                {
                    uriGif = "pack://application:,,,/Cloud.Controls;component/Images/DriveTray.gif"; 
                }
                else
                {
                    uriGif = "pack://application:,,,/Cloud.Controls;component/Images/DriveTrayEn.gif"; 
                }
                return uriGif;
            }
            set
            {
                uriGif = value;
                OnPropertyChanged("UriGif");
            }
        }
    }
}
