/*
 * Thin wrappers over HttpUtility: encoding uses UTF-8 and turns spaces into '+', and decoding
 * reads UTF-8 and turns '+' back into spaces.
 */
using System;
using System.Web;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// Http UrlEncode
    /// </summary>
    public class EncoderHelper
    {

        public static String UrlEncode(String data)
        {
            return HttpUtility.UrlEncode(data, System.Text.Encoding.UTF8);
        }

        public static String UrlDecode(String data)
        {
            return HttpUtility.UrlDecode(data);
        }
    }
}
