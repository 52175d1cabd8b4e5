/*
 * Parses a whole server answer at construction, the status first and then every parameter up to
 * the end of the data, and hands the parameters out one by one in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.shared.Script.Graphotools;
using static GraphoGame.connection.GraphoRequestPacket;

namespace GraphoGame.connection
{
	/// <summary>
	/// A server answer: int status code, then parameters in the form GraphoRequestPacket writes, read in turn.
	/// </summary>
	public class GraphoResponsePacket
	{
		public readonly GraphoStatusCode serverResult;
		private readonly List<object> parameters = new List<object>();
		private int next;

		public GraphoResponsePacket(byte[] data, GraphoServerCommands command, int protocolVersion) {
			using (var reader = new BinaryReader(new MemoryStream(data))) {
				serverResult = (GraphoStatusCode)BinaryReaderBigEndian.ReadInt32BE(reader);
				// The answer carries no parameter count, so reading stops only at the end of the
				// data and trailing bytes would be parsed as parameters.
				while (reader.BaseStream.Position != reader.BaseStream.Length) {
					parameters.Add(ReadParameter(reader));
				}
			}
		}

		public T GetNextParameter<T>() {
			// The cast must match the type that was read: an Int parameter is a boxed int, so
			// asking for long throws InvalidCastException, and reading past the last parameter
			// throws too.
			return (T)parameters[next++];
		}

		private static object ReadParameter(BinaryReader reader) {
			var type = (ParameterType)reader.ReadByte();
			switch (type) {
			case ParameterType.String:
				byte[] str = ReadBytes(reader);
				return str == null ? null : System.Text.Encoding.UTF8.GetString(str);
			case ParameterType.Int:      return BinaryReaderBigEndian.ReadInt32BE(reader);
			case ParameterType.Long:     return BinaryReaderBigEndian.ReadInt64BE(reader);
			case ParameterType.Bool:     return reader.ReadByte() != 0;
			case ParameterType.Bytes:    return ReadBytes(reader);
			case ParameterType.DateTime: return ConvertJavaMilliSecondToDateTime(BinaryReaderBigEndian.ReadInt64BE(reader));
			default: throw new InvalidDataException("Unknown parameter type " + type);
			}
		}

		private static byte[] ReadBytes(BinaryReader reader) {
			int length = BinaryReaderBigEndian.ReadInt32BE(reader);
			// A length of -1, which the writer sends for null, comes back as null, not as an empty
			// array.
			return length < 0 ? null : reader.ReadBytes(length);
		}

		public static DateTime ConvertJavaMilliSecondToDateTime(long milliSeconds) {
			return DateTimeExtensions.CreateDateTimeFromUnixTimeStampMilliSeconds(milliSeconds);
		}
	}
}
