// Part of the replacement for the Thrift runtime (see Thrift.csproj).
namespace Thrift.Protocol
{
    /// <summary>
    /// The header of a call or reply: method name, kind and sequence id.
    /// </summary>
    public struct TMessage
    {
        public TMessage(string name, TMessageType type, int seqid)
        {
            Name = name;
            Type = type;
            SeqID = seqid;
        }

        public string Name { get; set; }

        public TMessageType Type { get; set; }

        public int SeqID { get; set; }
    }
}
