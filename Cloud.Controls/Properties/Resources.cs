using System.Resources;

namespace SyreBex.Controls.Properties
{
    /// <summary>
    /// 资源: the resources of Properties/Resources.resx (the terms pages of the agreement window).
    /// </summary>
    public class Resources
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager("SyreBex.Controls.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceManager;
            }
        }
    }
}
