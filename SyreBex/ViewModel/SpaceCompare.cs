using SyreBex.Common.Enum;
using SyreBex.Model;
using System.Collections.Generic;

namespace SyreBex.ViewModel
{
    public class SpaceCompare : IComparer<CloudSpaceItem>
    {
        public int Compare(CloudSpaceItem x, CloudSpaceItem y)
        {
            return NumCompare(x, y);
        }

        /// <summary>
        /// 空间排序
        /// </summary>
        public int NumCompare(CloudSpaceItem x, CloudSpaceItem y)
        {
            // Family spaces always sort first; two Family items compare equal.
            if(x.Icon == CloudSpaceType.Family)
            {
                return y.Icon == CloudSpaceType.Family ? 0 : -1;
            }
            else if(y.Icon == CloudSpaceType.Family)
            {
                return 1;
            }
            else if (x.Size > 0 && y.Size > 0)
            {
                if (x.Size - y.Size <= 0)
                {
                    return x.Size == y.Size ? 0 : 1;
                }
                else
                {
                    return -1;
                }
            }
            else if (x.Size > 0)
            {
                return -1;
            }
            else if (y.Size > 0)
            {
                return 1;
            }
            else
            {
                // Neither sized: Number must parse as an int or this throws; larger number first,
                // e.g. "5" before "3", and equal numbers compare equal.
                if (int.Parse(x.Number) - int.Parse(y.Number) <= 0)
                {
                    return int.Parse(x.Number) == int.Parse(y.Number) ? 0 : 1;
                }
                else
                {
                    return -1;
                }
            }
        }
    }
}
