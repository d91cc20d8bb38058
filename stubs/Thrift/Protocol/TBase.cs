// Part of the replacement for the Thrift runtime (see Thrift.csproj).
namespace Thrift.Protocol
{
    /// <summary>
    /// A struct that reads and writes itself through a protocol (args, results and the like).
    /// </summary>
    public interface TBase
    {
        void Read(TProtocol iprot);

        void Write(TProtocol oprot);
    }
}
