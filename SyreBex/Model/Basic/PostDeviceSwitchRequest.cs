/*
 * Holds switch states as a string map; SWStatusKey declares no members.
 */
using System.Collections.Generic;

namespace SyreBex.Model.Basic
{
    public class SWStatusKey
    {
    }

    public class PostDeviceSwitchRequest
    {
        /// <summary>
        /// 开关状态
        /// </summary>
        public Dictionary<string, string> swStatusMap;
    }
}
