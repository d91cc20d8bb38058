using System.Collections.Generic;

namespace SyreBex.Service.UpDownLoad.Drive
{
    /// <summary>
    /// 预生成的文件 id
    /// </summary>
    public class GenerateFileIds
    {
        public List<string> ids;
    }
}
