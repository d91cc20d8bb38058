/*
 * Event data that carries the files dropped onto a web page, as full paths, to the handlers of the
 * page's drag event.
 */
using System;
using System.Collections.Generic;

namespace SyreBex.Common.EventParameter
{
    /// <summary>
    /// 拖入网页的文件 (full paths).
    /// </summary>
    public class WebDrapOverEventArgs : EventArgs
    {
        public WebDrapOverEventArgs(IEnumerable<string> fileNames)
        {
            FileNames = fileNames;
        }

        public IEnumerable<string> FileNames { get; private set; }
    }
}
