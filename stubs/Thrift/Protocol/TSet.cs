// Part of the replacement for the Thrift runtime (see Thrift.csproj).
namespace Thrift.Protocol
{
    /// <summary>
    /// The header of a set: element type and count.
    /// </summary>
    public struct TSet
    {
        public TSet(TType elementType, int count)
        {
            ElementType = elementType;
            Count = count;
        }

        public TType ElementType { get; set; }

        public int Count { get; set; }
    }
}
