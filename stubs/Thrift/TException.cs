// Part of the replacement for the Thrift runtime (see Thrift.csproj).
using System;

namespace Thrift
{
    /// <summary>
    /// Base of the exceptions the Thrift runtime throws.
    /// </summary>
    public class TException : Exception
    {
        public TException(string message)
            : base(message)
        {
        }
    }
}
