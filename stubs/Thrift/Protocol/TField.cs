// Part of the replacement for the Thrift runtime (see Thrift.csproj).
namespace Thrift.Protocol
{
    /// <summary>
    /// The header of a struct field: type and id (the binary protocol does not send its name).
    /// </summary>
    public struct TField
    {
        public TField(string name, TType type, short id)
        {
            Name = name;
            Type = type;
            ID = id;
        }

        public string Name { get; set; }

        public TType Type { get; set; }

        public short ID { get; set; }
    }
}
