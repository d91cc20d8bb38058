/*
 * Adds a string-to-string result map to the inherited result and info.
 */
using System.Collections.Generic;

namespace SyreBex.Model.Basic
{
    public class GetUserRegisterResponse : BaseResponse
    {
        public Dictionary<string, string> resultMap;
    }
}
