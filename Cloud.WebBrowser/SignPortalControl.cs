namespace SyreBex.WebBrowser
{
    /// <summary>
    /// 协议签署页: shows the terms page the agreement window loads as html.
    /// </summary>
    public class SignPortalControl : BrowserControl
    {
    }
}
