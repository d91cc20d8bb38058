/*
 * Builds random strings of decimal digits from one shared System.Random.
 */
using System;

namespace SyreBex.Utils.Helpers
{
    public class RandomHelper
    {
        private static Random random = new Random();

        /// <summary>
        /// 生成指定长度的随机数字
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string GetRandom(int length)
        {
            string result = "";
            for (int i = 0; i < length; i++)
            {
                // The first digit comes from 1–9, because the upper bound of Next is exclusive, so
                // the number never starts with zero. A length of 0 or less gives "", and a length
                // of 3 gives something like "407".
                if (i == 0)
                {
                    result += random.Next(1, 10);
                }
                else
                {
                    result += random.Next(0, 10);
                }
            }

            return result;
        }
    }
}
