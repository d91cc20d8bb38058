/*
 * Three cut states numbered 0 to 2: NoCut, Cuting, Cutted.
 */
using System;

namespace SyreBex.Common.Enum
{
    public enum CloudPhotoCutEnum
    {
        NoCut,
        Cuting,
        Cutted
    }
}
