/*
 * Folder creation parameters for NSP, filled entirely through the constructor.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// NSP 在 path 下创建文件夹的参数
    /// </summary>
    public class NSPCreateDicrectory
    {
        /// <summary>
        /// Stores a reference to the given list, so later changes to that list show up here;
        /// several folder names share one path.
        /// </summary>
        public NSPCreateDicrectory(string accessToken, List<string> directories, string path)
        {
            access_token = accessToken;
            this.directories = directories;
            this.path = path;
        }

        public string access_token;
        public List<string> directories;
        public string path;
    }
}
