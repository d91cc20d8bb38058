/*
 * Lists the selectable browser modes: IE, CefSharp and Awesomium, numbered 0 to 2.
 */
using System;

namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 浏览器模式枚举
    /// </summary>
    public enum BrowserMode
    {
        IE,
        CefSharp,
        Awesomium,
    }
}
