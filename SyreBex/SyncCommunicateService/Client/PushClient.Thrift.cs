/*
 * Thrift result struct with no fields. Read consumes fields until the Stop marker and skips each
 * one, since no field IDs are handled. Write emits only the struct start, the stop marker and the
 * struct end, and ToString gives "PushOMChanged_result()".
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace SyncCommunicateService.Client
{
	[Serializable]
	public class PushOMChanged_result : TBase
	{

		public PushOMChanged_result()
		{
		}

		public void Read (Thrift.Protocol.TProtocol iprot)
		{
			// Depth is raised before reading and lowered in finally, so it stays balanced even
			// when a read throws.
			iprot.IncrementRecursionDepth();
			try
			{
				TField field;
				iprot.ReadStructBegin();
				while (true)
				{
					field = iprot.ReadFieldBegin();
					if (field.Type == TType.Stop) { 
						break;
					}
					switch (field.ID)
					{
						default: 
							TProtocolUtil.Skip(iprot, field.Type);
							break;
					}
					iprot.ReadFieldEnd();
				}
				iprot.ReadStructEnd();
			}
			finally
			{
				iprot.DecrementRecursionDepth();
			}
		}

		public void Write(Thrift.Protocol.TProtocol oprot) {
			oprot.IncrementRecursionDepth();
			try
			{
				TStruct struc = new TStruct("PushOMChanged_result");
				oprot.WriteStructBegin(struc);

				oprot.WriteFieldStop();
				oprot.WriteStructEnd();
			}
			finally
			{
				oprot.DecrementRecursionDepth();
			}
		}

		public override string ToString() {
			StringBuilder __sb = new StringBuilder("PushOMChanged_result(");
			__sb.Append(")");
			return __sb.ToString();
		}

	}

}
