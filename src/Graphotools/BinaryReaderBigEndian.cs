using System.Buffers.Binary;
using System.IO;

namespace Assets.shared.Script.Graphotools
{
	/// <summary>
	/// Reads numbers written big-endian, as Java's DataOutputStream writes them.
	/// </summary>
	public static class BinaryReaderBigEndian
	{
		public static int ReadInt32BE(BinaryReader reader) {
			return BinaryPrimitives.ReverseEndianness(reader.ReadInt32());
		}

		public static long ReadInt64BE(BinaryReader reader) {
			return BinaryPrimitives.ReverseEndianness(reader.ReadInt64());
		}
	}
}
